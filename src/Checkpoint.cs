using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// Touching it once heals the player and moves the respawn point here. It is drawn dimmed
    /// until then and bright, with an outline, once activated.
    /// </summary>
    public class Checkpoint : GameObject
    {
        private readonly Color activeTint;

        public bool Activated { get; private set; }

        public Checkpoint(Sprite texture, Vector2 position, Vector2 size, Color colorTint) : base(texture, position, size, colorTint, new Collider(Vector2.Zero, size, ColliderTag.Checkpoint, true), true)
        {
            activeTint = colorTint;
            ColorTint = new Color(colorTint.ToVector3() * 0.45f);
        }

        public void ActivateCheckpoint()
        {
            Activated = true;
            ColorTint = activeTint;
        }

        /// <summary>
        /// Drawn behind the player, who stands in front of it when it respawns here.
        /// </summary>
        public override void Draw(SpriteBatch sb)
        {
            ParentWorld.DrawSprite(sb, Space.World, Texture, Position, Size, ColorTint, SpriteEffects.None, Layers.Midground);
            if (Activated)
                ParentWorld.DrawRect(sb, Space.World, Position, Size, ParentWorld.ViewportToWorldScale(3f), Color.White, Layers.Midground);
        }

        public override object Clone()
        {
            return new Checkpoint(Texture, Position, Size, activeTint);
        }
    }
}
