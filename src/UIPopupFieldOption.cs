/*
 * Draws one selectable row of a UIPopupField list and calls its callback when a left press that
 * began on the row is released on it. Update sets the hover tint, Draw repaints selected rows
 * blue, and SetRect keeps the label with the row as the scroll view moves it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Grappling_Game
{
    public class UIPopupFieldOption<T> : UIObject where T : Enum
    {
        public T Value { get; private set; }

        public bool Selected { get; set; }

        private UIText text;

        private bool pressed;

        private bool startCalled;

        private OnPopupValueChanged onSelect;

        public UIPopupFieldOption(int xPos, int yPos, int width, int height, T value,
            bool isDefault, OnPopupValueChanged onSelect) : base(
            ResourceManager.SinglePixelTexture, xPos, yPos, width, height, Color.LightGray)
        {
            this.onSelect = onSelect;

            Selected = isDefault;
            Value = value;
            startCalled = false;
            text = new UIText(Utility.FormatCamelCaseWithSpaces(value.ToString()), ResourceManager.EditorUIFont, xPos + 4, yPos,
                new Color(60, 60, 60));
        }

        public override void Start()
        {
            // Start waits until a world is attached and then runs only once.
            if (ParentWorld == null || startCalled)
                return;
            text.ParentWorld = ParentWorld;
            startCalled = true;
        }

        protected override void SetRect(FloatRect rect)
        {
            base.SetRect(rect);
            // Covers any call made before the constructor body has assigned text.
            if (text != null)
                text.Position = new Vector2(Rect.X + 4, Rect.Y);
        }

        public override void Update()
        {
            // The tint is reset each frame, so the hover shade, 20% toward black, lasts only while
            // the pointer stays on the row.
            ColorTint = Color.LightGray;
            bool isMouseOver = IsMouseOver();
            if (isMouseOver)
                ColorTint = Color.Lerp(Color.LightGray, Color.Black, 0.2f);
            if (isMouseOver && InputManager.GetMouseButtonDown(MouseButtons.Left))
                pressed = true;
            if (pressed && isMouseOver && InputManager.GetMouseButtonUp(MouseButtons.Left))
            {
                pressed = false;
                // Returning right after the callback skips the release check below for this frame.
                Selected = true;
                onSelect.Invoke(Value);
                return;
            }
            // A release anywhere else ends the press, so only a fresh press on the row counts.
            if (InputManager.GetMouseButtonUp(MouseButtons.Left))
                pressed = false;
        }

        public override void Draw(SpriteBatch sb)
        {
            if (!IsActive)
                return;

            ParentWorld.DrawRectFilled(sb, Space.Screen, Rect + new Vector2(0f, 1f),
                Color.DarkSlateBlue * 0.65f, Layers.UI);

            // Because it is set here in Draw, the blue replaces whatever tint Update chose for the
            // row.
            if (Selected)
                ColorTint = Color.CornflowerBlue;

            base.Draw(sb);
            text.Draw(sb);

            // Dark 1-pixel lines mark the top and bottom of the row, shifted 1 pixel right.
            ParentWorld.DrawLine(sb, Space.Screen, Rect.UpperLeftCorner + new Vector2(1f, 1f), Rect.UpperRightCorner + new Vector2(1f, 1f),
                1f, new Color(60, 60, 60), Layers.UI);
            ParentWorld.DrawLine(sb, Space.Screen, Rect.LowerLeftCorner + new Vector2(1f, 0f), Rect.LowerRightCorner + new Vector2(1f, 0f),
                1f, new Color(60, 60, 60), Layers.UI);
        }
    }
}
