namespace Grappling_Game
{
    /// <summary>
    /// Used to denote whether or not a WorldControl fades in or out when spawning.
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
