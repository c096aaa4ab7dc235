using System.Text.Json;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>One voice in a call row, or in the joined call banner, with how it is shown.</summary>
public sealed record CallVoice
{
   private readonly Id        voice;
   private readonly string    name;
   private readonly string    picture;
   private readonly bool      you;
   private readonly bool      contact;
   private readonly bool?     camera;

   /// <summary>What a voice reads as when none of its devices has taken a name.</summary>
   public const string Unnamed = "Someone on the call";

   public CallVoice(Id Voice, string Name, string Picture, bool You, bool Contact, bool? Camera = null)
   {
      voice   = Voice;
      name    = Name;
      picture = Picture;
      you     = You;
      contact = Contact;
      camera  = Camera;
   }

   public  Id Voice { get => voice; init => voice = value; }
   public  string Name { get => name; init => name = value; }
   public  string Picture { get => picture; init => picture = value; }
   public  bool You { get => you; init => you = value; }
   public  bool Contact { get => contact; init => contact = value; }
   public  bool? Camera { get => camera; init => camera = value; }

   /// <summary>Their name, or — when none of their devices has taken one — a word for the fact.</summary>
   public string Shown =>
      You ? "You, on another device" : Name.Length > 0 ? Name : Unnamed;

   /// <summary>A voice's name, or the word every UI shows in that place.</summary>
   public static string NameOf(IReadOnlyDictionary<Id, CallVoice> voices, Id voice)
   {
      // A voice missing from the poll still reads as the unnamed word rather than as blank, so
      // callers need no lookup of their own.
      return voices.TryGetValue(voice, out var v) ? v.Shown : Unnamed;
   }

   /// <summary>The voices a poll returned, each with how it is to be shown.</summary>
   public static Dictionary<Id, CallVoice> OfVoices(IReadOnlyList<Typed.Records.Voice>? voices)
   {
      var o = new Dictionary<Id, CallVoice>();
      // A null list gives an empty dictionary rather than throwing.
      foreach (var v in voices ?? [])
      {
         var voice = new Id(v.Voice_);
         // Voices with an empty id are dropped. If an id repeats, the later entry replaces the
         // earlier one.
         if (voice.Length > 0)
            o[voice] = new CallVoice(voice, v.Name, v.Picture ?? "", v.You, v.Contact, v.Camera);
      }
      return o;
   }
}
