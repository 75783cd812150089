namespace Grappling_Game
{
    /// <summary>
    /// Whether or not the level path provided is a custom or not, such
    /// that the editor can tell the game to load from the custom folder.
    /// </summary>
    public enum LevelLocation
    {
        /// <summary>
        /// Chooses the folder a level path is read from.
        /// </summary>
        Normal,
        Custom,
        Playlist
    } 
}
