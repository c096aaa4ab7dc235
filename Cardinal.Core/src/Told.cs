using System.Text.Json;

namespace Cardinal.Core;
// What Cardinal has already told, kept in one file per installation and keyed
// by account, so a notification from while Cardinal was last left waiting is
// not told as though it were new just because Cardinal was closed and reopened.
public sealed class Told
{
    // The entry for one conversation of one account, kept as the join of the
    // user id and the conversation id rather than as a nested map.
    public static string Key(string identity, string conversation) => identity + ":" + conversation;

    // When each account's conversations were first looked at: a message older
    // than that was already waiting and does not alert.
    public Dictionary<string, long> Primed { get; set; } = new();

    /// <summary>
    /// These are the message ids already told, keyed by Key(identity, conversation).
    /// </summary>
    public Dictionary<string, HashSet<string>> Of { get; set; } = new();

    public static Told Read(string text)
    {
        try
        {
            // The JSON literal null gives a fresh Told. Malformed text does the same, losing what
            // was told, so waiting messages may alert once more.
            return JsonSerializer.Deserialize<Told>(text) ?? new Told();
        }
        catch (JsonException)
        {
            return new Told();
        }
    }

    public string Write()
    {
        return JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true });
    }
}
