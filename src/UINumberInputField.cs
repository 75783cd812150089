/*
 * Keeps a numeric text field within optional bounds. FixTypedText cuts typed characters down to
 * digits, '-' and, if allowed, '.'. Value parses the text with the invariant culture, and
 * OnDeselect clamps the text before reporting the number.
 */
using Microsoft.Xna.Framework;
using System;
using System.Globalization;

namespace Grappling_Game
{
    public class UINumberInputField : UIInputField
    {
        public float Value
        {
            get
            {
                float result;
                // Reading Value has a side effect: text that does not parse is replaced by max(0,
                // minValue), e.g. 0 for a minimum of -5 or 3 for a minimum of 3.
                if (float.TryParse(enteredText, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                    return result;
                else
                {
                    float newVal = Math.Max(0, minValue);
                    enteredText = newVal.ToString(CultureInfo.InvariantCulture);
                    return newVal;
                }
            }
        }

        private readonly bool allowDecimals;

        private readonly float minValue;

        private readonly float maxValue;

        private readonly OnValueEntered onValueEntered;

        /// <summary>
        /// Chains to the full constructor with decimals allowed and bounds at float's own range.
        /// </summary>
        public UINumberInputField(int xPos, int yPos, int width, float defaultValue, OnValueEntered onValueEntered) :
            this(xPos, yPos, width, defaultValue, onValueEntered, true, float.MinValue, float.MaxValue)
        {
        }

        public UINumberInputField(int xPos, int yPos, int width, float defaultValue, OnValueEntered onValueEntered,
            bool allowDecimals = true, float minValue = float.MinValue, float maxValue = float.MaxValue)
            : base(xPos, yPos, width, string.Empty)
        {
            this.onValueEntered = onValueEntered;
            this.allowDecimals = allowDecimals;
            this.minValue = minValue;
            this.maxValue = maxValue;

            // The default is clamped first, so a default of 50 with a maximum of 10 shows as 10.
            defaultValue = MathHelper.Clamp(defaultValue, minValue, maxValue);
            enteredText = defaultValue.ToString(CultureInfo.InvariantCulture);
        }

        protected override string FixTypedText(string textEntered)
        {
            for (int i = 0; i < textEntered.Length; i++)
            {
                if (!char.IsDigit(textEntered[i]))
                {
                    // '-' is kept at any position and '.' may appear more than once; text that
                    // ends up unparsable falls back through Value.
                    if (!allowDecimals || textEntered[i] != '.')
                    {
                        if (textEntered[i] != '-')
                        {
                            textEntered = textEntered.Remove(i, 1);
                            i--;
                        }
                    }
                }
            }
            return textEntered;
        }

        protected override void OnDeselect()
        {
            // Each read of Value parses the text again. With a maximum of 10, for example, '25' is
            // rewritten as '10' and the callback gets 10.
            if (Value < minValue)
                enteredText = minValue.ToString(CultureInfo.InvariantCulture);
            else if (Value > maxValue)
                enteredText = maxValue.ToString(CultureInfo.InvariantCulture);
            onValueEntered.Invoke(Value);
        }
    }
}
