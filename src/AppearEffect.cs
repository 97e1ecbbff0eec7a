namespace kitty
{
    /// <summary>
    /// How a letter appears and is erased (Font.cs). Font stores -1 as "no erase effect set".
    /// </summary>
    public enum AppearEffect
    {
        None,
        Matrix,
        Point,
        ScrollLeft,
        ScrollLeftSmall,
        ScrollRight,
        ScrollRightSmall,
        SlotReel,
        StretchHorizontal,
        StretchVertical,
        TurboEdition,
        WhiteFade
    }
}
