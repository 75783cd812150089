using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    //Class to represent buttons shown on the GUI.
    public abstract class UIButton : UIObject
    {
        //Properties
        public bool IsPressed { get; private set; }
        /// <summary>
        /// True for only the single Update in which the button fires; it is cleared at the start of
        /// every active Update.
        /// </summary>
        public bool Activating { get; private set; }

        //Readonly Fields (cannot be changed externally)
        private readonly OnButtonClick onButtonClick; //The delegate type gets passed the button itself in order to allow for some introspection into the button being checked from the delegate (such as checking the name of the button).

        //Constructor
        public UIButton(OnButtonClick onButtonClick, int xPos, int yPos)
        {
            this.onButtonClick = onButtonClick;
            Position = new Vector2(xPos, yPos);
        }

        //Functions/Methods
        public abstract override void Draw(SpriteBatch sb);

        public override void Update()
        {
            // While inactive, IsPressed and Activating keep whatever values they last had.
            if (IsActive)
            {
                Activating = false; //The button gets reset to false unless the button is activated.

                if (IsMouseOver())
                {
                    // A press counts only on the frame the button goes down over the button, so
                    // dragging onto it while held does not press it.
                    if (InputManager.GetMouseButtonDown(MouseButtons.Left)) //Only pressed if the mouse button is pressed in the same frame.
                    {
                        IsPressed = true;
                    }
                    else if (InputManager.GetMouseButtonUp(MouseButtons.Left) && IsPressed) //Only activated if the mouse is released and the button was pressed before.
                    {
                        // Clearing IsPressed before the callback means a release cannot fire
                        // twice.
                        IsPressed = false;
                        Activating = true; //Sets the one frame boolean to true if the button is being activated.  No other reaction can test for this.

                        // The callback runs during Update, so it sees InputManager state for this
                        // frame.
                        onButtonClick(this); //Provides a reference to itself to the calling function.
                    }
                }
                else //If the mouse isn't over the button, it isn't pressed.
                {
                    // Leaving the button while held cancels the press, so releasing elsewhere
                    // never fires it.
                    IsPressed = false;
                }
            }
        }
    }
}
