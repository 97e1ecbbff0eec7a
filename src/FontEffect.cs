namespace kitty
{
    /// <summary>
    /// The lasting effect a drawn letter keeps after it has appeared (Font.cs).
    /// </summary>
    public enum FontEffect
    {
        None,
        Boss,
        Bubble,
        BubbleLarge,
        BubbleSmall,
        Flame,
        Gold,
        Highlight,
        Highlight_Rainbow,
        Outline,
        Shake,
        SmallHighlight,
        Smoke,
        Wave
    }
}
