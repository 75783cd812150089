using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A Grappleable enemy: reaching it ends the grapple at once, and the player keeps the speed
    /// of the approach. It has no behaviour of its own.
    /// </summary>
    public class Enemy : Grappleable
    {
        public Enemy(Sprite texture, Vector2 position, Vector2 size, Color colorTint, Collider collider) : base(texture, position, size, colorTint, collider)
        {
        }
    }
}
