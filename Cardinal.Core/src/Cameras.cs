using System.Collections.Generic;
using System.Linq;

namespace Cardinal.Core;
public static class Cameras
{
    // Whether it is known who is taking pictures: in a group call when the room is empty or
    // somebody has said, and between two once they have said.
    public static bool Known(bool group, bool? theirs, IReadOnlyDictionary<Id, CallVoice> voices) =>
        group ? voices.Count == 0 || voices.Values.Any(v => v.Camera != null) : theirs != null;

    // Who is taking pictures of the room, asked with the words the windows lay them into.
    public static List<string> On(bool group, string name, bool? theirs, IReadOnlyDictionary<Id, CallVoice> voices) =>
        group ? voices.Values.Where(v => v.Camera == true && !v.You).Select(v => v.Shown).Order().ToList()
        : theirs is true ? new List<string> { name } : new List<string>();

    // What line to print about sharing when picture is not being shown: none while it is, what
    // is hidden about who is sharing as soon as heard, and otherwise what there is to say.
    public static string Line(bool group, bool showing, bool ownCamera, string name, bool? theirs,
        IReadOnlyDictionary<Id, CallVoice> voices, IReadOnlyList<string> unseen)
    {
        if (showing) return "";
        // If it is not yet known, a group names only those whose pictures arrived while hidden,
        // and a call between two says its video is hidden.
        if (!Known(group, theirs, voices)) return group ? unseen.Count > 0 ? Words.SharingVideo(unseen) : "Video on this call is not shown. Show?" : Words.VideoHidden(name);
        // Nothing is printed while your own camera is on.
        return ownCamera ? "" : Words.SharingVideo(On(group, name, theirs, voices));
    }

    // Whether the call's picture should be what is shown of the room now.
    public static bool ShowsItself(bool known, bool ownCamera, bool showing, bool hiddenByHand) =>
        known && ownCamera && !showing && !hiddenByHand;

    // Whether the picture is known to be off; unknown until it has been heard.
    public static bool Off(bool? camera) => camera == false;
}
