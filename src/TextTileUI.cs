/*
 * Text label owned by a TextTileGO that keeps itself placed over its parent tile and draws in
 * world space at TextScale. Start takes the parent's world, and Update recomputes the position
 * every frame, so the label follows the tile and reacts to changes in text or scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    class TextTileUI : UIText
    {
        public float TextScale
        {
            get;
            set;
        }
        private TextTileGO parentGO;

        public TextTileUI(string text, SpriteFont font, int xPos, int yPos, Color color, TextTileGO parentGO) : base(text, font, xPos, yPos, color)
        {
            this.parentGO = parentGO;
            TextScale = 1.5f;
        }

        public override void Start()
        {
            base.Start();
            ParentWorld = parentGO.ParentWorld;
            Vector2 fontScaledDims = ParentWorld.ViewportToWorldScale(Font.MeasureString(Text));
            // The Y offset is (tile height - TextScale/2 × text height)/2 plus TextScale/1.5. For
            // example, tile height 1, scale 1.5 and text height 0.4 world units give 0.35 + 1.0 =
            // 1.35 added to the tile's Y, with X equal to the tile's.
            Vector2 offset = Vector2.UnitY * (parentGO.Size.Y - TextScale / 2 * fontScaledDims.Y) / 2;
            Position = parentGO.Position + offset + (Vector2.UnitY * TextScale / 1.5f);
        }

        public override void Update()
        {
            base.Update();
            Vector2 fontScaledDims = ParentWorld.ViewportToWorldScale(Font.MeasureString(Text));
            Vector2 offset = Vector2.UnitY * (parentGO.Size.Y - TextScale / 2 * fontScaledDims.Y) / 2;
            Position = parentGO.Position + offset + (Vector2.UnitY * TextScale / 1.5f);
        }

        public override void Draw(SpriteBatch sb)
        {
            ParentWorld.DrawString(sb, Space.World, Font, Text, Position, TextScale, ColorTint, Layers.Foreground2);
        }
    }
}
