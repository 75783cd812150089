namespace Grappling_Game
{
    /// <summary>
    /// Drawing calls take one of these so coordinates are read in the right frame; UI uses Screen.
    /// </summary>
    public enum Space
    {
        /// <summary>
        /// World coordinates, relative to (0, 0) on the world plane, i.e. absolute position.
        /// </summary>
        World,
        /// <summary>
        /// Viewport coordinates, relative to a camera's position on the world and its angle of view.
        /// </summary>
        Viewport,
        /// <summary>
        /// Screen coordinates, relative to the screen location that the camera renders to.
        /// </summary>
        Screen
    }
}
