using Cardinal.Core;

namespace Cardinal.Windows;

// Refuses one recovery of someone you guard, for good.
public sealed class NeverWindow : Dialog
{
    public NeverWindow(string who, string fingerprint, Func<Task<string?>> never) : base(Guardians.NeverAsks(who))
    {
        Say(Guardians.NeverSays(who, fingerprint));
        var trouble = Trouble();
        // Closed only once it is done; what went wrong stays in the window.
        Buttons("Never confirm", async (_, _) =>
        {
            if (await never() is { } error)
                Tell(trouble, error);
            else
                DialogResult = true;
        });
    }
}
