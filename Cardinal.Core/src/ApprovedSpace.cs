/*
 * Groups approvals into headed records for display. By makes one record per distinct space, headed
 * by the Covers text of that group's first approval, then adds a single last record for approvals
 * without a space. Equality compares the heading and the approvals in order.
 */
namespace Cardinal.Core;

using System.Linq;
using static Cardinal.Core.Typed.Records;

/// <summary>
/// Approvals gathered under the heading of the space they cover.
/// </summary>
public sealed record ApprovedSpace {
    public ApprovedSpace(string Heading, System.Collections.Generic.IReadOnlyList<Approval> Approvals)
    { this.Heading = Heading; this.Approvals = Approvals; }

    public string Heading { get; init; }

    public System.Collections.Generic.IReadOnlyList<Approval> Approvals { get; init; }

    public bool Equals(ApprovedSpace? o) => o != null && Heading == o.Heading
        && System.Linq.Enumerable.SequenceEqual(Approvals, o.Approvals);

    /// <summary>
    /// The hash uses only the approval count, so records whose sequences are equal also hash equal.
    /// </summary>
    public override int GetHashCode() => System.HashCode.Combine(Heading, Approvals.Count);

    /// <summary>Who has been approved into which places, for a surface that shows the pane.</summary>
    public static System.Collections.Generic.List<ApprovedSpace> By(
        System.Collections.Generic.IEnumerable<Approval> all) {
        // The input is materialised once because it is filtered twice below.
        var approvals = all.ToList();
        // GroupBy keeps the groups in the order each space first appears.
        var approved = approvals
            .Where(a => a.Space.HasValue)
            .GroupBy(a => a.Space!.Value)
            .Select(g => new ApprovedSpace(g.First().Covers, g.ToList()));
        var anywhere = approvals.Where(a => !a.Space.HasValue).ToList();
        var spaces = new System.Collections.Generic.List<ApprovedSpace>();
        spaces.AddRange(approved);
        // The spaceless record is added only when it has approvals, so empty input gives an empty
        // list.
        spaces.AddRange(
            anywhere.Count > 0
            ? [new ApprovedSpace("Allowed before a program was given one thing at a time: these cover nothing now", anywhere)]
            : System.Array.Empty<ApprovedSpace>());
        return spaces;
    }

    public void Deconstruct(out string Heading, out System.Collections.Generic.IReadOnlyList<Approval> Approvals)
    { Heading = this.Heading; Approvals = this.Approvals; }
}
