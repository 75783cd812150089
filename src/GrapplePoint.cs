using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A fixed point the player grapples to and hangs from.
    /// </summary>
    public class GrapplePoint : Grappleable
    {
        protected Sprite bottomSprite;
        protected Vector2 bottomSize;

        public GrapplePoint(Vector2 position, Sprite bottom, Vector2 bottomSize) : base(bottom, position, bottomSize, Color.White, null)
        {
            bottomSprite = bottom;
            this.bottomSize = bottomSize;
        }

        public override object Clone()
        {
            return new GrapplePoint(Position, bottomSprite, bottomSize);
        }
    }
}
