using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// The end of a level: a post whose trigger collider is tagged Goal. The player touching it
    /// while moving right walks off the screen at the goal's height, its Position.Y, so the goal
    /// stands on the floor the player walks off along.
    /// </summary>
    public class Goal : GameObject
    {
        public Goal(Sprite texture, Vector2 position, Vector2 size, Color colorTint) : base(texture, position, size, colorTint, new Collider(Vector2.Zero, size, ColliderTag.Goal, true), true)
        {
        }

        public override object Clone()
        {
            return new Goal(Texture, Position, Size, ColorTint);
        }
    }
}
