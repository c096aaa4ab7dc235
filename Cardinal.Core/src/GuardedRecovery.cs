namespace Cardinal.Core;

/// <summary>
/// A recovery invitation for a guarded account.
///
/// <para>
/// <see cref="Shows"/> is empty when there is nothing to show, and the line is then only
/// <see cref="State"/>. <see cref="Action"/> is the action this device may take, if any.
/// </para>
/// </summary>
public sealed record GuardedRecovery(string Who, string Fingerprint, string Shows, string State, string Objected,
	Heed? Action, string Caution, bool CanNever)
{
	public bool CanAct => Action is not null;
	/// <summary>
	/// Empty when there is no action or HeedWords gives no caption.
	/// </summary>
	public string Button => Action is { } a ? HeedWords.Button(a) ?? "" : "";

	/// <summary>
	/// With Shows empty, only State is returned, so no leading space appears.
	/// </summary>
	public override string ToString() => Shows.Length == 0 ? State : $"{Shows} {State}";
}
