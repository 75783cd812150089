/*
 * Labeled horizontal slider for a value from 0 to 1, drawn in viewport pixels. The value is stored
 * in curVolume and turned into a handle position by SetValue, which Start and OnWindowResized
 * re-run so the handle follows layout changes. The UISliderButton handle receives the click
 * callback and is updated and drawn through this object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    class UISlider : UIObject
    {
        private string text;
        /// <summary>
        /// The bar sits 13 pixels below the label's Rect, with the same width and height.
        /// </summary>
        public FloatRect SliderRect
        {
            get
            {
                return new FloatRect(Rect.X, Rect.Y + 13, Rect.Width, Rect.Height);
            }
        }
        private float curVolume;
        private UISliderButton sliderHandle;

        public UISlider(string text, OnButtonClick onButtonClick, float initialVolume)
        {
            this.text = text;
            curVolume = initialVolume;
            Vector2 textSize = ResourceManager.GameUIFont.MeasureString(text);
            // The control's width is the label's measured width truncated to whole pixels, plus 6.
            Size = new Vector2((int)textSize.X+6, (int)textSize.Y);
            sliderHandle = new UISliderButton(onButtonClick, this);
        }

        public override void Start()
        {
            sliderHandle.ParentWorld = ParentWorld;
            SetValue(curVolume);
        }

        public override void Update()
        {
            sliderHandle.Update();
        }

        public void SetValue(float value)
        {
            value = MathHelper.Clamp(value, 0, 1);
            curVolume = value;
            // Maps the clamped value onto the track so the handle stays inside it. For example,
            // width 100, handle width 10 and value 0.5 put the handle 45 pixels right of Position;
            // values outside 0–1 pin it at either end.
            sliderHandle.Position = Position + new Vector2(curVolume * (Rect.Width - sliderHandle.Rect.Width), 0);
        }

        public override void OnWindowResized()
        {
            SetValue(curVolume);
        }

        public override void Draw(SpriteBatch sb)
        {
            // The label is drawn twice, with a black copy offset by one pixel beneath the light
            // gray one, both at 0.75 scale and 6 pixels up.
            sb.DrawString(ResourceManager.GameUIFont, text, new Vector2((int)Position.X, (int)Position.Y - 6) + new Vector2(1, 1), Color.Black,
                0f, Vector2.Zero, 0.75f, SpriteEffects.None, Layers.UIText);
            sb.DrawString(ResourceManager.GameUIFont, text, new Vector2((int)Position.X, (int)Position.Y - 6), Color.LightGray,
                0f, Vector2.Zero, 0.75f, SpriteEffects.None, Layers.UIText);
            ParentWorld.DrawRectFilled(sb, Space.Viewport, SliderRect, Color.DarkSlateBlue * 0.65f, Layers.UI);
            // The filled part runs from the track's left edge to the handle's left edge.
            ParentWorld.DrawRectFilled(sb, Space.Viewport, new FloatRect(SliderRect.X, SliderRect.Y, sliderHandle.Rect.X - SliderRect.X, SliderRect.Height), Color.CornflowerBlue * 0.7f, Layers.UI);
            sliderHandle.Draw(sb);
            // The outline and a black line one pixel below the top edge are drawn after the
            // handle.
            ParentWorld.DrawRect(sb, Space.Viewport, SliderRect, 1f, Color.LightGray, Layers.UI);
            ParentWorld.DrawLine(sb, Space.Viewport, new Vector2(SliderRect.X, SliderRect.Top + 1), new Vector2(SliderRect.Right, SliderRect.Top + 1), 1, Color.Black, Layers.UI);
        }
    }
}
