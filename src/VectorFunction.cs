using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// Instructs the method that it need only take a single vector as a parameter and return a vector.
    /// </summary>
    /// <param name="localPos">Must be relative to the calling object's center.</param>
    /// <returns>Must return a position vector relative to wherever the calling object is.</returns>
    public delegate Vector2 VectorFunction(Vector2 localPos);
}
