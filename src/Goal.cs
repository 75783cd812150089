using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// The end of a level: a post whose trigger collider is tagged Goal. The player touching it
    /// while moving right walks off the screen at the goal's height, its Position.Y, so the goal
    /// stands on the floor the player walks off along. The trigger reaches far above the post, so
    /// a player who jumps or launches over the post still finishes.
    /// </summary>
    public class Goal : GameObject
    {
        /// <summary>
        /// How far the trigger reaches above the top of the post, in units.
        /// </summary>
        public const float Reach = 50f;

        public Goal(Sprite texture, Vector2 position, Vector2 size, Color colorTint) : base(texture, position, size, colorTint, new Collider(Vector2.Zero, size + new Vector2(0f, Reach), ColliderTag.Goal, true), true)
        {
        }

        /// <summary>
        /// Drawn behind the player, who walks past it.
        /// </summary>
        public override void Draw(SpriteBatch sb)
        {
            ParentWorld.DrawSprite(sb, Space.World, Texture, Position, Size, ColorTint, SpriteEffects.None, Layers.Midground);
        }

        public override object Clone()
        {
            return new Goal(Texture, Position, Size, ColorTint);
        }
    }
}
