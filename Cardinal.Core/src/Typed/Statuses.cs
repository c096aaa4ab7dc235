/*
 * Long status codes with Ok as zero; const values compile into callers, so renumbering requires
 * recompiling them.
 */
namespace Cardinal.Core.Typed;

public static class Statuses
{
    public const long Ok = 0;
    public const long Failed = 1;
    public const long Malformed = 2;
    public const long UnknownRequest = 3;
    public const long TooLarge = 4;
    public const long NeedsWords = 5;
    public const long NeedsFor = 6;
}
