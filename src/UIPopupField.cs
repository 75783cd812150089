/*
 * Shows an enum value in a one-line field and opens a scrollable list of every value of that enum
 * for choosing another. The constructor builds one UIPopupFieldOption per value inside a
 * UIScrollView placed according to the positioning choice. A left press on the field toggles the
 * list, and releasing the mouse on a row calls OptionSelected, which closes the list, clears the
 * other highlights and runs the callback. Update also trims the label to the field's width each
 * frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Grappling_Game
{
    public class UIPopupField<T> : UIObject where T : Enum
    {
        private UIText text;

        private T currentValue;

        private UIPopupFieldOption<T>[] popupOptions;

        private UIScrollView options;

        private OnPopupValueChanged onValueChange;

        public T SelectedValue
        {
            get { return currentValue; }
        }

        public UIPopupField(int xPos, int yPos, int width, PopupFieldOptionPositioning optionPositioning,
            int maxVisibleOptions, T defaultVal, OnPopupValueChanged onValueChange) : base(
            ResourceManager.SinglePixelTexture, xPos, yPos, width, ResourceManager.EditorUIFont.LineSpacing + 4,
            Color.Lerp(Color.LightGray, Color.DarkGray, 0.5f))
        {
            // Default sets both flags, so the list extends upward from the field's bottom edge and
            // lines up with its left edge.
            bool aboveRight = optionPositioning == PopupFieldOptionPositioning.AboveRightAligned || optionPositioning == PopupFieldOptionPositioning.Default;
            bool belowLeft = optionPositioning == PopupFieldOptionPositioning.BelowLeftAligned || optionPositioning == PopupFieldOptionPositioning.Default;

            if (maxVisibleOptions < 1)
                throw new ArgumentException("Maximum visible options for a UIPopupField must be greater than 0.");
            currentValue = defaultVal;
            this.onValueChange = onValueChange;

            text = new UIText(Utility.FormatCamelCaseWithSpaces(currentValue.ToString()), ResourceManager.EditorUIFont, xPos + 4, yPos + 2,
                Color.Black);

            // Enum.GetValues returns the values in order of their underlying numbers.
            Array values = Enum.GetValues(defaultVal.GetType());
            popupOptions = new UIPopupFieldOption<T>[values.Length];

            int optionHeight = ResourceManager.EditorUIFont.LineSpacing;

            // Every row gets the width of the widest formatted name, plus 8 pixels.
            int optionWidth = 0;
            foreach (T val in values)
            {
                string formattedText = Utility.FormatCamelCaseWithSpaces(val.ToString());
                float stringWidth = ResourceManager.EditorUIFont.MeasureString(formattedText).X;
                if (stringWidth > optionWidth)
                    optionWidth = (int)stringWidth;
            }

            // A list that opens upward is filled in reverse, so values A, B, C become rows C, B,
            // A.
            int i = aboveRight ? popupOptions.Length - 1 : 0;
            for (int j = 0; i != (aboveRight ? -1 : popupOptions.Length); j++)
            {
                T val = (T)values.GetValue(i);
                popupOptions[j] = new UIPopupFieldOption<T>(0, 0, optionWidth + 8, optionHeight, val, val.Equals(defaultVal), OptionSelected);
                popupOptions[j].ParentWorld = ParentWorld;
                i += aboveRight ? -1 : 1;
            }

            // The height is maxVisibleOptions rows plus 1 pixel each, matching the 1-pixel gap
            // UIScrollView adds per item; 5 rows of 16 give 85. The extra 10 of width holds the
            // scroll bar, which sits on the right when the list is left-aligned. An upward list
            // starts scrolled toward its end.
            options = new UIScrollView((int)(belowLeft ? Rect.X : Rect.Right - optionWidth - 8), (int)(aboveRight ? Rect.Bottom - optionHeight * maxVisibleOptions - maxVisibleOptions : Rect.Top),
                optionWidth + 8 + 10, optionHeight * maxVisibleOptions + maxVisibleOptions, Color.White, belowLeft,
                false, !aboveRight, popupOptions);
            options.IsActive = false;
        }

        private void OptionSelected(Enum optionSelected)
        {
            // Options report a plain Enum, so the type is checked before the cast.
            if (optionSelected.GetType() != typeof(T))
                throw new ArgumentException("The passed in Enum value is of the wrong type for this UIPopupField.");
            options.IsActive = false;
            currentValue = (T)optionSelected;
            foreach (UIPopupFieldOption<T> option in popupOptions)
            {
                // The chosen row has already marked itself selected, so only the others are
                // cleared here.
                if (!option.Value.Equals(currentValue))
                    option.Selected = false;
            }
            onValueChange(currentValue);
        }

        public override void Start()
        {
            text.ParentWorld = ParentWorld;
            options.ParentWorld = ParentWorld;
            options.Start();
        }

        public override void Update()
        {
            // A closed list takes no clicks.
            if (options.IsActive)
                options.Update();
            // A press on the field toggles the list, and a press outside both the field and the
            // open list closes it. Presses inside the list are left to the rows.
            if (InputManager.GetMouseButtonDown(MouseButtons.Left))
            {
                if (IsMouseOver())
                    options.IsActive = !options.IsActive;
                else if (!options.IsMouseOver())
                    options.IsActive = false;
            }

            // The label is rebuilt each frame and cut until it fits the width less 6. If anything
            // was cut, it is trimmed further until '...' also fits; 'Very Long Name' might end up
            // as 'Very Lo...'.
            text.Text = Utility.FormatCamelCaseWithSpaces(currentValue.ToString());
            bool shortened = false;
            while (ResourceManager.EditorUIFont.MeasureString(text.Text).X > Rect.Width - 6)
            {
                text.Text = text.Text.Substring(0, text.Text.Length - 1);
                shortened = true;
            }
            if (shortened)
            {
                while (ResourceManager.EditorUIFont.MeasureString(text.Text).X >
                Rect.Width - 6 -ResourceManager.EditorUIFont.MeasureString("...").X)
                    text.Text = text.Text.Substring(0, text.Text.Length - 1);
                text.Text += "...";
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            // A translucent rectangle 1 pixel lower is drawn first as a shadow. The list is drawn
            // last and draws itself only while open.
            ParentWorld.DrawRectFilled(sb, Space.Screen, Rect + new Vector2(0f, 1f),
                Color.DarkSlateBlue * 0.65f, Layers.UI);
            base.Draw(sb);
            text.Draw(sb);
            options.Draw(sb);
        }
    }
}
