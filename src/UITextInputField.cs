/*
 * Filters typed text by a set of TextInputOptions and reports the final text on deselect. The
 * constructor rejects two conflicting pairs of options. FixTypedText then applies space removal,
 * digit removal, one special-character rule and one case rule, in that order.
 */
using Microsoft.Xna.Framework;
using System;

namespace Grappling_Game
{
    public class UITextInputField : UIInputField
    {
        private TextInputOptions[] limitOptions;

        private readonly OnTextEntered onTextEntered;

        public UITextInputField(int xPos, int yPos, int width, string defaultText, OnTextEntered onTextEntered,
            params TextInputOptions[] settings)
            : this(xPos, yPos, width, defaultText, onTextEntered, -1, settings)
        {

        }

        public UITextInputField(int xPos, int yPos, int width, string defaultText, OnTextEntered onTextEntered,
            int lengthLimit, params TextInputOptions[] settings) : base(xPos, yPos, width, defaultText, lengthLimit)
        {
            this.onTextEntered = onTextEntered;
            limitOptions = settings;
            // CheckSettings is true only when both options are present, so each check here rejects
            // only the pair used together.
            if (CheckSettings(TextInputOptions.LowercaseOnly, TextInputOptions.UppercaseOnly))
                throw new ArgumentException("Incompatible settings: LowercaseOnly & UppercaseOnly");
            else if (CheckSettings(TextInputOptions.IgnoreAllSpecialCharacters, TextInputOptions.IgnoreSpecialExceptUnderscoreAndDash))
                throw new ArgumentException("Incompatible settings: IgnoreAllSpecialCharacters & IgnoreSpecialExceptUnderscoreAndDash");
        }

        /// <summary>
        /// True only when every given option appears in limitOptions; called with no arguments it
        /// returns true.
        /// </summary>
        private bool CheckSettings(params TextInputOptions[] settings)
        {
            foreach (TextInputOptions option in settings)
            {
                bool found = false;
                foreach (TextInputOptions val in limitOptions)
                {
                    if (val == option)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return false;
            }
            return true;
        }

        protected override string FixTypedText(string textEntered)
        {
            if (CheckSettings(TextInputOptions.IgnoreSpaces))
                textEntered = textEntered.Replace(" ", string.Empty);
            if (CheckSettings(TextInputOptions.IgnoreNumbers))
                for(int i = 0; i < textEntered.Length; i++)
                {
                    if (char.IsDigit(textEntered[i]))
                    {
                        textEntered = textEntered.Remove(i, 1);
                        i--;
                    }
                }
            // Only the first special-character rule found applies. IgnoreAllSpecialCharacters, for
            // example, wins over the space-keeping rule, which the constructor does not check for
            // conflicts.
            if (CheckSettings(TextInputOptions.IgnoreAllSpecialCharacters))
            {
                for (int i = 0; i < textEntered.Length; i++)
                {
                    if (!char.IsLetterOrDigit(textEntered[i]))
                    {
                        textEntered = textEntered.Remove(i, 1);
                        i--;
                    }
                }
            }
            else if (CheckSettings(TextInputOptions.IgnoreSpecialExceptUnderscoreAndDash))
            {
                for (int i = 0; i < textEntered.Length; i++)
                {
                    if (!char.IsLetterOrDigit(textEntered[i]) && textEntered[i] != '_' && textEntered[i] != '-')
                    {
                        textEntered = textEntered.Remove(i, 1);
                        i--;
                    }
                }
            }
            else if (CheckSettings(TextInputOptions.IgnoreSpecialExceptUnderscoreDashAndSpace))
            {
                for (int i = 0; i < textEntered.Length; i++)
                {
                    // Spaces survive this rule unless IgnoreSpaces has already removed them.
                    if (!char.IsLetterOrDigit(textEntered[i]) && textEntered[i] != '_' && textEntered[i] != '-' && textEntered[i] != ' ')
                    {
                        textEntered = textEntered.Remove(i, 1);
                        i--;
                    }
                }
            }
            // With IgnoreSpaces, IgnoreSpecialExceptUnderscoreAndDash and LowercaseOnly, 'Ab 1_x!'
            // becomes 'Ab1_x!', then 'Ab1_x', then 'ab1_x'.
            if (CheckSettings(TextInputOptions.LowercaseOnly))
                textEntered = textEntered.ToLower();
            else if (CheckSettings(TextInputOptions.UppercaseOnly))
                textEntered = textEntered.ToUpper();
            return textEntered;
        }

        protected override void OnDeselect()
        {
            // The callback gets the text as it stands when the field loses focus.
            onTextEntered.Invoke(enteredText);
        }
    }
}
