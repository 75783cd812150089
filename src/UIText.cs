/*
 * Shows a string in screen space. Setting Text or Font re-measures it with the font and stores the
 * result as Size. Draw paints the shadow copy first, when there is one, and then the text in
 * ColorTint.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// A line of text on the screen, sized from its font, with an optional shadow.
    /// </summary>
    public class UIText : UIObject
    {
        private string text;
        private SpriteFont font;

        public string Text
        {
            get { return text; }
            set { text = value; Resize(); }
        }
        public SpriteFont Font
        {
            get { return font; }
            set { font = value; Resize(); }
        }
        public Shadow Shadow { get; set; }

        public UIText(string text, SpriteFont font, int xPos, int yPos, Color color, Shadow shadow = null)
        {
            // Sets the field directly and then the Font property, so the single Resize that
            // follows sees both the text and the font.
            this.text = text;
            Font = font;
            Position = new Vector2(xPos, yPos);
            ColorTint = color;
            Shadow = shadow;
        }

        private void Resize()
        {
            // While either one is null, Size keeps its previous value.
            if (font != null && text != null)
                Size = font.MeasureString(text);
        }

        public override void Draw(SpriteBatch sb)
        {
            if (Shadow != null)
                ParentWorld.DrawString(sb, Space.Screen, Font, Text, Position + Vector2.One * Shadow.Offset, 1f, Shadow.Color, Layers.UIText);
            ParentWorld.DrawString(sb, Space.Screen, Font, Text, Position, 1f, ColorTint, Layers.UIText);
        }
    }
}
