namespace Grappling_Game
{
    /// <summary>
    /// Determines where the list of options for a UIPopupField appears.
    /// </summary>
    public enum PopupFieldOptionPositioning
    {
        /// <summary>
        /// Positions the list of options above the selected item, with left sides aligned.
        /// </summary>
        AboveLeftAligned,
        /// <summary>
        /// Positions the list of options above the selected item, with right sides aligned.
        /// </summary>
        AboveRightAligned,
        /// <summary>
        /// Positions the list of options below the selected item, with left sides aligned.
        /// </summary>
        BelowLeftAligned,
        /// <summary>
        /// Positions the list of options below the selected item, with right sides aligned.
        /// </summary>
        BelowRightAligned,
        /// <summary>
        /// Lets the field choose: the list opens above and to the right, or below and to the left.
        /// </summary>
        Default,
    }
}
