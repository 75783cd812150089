/*
 * Acts as the draggable handle of a slider. It follows the mouse horizontally while the left
 * button stays held after a press over the slider's area, and turns its offset along the slider
 * into a fraction passed to the slider. On each drag frame it calls the click callback, moves, and
 * recomputes that fraction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    class UISliderButton : UIButton
    {
        private UISlider parentSlider;
        public float percent;
        OnButtonClick onButtonClick;

        protected bool Pressed { get; private set; }
        protected bool isActivating { get; private set; }
        protected bool MouseOver
        { get; private set; }

        /// <summary>
        /// The handle is 10 wide, as tall as the slider, and starts at the slider's left end.
        /// </summary>
        public UISliderButton(OnButtonClick onButtonClick, UISlider parentSlider) : base(onButtonClick, (int)parentSlider.Rect.X, (int)parentSlider.Rect.Y)
        {
            this.parentSlider = parentSlider;
            this.Size = new Vector2(10, parentSlider.Rect.Height);
            this.Position = new Vector2(parentSlider.Rect.X, parentSlider.Rect.Y);
            this.onButtonClick = onButtonClick;
        }

        public override void Update()
        {
            if (this.IsActive)
            {
                this.isActivating = false;
                // Hover is tested against the slider's SliderRect, not the handle's own rect, so
                // pressing anywhere on the slider area grabs the handle. The Y test compares
                // against SliderRect's Bottom and Top values in that order.
                if (InputManager.GetMousePosition().X >= this.parentSlider.SliderRect.Left && InputManager.GetMousePosition().X <= this.parentSlider.SliderRect.Right && InputManager.GetMousePosition().Y >= this.parentSlider.SliderRect.Bottom && InputManager.GetMousePosition().Y <= this.parentSlider.SliderRect.Top)
                {
                    this.MouseOver = true;
                    if (InputManager.GetMouseButtonDown(MouseButtons.Left))
                    {
                        this.Pressed = true;
                    }
                }
                else
                {
                    this.MouseOver = false;
                }
                // While pressed, the handle's left edge follows the mouse X, clamped so the whole
                // handle stays within the slider's Rect.
                if (this.Pressed)
                {
                    this.isActivating = true;
                    this.onButtonClick(this);
                    this.Position = new Vector2(MathHelper.Clamp(InputManager.GetMousePosition().X, parentSlider.Rect.Left, parentSlider.Rect.Right - Rect.Width), this.Position.Y);
                    this.ChangeVolume();
                }
                // On release, the handle is placed and reported one last time, and the press ends.
                if (InputManager.GetMouseButtonUp(MouseButtons.Left) && this.Pressed)
                {
                    this.Pressed = false;
                    this.isActivating = true;
                    this.onButtonClick(this);
                    this.Position = new Vector2(MathHelper.Clamp(InputManager.GetMousePosition().X, parentSlider.Rect.Left, parentSlider.Rect.Right - Rect.Width), this.Position.Y);
                    this.ChangeVolume();
                }
            }
        }

        /// <summary>
        /// percent is the handle's offset divided by the distance it can travel. A slider 110 wide
        /// with a 10-wide handle can travel 100, so an offset of 25 gives 0.25.
        /// </summary>
        public float ChangeVolume()
        {
            float max = parentSlider.Size.X - Rect.Width;
            float value = this.Position.X - parentSlider.Position.X;
            percent = value / max;
            this.parentSlider.SetValue(percent);
            return percent;
        }

        public override void Draw(SpriteBatch sb)
        {
            // Draws a plain white box in viewport space, shifted down by 13, instead of the
            // texture.
            ParentWorld.DrawRectFilled(sb, Space.Viewport, this.Position + new Vector2(0, 13), Size, Color.White, Layers.UI);
        }
    }
}
