namespace Cardinal.Core;

/// <summary>
/// Whether you yourself are as recoverable as you could be.
/// </summary>
public sealed record MyRecovery
{
   /// <summary>
   /// Nothing here is checked. A null Objected means nothing was objected.
   /// </summary>
   public MyRecovery(string Fingerprint, string Line, bool Warning, string? Objected, bool CanObject)
   {
      this.Fingerprint = Fingerprint;
      this.Line      = Line;
      this.Warning   = Warning;
      this.Objected  = Objected;
      this.CanObject = CanObject;
   }

   /// <summary>The fingerprint the recovery is about.</summary>
   public string Fingerprint { get; init; }

   /// <summary>The line that sums it up, and what the record reads as.</summary>
   public string Line { get; init; }

   /// <summary>Whether this is worth a warning rather than a note.</summary>
   public bool Warning { get; init; }

   /// <summary>What was objected, if anything.</summary>
   public string? Objected { get; init; }

   /// <summary>Whether it can be objected to.</summary>
   public bool CanObject { get; init; }

   /// <summary>
   /// Showing or interpolating the record gives only its summary line, not the generated record
   /// listing.
   /// </summary>
   public override string ToString() => Line;
}
