/*
 * Declares notification calls keyed by conversation string, plus calls for ringing, missed rings,
 * copy notices and Clear.
 */
namespace Cardinal.Core;

public interface IToasts
{
    void Show(string conversation, Shown shown, bool alert);
    void Withdraw(string conversation);
    void Ringing(Ring ring);
    void StopRinging();
    void Missed(Ring ring);
    void Copied(string title, string body);
    void Clear();
}
