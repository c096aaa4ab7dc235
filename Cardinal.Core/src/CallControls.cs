namespace Cardinal.Core;
using System;

/// <summary>Where the call's controls and name tags sit on screen.</summary>
public static class CallControls
{
    /// <summary>The space kept between the control row and the self view.</summary>
    public const double Gap = 8;

    /// <summary>How long the controls stay before they fade.</summary>
    public static readonly TimeSpan FadeAfter = TimeSpan.FromSeconds(4);

    /// <summary>Whether the room is taller than it is wide.</summary>
    public static bool Portrait(double width, double height) => height > width;

    /// <summary>The left edge of the control row: centred, or moved left of the self
    /// view where the two would meet and there is room for it.</summary>
    public static double RowX(double room, double row, Box? selfView)
    {
        // Clamped to zero so a row wider than the room starts at the left edge; room 400 and row
        // 200 give 100.
        var centred = Math.Max(0, (room - row) / 2);
        // Only horizontal positions are compared; a self view the row clears by Gap leaves it
        // centred.
        if (selfView is not { } self || centred + row + Gap <= self.X) return centred;
        // A self view at 300 and a row of 200 give 92.
        var beside = self.X - Gap - row;
        // Where that would leave less than Gap at the left edge, the row stays centred.
        return beside >= Gap ? beside : centred;
    }

    /// <summary>How far a face's name tag rises to clear the control row; zero where
    /// there is no row or the two do not meet.</summary>
    public static double TagLift(Box face, double tagWidth, double tagHeight, double margin, Box? row)
    {
        if (row is not { } bar) return 0;
        var left = face.X + margin;
        var right = left + tagWidth;
        var bottom = face.Bottom - margin;
        var top = bottom - tagHeight;
        // The bar is treated as starting 4 above its top edge.
        var meets = left < bar.Right && right > bar.X && top < bar.Bottom && bottom > bar.Y - 4;
        // Lifts the tag so its bottom sits 4 above the bar; a bottom of 500 and a bar top of 480
        // give 24.
        return meets ? Math.Max(0, bottom - bar.Y + 4) : 0;
    }
}
