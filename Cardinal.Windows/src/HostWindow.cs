/*
 * Builds a dialog with one checkbox per device that can host and two text fields, which are read
 * back through Chosen, Envelopes and RelayMb. Each field is filled from the previous window if one
 * is given, else from the standing hosting, else from the defaults, so a reopened dialog keeps
 * what was entered.
 */
using System.Windows.Automation;
using System.Windows.Controls;
using Cardinal.Core;

namespace Cardinal.Windows;

// Offers to keep someone's messages on your always-on devices, or changes what is kept. After a
// failed offer it opens again as it was left, with what was wrong.
public sealed class HostWindow : Dialog
{
    private readonly List<(CheckBox Box, string Name)> devices = [];
    private readonly TextBox envelopes = new(), relay = new();

    /// <summary>
    /// Read from the boxes each time, so a closed window passed in as previous still gives back
    /// what was ticked.
    /// </summary>
    public IReadOnlyList<string> Chosen => devices.Where(d => d.Box.IsChecked == true).Select(d => d.Name).ToList();

    public string Envelopes => envelopes.Text;

    public string RelayMb => relay.Text;

    public HostWindow(string name, IReadOnlyList<Hostable> able, Hosting? standing, HostWindow? previous, string note)
        : base(Hosting.HostButton(name).TrimEnd('…'))
    {
        Say(Hosting.On(name), 4);
        var ticked = previous?.Chosen ?? standing?.Devices ?? [];
        foreach (var d in able)
        {
            // A device is matched to the earlier choices by its name alone.
            var box = new CheckBox { Content = d.Name + " · " + d.ReachLine, IsChecked = ticked.Contains(d.Name), Margin = new(0, 0, 0, 6) };
            devices.Add((box, d.Name));
            Stack.Children.Add(box);
        }
        var (kept, mb) = standing?.Quota ?? (Hosting.DefaultEnvelopes, Hosting.DefaultRelayMb);
        envelopes.Text = previous?.Envelopes ?? kept.ToString();
        relay.Text = previous?.RelayMb ?? mb.ToString();
        foreach (var (field, box) in new[] { (Hosting.EnvelopesField, envelopes), (Hosting.RelayField, relay) })
        {
            Say(field, 4);
            AutomationProperties.SetName(box, field);
            box.Margin = new(0, 0, 0, 8);
            Stack.Children.Add(box);
        }
        Say(Hosting.Tells(name));
        Tell(Trouble(), note);
        // The button reads Offer when nothing is hosted yet, and Save when a standing hosting is
        // being changed.
        Buttons(standing is null ? Hosting.Offer : Hosting.Save);
    }
}
