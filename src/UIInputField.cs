using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Grappling_Game
{
    /// <summary>
    /// Provides a simple box for the player to be able to enter text into, if that text matches the given input constraints.
    /// </summary>
    public abstract class UIInputField : UIObject
    {
        /// <summary>
        /// Separate display object; its text is the visible window of enteredText (or the
        /// placeholder), so it can differ from Text.
        /// </summary>
        private readonly UIText text;

        protected string enteredText;
        private readonly string defaultText;
        private bool selected;
        private int lengthLimit;

        /// <summary>
        /// Frame counters for held keys: 1 on the first frame of a press, reset to 0 on release,
        /// driving key repeat.
        /// </summary>
        private int backspaceHoldTimer;
        private int leftHoldTimer;
        private int rightHoldTimer;

        /// <summary>
        /// Counts 0..23 and wraps; the caret shows while it is below 12, so it blinks every 24
        /// updates.
        /// </summary>
        private int caretBlinkTimer;
        private int caretPosition;
        /// <summary>
        /// Caret index within the displayed slice, i.e. caretPosition minus the number of
        /// characters scrolled off the left.
        /// </summary>
        private int caretRelPosition;

        /// <summary>
        /// Returns the text that the player has entered into this input field.
        /// </summary>
        public string Text
        {
            get
            {
                return enteredText;
            }
        }

        /// <summary>
        /// Whether or not this input field should be unable to receive any text input, if it cannot be deselected normally.
        /// </summary>
        public bool Frozen
        {
            get;
            set;
        }

        #region Overrides

        public override Vector2 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                // Shift the child text by the same delta so it keeps its 4,2 inset inside the box.
                Vector2 posChange = value - this.Position;
                base.Position = value;
                if (text != null)
                {
                    text.Position += posChange;
                }
            }
        }

        #endregion



        #region Abstracts

        /// <summary>
        /// When a new, non-empty string has been typed by the user, check to see if there are any illegal parts of it.
        /// </summary>
        /// <param name="textEntered">The text that has been newly entered.</param>
        /// <returns>The text that passed the check.</returns>
        protected abstract string FixTypedText(string textEntered);

        /// <summary>
        /// Called when this input field is deselected.
        /// </summary>
        protected abstract void OnDeselect();

        #endregion



        #region Public Methods

        public UIInputField(int xPos, int yPos, int width, string defaultText)
            //make the full background for the entire input field
            : base(ResourceManager.SinglePixelTexture, xPos, yPos, width, ResourceManager.EditorUIFont.LineSpacing + 4, Color.White)
        {
            // Kept non-null so Length, Insert and Remove work without checks; empty means the
            // placeholder is shown.
            this.enteredText = string.Empty;

            this.defaultText = defaultText;

            //initialize the text object
            text = new UIText(defaultText, ResourceManager.EditorUIFont, xPos + 4, yPos + 2, Color.Gray);
            text.Text = defaultText;

            selected = false;
            // -1 means no limit; only positive values are enforced in Update.
            lengthLimit = -1;


            Frozen = false;
        }

        public UIInputField(int xPos, int yPos, int width, string defaultText, int lengthLimit)
            : this(xPos, yPos, width, defaultText)
        {
            this.lengthLimit = lengthLimit;
        }

        public override void Start()
        {
            text.ParentWorld = this.ParentWorld;
        }

        /// <summary>
        /// Sealed so subclasses only shape input through FixTypedText and OnDeselect, not the caret
        /// and repeat logic.
        /// </summary>
        public sealed override void Update()
        {
            //check for selection / deselection of the input field
            if (!Frozen && InputManager.GetMouseButtonUp(MouseButtons.Left))
            {
                bool selectedPrev = selected;
                selected = this.IsMouseOver();
                if (selectedPrev && !selected)
                {
                    OnDeselect();
                }
                if (!selectedPrev && selected)
                {
                    //move caret to the end of the text when clicking on the input field (but don't select anything)
                    caretPosition = enteredText.Length;
                }
            }

            string texttyped;
            if (selected)
            {
                texttyped = InputManager.GetTypedText();

                //only do stuff if there's something typed
                if (!string.IsNullOrEmpty(texttyped))
                {
                    // The subclass may shorten the typed text, even to empty, in which case the
                    // insert below adds nothing.
                    texttyped = FixTypedText(texttyped);

                    //if there's a length limit, make sure we're not going over it
                    if (lengthLimit > 0 && enteredText.Length + texttyped.Length > lengthLimit)
                    {
                        texttyped = texttyped.Substring(0, lengthLimit - enteredText.Length);
                    }

                    enteredText = enteredText.Insert(caretPosition, texttyped);
                    caretPosition += texttyped.Length;
                }

                #region Text Navigation

                if (InputManager.GetKey(Keys.Back))
                {
                    backspaceHoldTimer++;
                }
                else
                {
                    backspaceHoldTimer = 0;
                }
                if (InputManager.GetKey(Keys.Left))
                {
                    leftHoldTimer++;
                }
                else
                {
                    leftHoldTimer = 0;
                }
                if (InputManager.GetKey(Keys.Right))
                {
                    rightHoldTimer++;
                }
                else
                {
                    rightHoldTimer = 0;
                }

                //remove text when backspace is pressed
                if (enteredText.Length > 0 && caretPosition > 0)
                {
                    // Repeat rule: delete on the first frame, then after 25 held frames delete
                    // every 2nd frame.
                    if (backspaceHoldTimer == 1 || (backspaceHoldTimer > 25 && backspaceHoldTimer % 2 == 0))
                    {
                        //make sure that backspace was pressed
                        enteredText = enteredText.Remove(caretPosition - 1, 1);
                        caretPosition--;
                    }
                }

                if (caretPosition > 0) //make sure the left arrow key was pressed and the caret is not already at position 0
                {
                    // Arrows repeat more slowly than backspace: every 3rd frame after the 25-frame
                    // delay.
                    if (leftHoldTimer == 1 || (leftHoldTimer > 25 && leftHoldTimer % 3 == 0))
                    {
                        caretPosition--;
                    }
                }

                if (caretPosition < enteredText.Length) //make sure the right arrow key was pressed and the caret is not already at the end of the string
                {
                    if (rightHoldTimer == 1 || (rightHoldTimer > 25 && rightHoldTimer % 3 == 0))
                    {
                        caretPosition++;
                    }
                }

                #endregion

                // Enter deselects directly, even while Frozen, since this path skips the click
                // check.
                if (InputManager.GetKeyDown(Keys.Enter))
                {
                    selected = false;
                    OnDeselect();
                }
                caretBlinkTimer++;
                if (caretBlinkTimer == 24)
                {
                    caretBlinkTimer = 0;
                }
            }

            // Once selected, the real text is shown even when empty, so the caret has text to sit
            // in.
            if (enteredText != string.Empty || selected)
            {
                text.Text = enteredText;

                int startOfText = 0;
                //repeatedly get rid of the first character in the display string (or the last one, once the caret is at the start
                //of what's displayed) until it fits the width
                while (ResourceManager.EditorUIFont.MeasureString(text.Text).X > Rect.Width - 6)
                {
                    int removeIndex = caretPosition == startOfText ? 0 : 1;
                    startOfText += removeIndex;
                    text.Text = text.Text.Substring(removeIndex, text.Text.Length - 1);
                }

                // Read by Draw to measure the text before the caret inside the trimmed display
                // string.
                caretRelPosition = caretPosition - startOfText;

                text.ColorTint = Color.Black;
            }
            else //set text to placeholder text
            {
                text.Text = defaultText;

                bool neededChange = false;

                //repeatedly get rid of the last character in the display string until it fits the width
                while (ResourceManager.EditorUIFont.MeasureString(text.Text).X > Rect.Width - 6)
                {
                    text.Text = text.Text.Substring(0, text.Text.Length - 1);
                    neededChange = true;
                }

                //if the placeholder text is too big, make it fit, indicating what we've done with "..."
                if (neededChange)
                {
                    // Trim a little more to make room for the "..." that is appended after.
                    while (ResourceManager.EditorUIFont.MeasureString(text.Text).X > Rect.Width - 6 - ResourceManager.EditorUIFont.MeasureString("...").X)
                    {
                        text.Text = text.Text.Substring(0, text.Text.Length - 1);
                    }
                    text.Text += "...";
                }

                text.ColorTint = Color.Gray;
            }
        }

        public sealed override void Draw(SpriteBatch sb)
        {
            //draw a little slice of UI darkness below this input field to accentuate it
            ParentWorld.DrawRectFilled(sb, Space.Screen, Rect + new Vector2(0, 1), Color.DarkSlateBlue * 0.65f, Layers.UI);

            //draw the actual input field box on Layer.UI
            base.Draw(sb);

            // Set again on each draw in case ParentWorld was assigned after Start ran.
            text.ParentWorld = this.ParentWorld;
            text.Draw(sb);

            if (caretBlinkTimer < 12 && selected)
            {
                Vector2 caretPos;

                //if the caret is positioned at the end of the text, draw a line at the end of the text
                if (caretPosition == enteredText.Length)
                {
                    caretPos = text.Position + new Vector2(ResourceManager.EditorUIFont.MeasureString(text.Text).X, 2);
                }
                //otherwise, find the exact position of the caret in the text and draw a line there
                else
                {
                    caretPos = text.Position + new Vector2(ResourceManager.EditorUIFont.MeasureString(text.Text.Substring(0, caretRelPosition)).X, 2);
                }

                ParentWorld.DrawLine(sb, Space.Screen, caretPos, caretPos + new Vector2(0, ResourceManager.EditorUIFont.LineSpacing - 4), 1, Color.Black, Layers.UIText);
            }
        }

        public sealed override void Draw(SpriteBatch sb, float layer)
        {
            base.Draw(sb, layer);
        }

        #endregion
    }
}
