using System;
using System.Collections.Generic;
using System.Linq;

namespace Cardinal.Core;

/// <summary>
/// One change made to a guarded account, with the line that describes it.
/// </summary>
public sealed record GuardedChange(string Who, string Fingerprint, string Line, string Objected,
	bool CanConfirm, string Caution)
{
	public string Button => HeedWords.Button(Heed.Change);

	public override string ToString() => Line;
}

/// <summary>
/// Everything said about a guarded account: its recovery invitations and its changes.
///
/// <para>
/// <see cref="InviteName"/> and <see cref="InviteTip"/> are the wording used for a
/// recovery invitation for the account.
/// </para>
/// </summary>
public sealed record Guarded(string Name, string Line, string Copy,
	IReadOnlyList<GuardedRecovery> Recoveries, string Warning, IReadOnlyList<string> Never,
	IReadOnlyList<GuardedChange> Changes)
{
	public string InviteName => $"A recovery invitation for {Name}";
	public string InviteTip => $"For {Name}'s new device, if they lose all of theirs";

	/// <summary>
	/// Compares the lists element by element, since the generated record equality would compare
	/// only the list references.
	/// </summary>
	public bool Equals(Guarded? other) =>
		other is not null && Name == other.Name && Line == other.Line && Copy == other.Copy
		&& Warning == other.Warning && Recoveries.SequenceEqual(other.Recoveries)
		&& Never.SequenceEqual(other.Never) && Changes.SequenceEqual(other.Changes);

	/// <summary>
	/// Uses only values Equals also compares, plus list counts, so equal records always hash alike.
	/// </summary>
	public override int GetHashCode() => HashCode.Combine(Name, Line, Recoveries.Count, Changes.Count);

	public override string ToString() => Line;
}
