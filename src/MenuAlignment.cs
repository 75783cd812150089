namespace Grappling_Game
{
    /// <summary>
    /// Side the main menu is aligned to during its animation.
    /// </summary>
    public enum MenuAlignment // for main menu animation
    {
        Center,
        Left,
        Right
    }
}
