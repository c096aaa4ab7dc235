namespace Cardinal.Core;

/// <summary>How the words around the three ways of agreeing read.</summary>
public static class HeedWords
{
   /// <summary>What the way of agreeing is called on its confirm button.</summary>
   public static string Button(this Heed act)
   {
      // Every value other than Endorse and Confirm gets the change-of-guardians wording. Go trims
      // the ellipsis from this text, so both stay in step.
      return act switch
      {
              Heed.Endorse => "Agree…",
              Heed.Confirm => "Confirm…",
              _            => "Confirm the change…"
      };
   }

   /// <summary>What it is called as a verb — the button, without its ellipsis.</summary>
   public static string Go(this Heed act) => act.Button().TrimEnd('…');

   /// <summary>The title of the window that asks for it, about the person they are about.</summary>
   public static string Title(this Heed act, string name)
   {
      // The same fallback applies here. A new Heed value would be titled as a change of guardians.
      return act switch
      {
              Heed.Endorse => "Agree to " + name + "'s recovery",
              Heed.Confirm => "Confirm " + name + "'s recovery",
              _            => "Confirm " + name + "'s change of guardians"
      };
   }

   /// <summary>What the window says once it has been done.</summary>
   public static string Done(this Heed act, string name)
   {
      // The wording here matches Title case for case, so the window's title and its closing line
      // agree.
      return act switch
      {
              Heed.Endorse => "You agreed to " + name + "'s recovery.",
              Heed.Confirm => "You confirmed " + name + "'s recovery.",
              _            => "You confirmed " + name + "'s change of guardians."
      };
   }

   /// <summary>Whether a way of agreeing is about a person recovering who they are at all.</summary>
   public static bool AsksWords(this Heed act) => act != Heed.Change;
}
