/*
 * This is distinct from Cardinal.Core.Page despite the shared name, so code importing both
 * namespaces must qualify which one it means.
 */
namespace Cardinal.Core.Typed;

public enum Page
{
    Whole = 0,
    After = 1,
    Before = 2,
}
