using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// Extremely simple delegate that indicates that the method in question needs no parameters.
    /// </summary>
    /// <returns>Vector2</returns>
    public delegate Vector2 Function();
}
