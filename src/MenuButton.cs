using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// A menu entry: its label in the game's font, highlighted while the mouse is over it.
    /// </summary>
    public class MenuButton : UIButton
    {
        public string Text { get; }

        public MenuButton(string text, OnButtonClick onClick) : base(onClick, 0, 0)
        {
            Text = text;
            Size = ResourceManager.GameUIFont.MeasureString(text);
        }

        public override void Draw(SpriteBatch sb)
        {
            Color color = IsMouseOver() ? Color.Lerp(ColorTint, Color.Yellow, 0.5f) : ColorTint;
            ParentWorld.DrawString(sb, Space.Screen, ResourceManager.GameUIFont, Text, Position + Vector2.One, 1f, Color.Black, Layers.UIText);
            ParentWorld.DrawString(sb, Space.Screen, ResourceManager.GameUIFont, Text, Position, 1f, color, Layers.UIText);
        }
    }
}
