namespace Cardinal.Windows;

// Asked before finishing a recovery whose guardians do not hold the account itself.
public sealed class WithoutAccountWindow : Dialog
{
    public WithoutAccountWindow() : base("Finish without your account?")
    {
        Say("Your guardians do not hold a copy of your account, so it does not come back with you: you are "
            + "who you were to your contacts, and your conversations, groups and files start again from nothing.");
        Say("Finish only if none of your devices can give it back, not even one you lost and may find.");
        Buttons("Finish without it");
    }
}
