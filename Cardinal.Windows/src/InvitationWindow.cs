using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using Cardinal.Core;

namespace Cardinal.Windows;

// An invitation to pass on: its words, the code to copy, and the same as a picture to scan.
public sealed class InvitationWindow : Dialog
{
    public InvitationWindow(string title, string heading, string says, string invitation) : base(title, 440)
    {
        var top = Say(heading, 8);
        top.FontSize = 20;
        top.FontWeight = FontWeights.SemiBold;
        AutomationProperties.SetHeadingLevel(top, AutomationHeadingLevel.Level1);
        Say(says, 12);
        var code = new TextBox { Text = invitation, IsReadOnly = true, TextWrapping = TextWrapping.Wrap, Margin = new(0, 0, 0, 8) };
        AutomationProperties.SetName(code, "The invitation");
        Stack.Children.Add(code);
        var scan = new Image { Source = QrPicture.Of(Qr.Of(invitation)), Width = 240, Height = 240 };
        // Each module stays a sharp square, however large it is drawn.
        RenderOptions.SetBitmapScalingMode(scan, BitmapScalingMode.NearestNeighbor);
        AutomationProperties.SetName(scan, "The invitation, to scan");
        Stack.Children.Add(scan);
        Buttons("Copy", (_, _) => Clipboard.SetText(invitation), "Close");
    }
}
