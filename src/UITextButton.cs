/*
 * Draws a text button in screen space with the editor font. Its Size is measured once, in the
 * constructor, and Text has no setter, so the size always fits that text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// A button showing a line of text in the editor's font, sized to fit it, optionally over a
    /// background panel.
    /// </summary>
    public class UITextButton : UIButton
    {
        private readonly bool drawBackground;

        public string Text { get; }

        public UITextButton(string text) : this(text, null, 0, 0, false)
        {
        }

        public UITextButton(string text, OnButtonClick onClick, int xPos, int yPos, bool drawBackground) : base(onClick, xPos, yPos)
        {
            Text = text;
            this.drawBackground = drawBackground;
            // Adding 8 by 4 leaves 4 pixels on each side and 2 above and below, which matches the
            // (4, 2) text offset in Draw.
            Size = ResourceManager.EditorUIFont.MeasureString(text) + new Vector2(8, 4);
        }

        public override void Draw(SpriteBatch sb)
        {
            if (!IsActive)
                return;
            if (drawBackground)
                ParentWorld.DrawRectFilled(sb, Space.Screen, Rect, (IsMouseOver() ? Color.SlateGray : Color.DarkSlateGray) * 0.9f, Layers.UI);
            // With a background, hover shows as a lighter panel; without one, it shows as yellow
            // text.
            Color color = !drawBackground && IsMouseOver() ? Color.Yellow : ColorTint;
            ParentWorld.DrawString(sb, Space.Screen, ResourceManager.EditorUIFont, Text, Position + new Vector2(4, 2), 1f, color, Layers.UIText);
        }
    }
}
