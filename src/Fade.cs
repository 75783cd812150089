namespace Grappling_Game
{
    /// <summary>
    /// Used to denote whether or not the screen fades in or out, as when a level starts or restarts.
    /// </summary>
    public enum Fade
    {
        /// <summary>
        /// None spawns with no fade.
        /// </summary>
        None,
        In,
        Out,
    }
}
