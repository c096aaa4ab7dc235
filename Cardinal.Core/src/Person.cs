/*
 * Models a one-to-one contact as a Talk record and turns its reach, name and connection flags into
 * display lines. From maps a typed conversation row field by field into the constructor, building
 * the preview on the way. The derived properties read only the record's own fields, falling back
 * to Reach.Nothing when no reach was given.
 */
namespace Cardinal.Core;

// A person or a household this install actually holds a trust relationship with.
public sealed record Person(
	string Name,
	Id Id,
	bool Trusted,
	bool Introductions,
	int Unread,
	string Preview,
	bool Connected = false,
	bool Relayed = false,
	long? Time = null,
	string? Picture = null,
	bool Own = true,
	string? Suggested = null,
	bool Nearby = false,
	Reach? Told = null
) : Talk(Name, Id, Unread, Preview, Time)
{
	public override string? PictureFile => Picture;
	public Reach Reach => Told ?? Cardinal.Core.Reach.Nothing;
	public bool ReachSaid => Told != null;

	/// <summary>
	/// Hosts show only once a reach was stated; then an always-on device, a share, a wait, a
	/// refusal or any named host is enough.
	/// </summary>
	public bool ShowsHosts(bool haveAlwaysOn)
		=> ReachSaid && (haveAlwaysOn || Reach.Shared || Reach.Waiting || Reach.SaidNo || Reach.Named.Count > 0);

	/// <summary>
	/// A refusal overrides sharing, waiting and named hosts.
	/// </summary>
	public bool TellsWhere => (Reach.Shared || Reach.Waiting || Reach.Named.Count > 0) && !Reach.SaidNo;
	public string TellWhereLine => Words.TellWhere(Name);

	public string SaidNoLine => Reach.SaidNo
		? "You said no. Your always-on devices stay out until you tick this again."
		: "";

	/// <summary>
	/// For an own entry only a trimmed suggestion that differs from Name is shown, so Suggested "
	/// Home " beside Name "Home" gives null; entries not owned get the fixed note instead.
	/// </summary>
	public string? TheirNameLine => Own && Suggested?.Trim() is { Length: > 0 } s && s != Name
		? "Their name: " + s
		: Own ? null : "This is the name they gave themselves.";

	public bool CanClearName => Own;
	public string Standing => Trusted ? "Directly" : "Through always-on devices only";

	/// <summary>
	/// Checks run in order, so a relayed connection is reported as relayed even when Nearby is also
	/// set.
	/// </summary>
	public string Connection => !Connected
		? "Not connected right now"
		: Relayed ? "Connected through an always-on device"
		: Nearby ? "Connected nearby, on this network"
		: "Connected directly";

	public override string Key => "who";
	public override string Header => Connected ? "Online" : "Not connected";

	// Built from the typed record straight. Does NOT read Description.
	public static Person From(Cardinal.Core.Typed.Records.Conversation c)
	{
		var last = c.Last;
		// Unlike group previews, messages from the other side carry no sender prefix; only own
		// messages get "You: ".
		var preview = last == null
			? "No messages yet"
			: (last.Mine ? "You: " : "") + OneLine(last.Text);
		return new Person(
			c.Name,
			new Id(c.Id),
			c.Trusted,
			c.Introductions,
			(int)c.Unread,
			preview,
			c.Connected,
			c.Relayed,
			last?.Time,
			c.Picture,
			c.Own,
			c.Suggested,
			c.Nearby,
			Reach.From(c.Reach)
		);
	}
}
