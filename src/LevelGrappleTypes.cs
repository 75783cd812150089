namespace Grappling_Game
{
    /// <summary>
    /// Returns information about what the player should do after
    /// winning, losing, or pausing in a level.
    /// </summary>
    enum LevelGrappleTypes
    {
        /// <summary>
        /// Where to go after a level ends or the player leaves it.
        /// </summary>
        MainMenu,
        CustomLevelSelect,
        LevelSelect,
        Custom,
        Normal,
        Playlist,
        Shuffle,
        PlaylistLevel,
    }
}
