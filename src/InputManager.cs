/*
 * Polls the keyboard and mouse once per frame and answers queries about held buttons, one-frame
 * press and release edges, cursor and scroll movement, typed characters, short-lived buffered key
 * presses and left-button double clicks. Update must run once each frame before any query, because
 * it moves the current snapshots into the previous ones, polls fresh states, ages the key buffers
 * and advances the double-click state. Every edge, delta and typed-text result compares those two
 * snapshots. Buffered keys are stored by BufferKey, counted down by Update through
 * KeyBuffer.Updated and consumed by GetBufferedKey. All state is static and shared by every
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    //This struct exists to store key input presses for a set number of frames before the key buffer is forgotten.
    public struct KeyBuffer
    {
        public readonly Keys Key;
        /// <summary>
        /// Remaining frames before Update drops the entry; an entry buffered with 3 reads 2, then
        /// 1, and is removed on the third Update after it was added.
        /// </summary>
        public readonly int Frames;

        //Constructor
        public KeyBuffer(Keys key, int frames)
        {
            Key = key;
            Frames = frames;
        }

        //Functions/Methods
        public KeyBuffer Updated()
        {
            // A count already at zero is returned unchanged instead of going to -1; negative
            // counts still decrement, but Update removes any entry at zero or below right after
            // calling this, so neither case survives a frame.
            if (Frames == 0)
            {
                return this;
            }
            else
            {
                // The fields are readonly, so aging produces a new value that the caller must
                // store back, as Update does with keyBuffers[i].
                return new KeyBuffer(Key, Frames - 1);
            }
        }
    }

    //Class to handle user input (using Input Polling).
    public static class InputManager
    {
        //Fields
        private static KeyboardState kbs;
        /// <summary>
        /// Snapshots from the previous Update call; the Down, Up, scroll and move queries compare
        /// them with the current ones, so they report change over exactly one frame.
        /// </summary>
        private static KeyboardState prevKbs;
        private static MouseState ms;
        private static MouseState prevMs;

        /// <summary>
        /// Pending buffered keys, at most one entry per key, each with its remaining frame count.
        /// </summary>
        private static List<KeyBuffer> keyBuffers = new List<KeyBuffer>();

        /// <summary>
        /// Frames since the last left-button press or release edge, not since the last full click;
        /// Update zeroes it on each of those edges.
        /// </summary>
        private static int framesSinceLastClick = 0;
        /// <summary>
        /// Mouse state at the most recent left press; the release and second-press checks measure
        /// cursor distance from its position.
        /// </summary>
        private static MouseState lastClick;
        private static int clickNumber = 0; //0 = not in process, 1 = clicked, still need to have released, 2 = released after already having clicked, 3 = clicked, still must release for double click, 4 = double click, clicked, released

        //Properties
        public static bool DoubleClick { get { return clickNumber == 4; } }

        //Functions/Methods
        public static bool GetMouseButton(MouseButtons button)
        {
            // Each case reads only the current snapshot, so this is true on every frame the button
            // is held; a value outside the three handled buttons throws.
            switch (button)
            {
                case MouseButtons.Left:
                    return ms.LeftButton == ButtonState.Pressed;
                case MouseButtons.Right:
                    return ms.RightButton == ButtonState.Pressed;
                case MouseButtons.Middle:
                    return ms.MiddleButton == ButtonState.Pressed;
                default: //If an unknown mouse button is used, throws an ArgumentException
                    throw new ArgumentException("Tried to check an invalid mouse button!");
            }
        }

        public static bool GetMouseButtonDown(MouseButtons button)
        {
            switch (button)
            {
                case MouseButtons.Left:
                    // True only in the first frame of a press: pressed now and released in the
                    // previous snapshot.
                    return (ms.LeftButton == ButtonState.Pressed && prevMs.LeftButton == ButtonState.Released);
                case MouseButtons.Right:
                    return (ms.RightButton == ButtonState.Pressed && prevMs.RightButton == ButtonState.Released);
                case MouseButtons.Middle:
                    return (ms.MiddleButton == ButtonState.Pressed && prevMs.MiddleButton == ButtonState.Released);
                default:
                    throw new ArgumentException("Tried to check an invalid mouse button!");
            }
        }

        public static bool GetMouseButtonUp(MouseButtons button)
        {
            switch (button)
            {
                case MouseButtons.Left:
                    // Mirror of GetMouseButtonDown: true only in the frame the button is let go.
                    return (ms.LeftButton == ButtonState.Released && prevMs.LeftButton == ButtonState.Pressed);
                case MouseButtons.Right:
                    return (ms.RightButton == ButtonState.Released && prevMs.RightButton == ButtonState.Pressed);
                case MouseButtons.Middle:
                    return (ms.MiddleButton == ButtonState.Released && prevMs.MiddleButton == ButtonState.Pressed);
                default:
                    throw new ArgumentException("Tried to check an invalid mouse button!");
            }
        }

        public static Vector2 GetMousePosition()
        {
            return new Vector2(ms.Position.X, ms.Position.Y);
        }

        public static int GetMouseX()
        {
            return ms.X;
        }

        public static int GetMouseY()
        {
            return ms.Y;
        }

        public static int GetMouseScroll()
        {
            // ScrollWheelValue is a running total, so the difference between the two snapshots
            // gives this frame's scroll; zero when the wheel did not move, and the sign gives the
            // direction.
            return ms.ScrollWheelValue - prevMs.ScrollWheelValue;
        }

        public static Vector2 GetMouseMove()
        {
            // Per-frame cursor delta; for example a move from (100, 50) to (104, 47) yields (4,
            // -3).
            return new Vector2(ms.Position.X - prevMs.Position.X, ms.Position.Y - prevMs.Position.Y);
        }

        public static bool GetKey(Keys key)
        {
            return kbs.IsKeyDown(key);
        }

        public static bool GetKeyDown(Keys key)
        {
            // Edge test: the key went down since the previous Update, so holding it returns true
            // for just one frame.
            return kbs.IsKeyDown(key) && prevKbs.IsKeyUp(key);
        }

        public static void BufferKey(Keys key, int frames)
        {
            KeyBuffer keyBuffer = new KeyBuffer(key, frames);
            int index;

            // An entry for the same key is matched whatever its frame count, so each key is
            // buffered at most once.
            if ((index = keyBuffers.FindIndex(b => b.Key == key)) != -1) //If the key buffer already exists, updates the number of frames it exists.
            {
                // Replacing rather than adding resets the count to the new frames value, which can
                // also shorten a longer buffer still pending for this key.
                keyBuffers[index] = keyBuffer;
            }
            else //Otherwise adds it.
            {
                keyBuffers.Add(keyBuffer);
            }
        }

        public static bool GetBufferedKey(Keys key)
        {
            // Linear scan that returns right after removing the first match, so no index is read
            // after the list shifts; BufferKey keeps one entry per key, so that match is the only
            // one.
            for (int i = 0; i < keyBuffers.Count; i++)
            {
                if (keyBuffers[i].Key == key)
                {
                    keyBuffers.RemoveAt(i); //Keys buffers should only be used/gotten once, calling again will not result in true being returned for the buffered key.
                    return true;
                }
            }

            // False when the key was never buffered, was already consumed, or aged out in Update.
            return false;
        }

        public static bool IsShiftPressed()
        {
            // Either shift key counts; it is read from the current snapshot, so GetTypedText sees
            // shift held in the same frame as the typed key.
            return GetKey(Keys.LeftShift) || GetKey(Keys.RightShift);
        }

        public static bool IsAltPressed()
        {
            return GetKey(Keys.LeftAlt) || GetKey(Keys.RightAlt);
        }

        public static bool IsControlKeyPressed()
        {
            // Scans OSInfo.ControlKeys in order and stops at the first key held in the current
            // snapshot; false if none is held or the collection is empty.
            foreach (Keys key in OSInfo.ControlKeys)
            {
                if (GetKey(key))
                {
                    return true;
                }
            }

            return false;
        }

        public static string GetTypedText()
        {
            string input = "";
            List<Keys> keys = new List<Keys>();

            // Builds the list of keys newly pressed this frame: every key down now, minus each key
            // already down in the previous snapshot, so a held key yields one character on its
            // first frame and nothing after.
            keys.AddRange(kbs.GetPressedKeys());
            foreach (Keys key in prevKbs.GetPressedKeys())
            {
                keys.Remove(key);
            }

            // Characters are appended in the order GetPressedKeys returns the keys.
            foreach (Keys key in keys)
            {
                // Keys without a case fall to default and add nothing, including shift itself, so
                // pressing shift alone yields an empty string.
                switch (key)
                {
                    // Letters are appended in lower case here; capitalisation is applied once
                    // after the loop.
                    case Keys.A:
                        input += "a";
                        break;
                    case Keys.B:
                        input += "b";
                        break;
                    case Keys.C:
                        input += "c";
                        break;
                    case Keys.D:
                        input += "d";
                        break;
                    case Keys.E:
                        input += "e";
                        break;
                    case Keys.F:
                        input += "f";
                        break;
                    case Keys.G:
                        input += "g";
                        break;
                    case Keys.H:
                        input += "h";
                        break;
                    case Keys.I:
                        input += "i";
                        break;
                    case Keys.J:
                        input += "j";
                        break;
                    case Keys.K:
                        input += "k";
                        break;
                    case Keys.L:
                        input += "l";
                        break;
                    case Keys.M:
                        input += "m";
                        break;
                    case Keys.N:
                        input += "n";
                        break;
                    case Keys.O:
                        input += "o";
                        break;
                    case Keys.P:
                        input += "p";
                        break;
                    case Keys.Q:
                        input += "q";
                        break;
                    case Keys.R:
                        input += "r";
                        break;
                    case Keys.S:
                        input += "s";
                        break;
                    case Keys.T:
                        input += "t";
                        break;
                    case Keys.U:
                        input += "u";
                        break;
                    case Keys.V:
                        input += "v";
                        break;
                    case Keys.W:
                        input += "w";
                        break;
                    case Keys.X:
                        input += "x";
                        break;
                    case Keys.Y:
                        input += "y";
                        break;
                    case Keys.Z:
                        input += "z";
                        break;

                    case Keys.Space:
                        input += " ";
                        break;
                    // Digit and punctuation keys pick their shifted symbol here from the current
                    // shift state, since the ToUpper after the loop does not change these
                    // characters.
                    case Keys.D1:
                        if (IsShiftPressed())
                        {
                            input += "!";
                        }
                        else
                        {
                            input += "1";
                        }
                        break;
                    case Keys.D2:
                        if (IsShiftPressed())
                        {
                            input += "@";
                        }
                        else
                        {
                            input += "2";
                        }
                        break;
                    case Keys.D3:
                        if (IsShiftPressed())
                        {
                            input += "#";
                        }
                        else
                        {
                            input += "3";
                        }
                        break;
                    case Keys.D4:
                        if (IsShiftPressed())
                        {
                            input += "$";
                        }
                        else
                        {
                            input += "4";
                        }
                        break;
                    case Keys.D5:
                        if (IsShiftPressed())
                        {
                            input += "%";
                        }
                        else
                        {
                            input += "5";
                        }
                        break;
                    case Keys.D6:
                        if (IsShiftPressed())
                        {
                            input += "^";
                        }
                        else
                        {
                            input += "6";
                        }
                        break;
                    case Keys.D7:
                        if (IsShiftPressed())
                        {
                            input += "&";
                        }
                        else
                        {
                            input += "7";
                        }
                        break;
                    case Keys.D8:
                        if (IsShiftPressed())
                        {
                            input += "*";
                        }
                        else
                        {
                            input += "8";
                        }
                        break;
                    case Keys.D9:
                        if (IsShiftPressed())
                        {
                            input += "(";
                        }
                        else
                        {
                            input += "9";
                        }
                        break;
                    case Keys.D0:
                        if (IsShiftPressed())
                        {
                            input += ")";
                        }
                        else
                        {
                            input += "0";
                        }
                        break;
                    case Keys.OemTilde:
                        if (IsShiftPressed())
                        {
                            input += "~";
                        }
                        else
                        {
                            input += "`";
                        }
                        break;
                    case Keys.OemMinus:
                        if (IsShiftPressed())
                        {
                            input += "_";
                        }
                        else
                        {
                            input += "-";
                        }
                        break;
                    case Keys.OemPlus:
                        if (IsShiftPressed())
                        {
                            input += "+";
                        }
                        else
                        {
                            input += "=";
                        }
                        break;
                    case Keys.OemOpenBrackets:
                        if (IsShiftPressed())
                        {
                            input += "{";
                        }
                        else
                        {
                            input += "[";
                        }
                        break;
                    case Keys.OemCloseBrackets:
                        if (IsShiftPressed())
                        {
                            input += "}";
                        }
                        else
                        {
                            input += "]";
                        }
                        break;
                    case Keys.OemPipe:
                        if (IsShiftPressed())
                        {
                            input += "|";
                        }
                        else
                        {
                            input += "\\";
                        }
                        break;
                    case Keys.OemSemicolon:
                        if (IsShiftPressed())
                        {
                            input += ":";
                        }
                        else
                        {
                            input += ";";
                        }
                        break;
                    case Keys.OemQuotes:
                        if (IsShiftPressed())
                        {
                            input += "\"";
                        }
                        else
                        {
                            input += "'";
                        }
                        break;
                    case Keys.OemComma:
                        if (IsShiftPressed())
                        {
                            input += "<";
                        }
                        else
                        {
                            input += ",";
                        }
                        break;
                    case Keys.OemPeriod:
                        if (IsShiftPressed())
                        {
                            input += ">";
                        }
                        else
                        {
                            input += ".";
                        }
                        break;
                    case Keys.OemQuestion:
                        if (IsShiftPressed())
                        {
                            input += "?";
                        }
                        else
                        {
                            input += "/";
                        }
                        break;
                    default:
                        break;
                }
            }

            // Example: shift held with A and D1 newly pressed gives "a!" from the switch and "A!"
            // after this call, since ToUpper leaves the symbol unchanged.
            if (IsShiftPressed())
            {
                input = input.ToUpper();
            }

            // Empty when no mapped key was newly pressed this frame.
            return input;
        }

        public static bool GetKeyUp(Keys key)
        {
            // Edge test for release: true only in the frame the key comes up.
            return kbs.IsKeyUp(key) && prevKbs.IsKeyDown(key);
        }

        public static void Update()
        {
            // The old current states must move into the previous slots before polling, or every
            // edge query would compare a state with itself and never fire; for the same reason
            // Update should run exactly once per frame.
            prevKbs = kbs;
            prevMs = ms;

            kbs = Keyboard.GetState();
            ms = Mouse.GetState();

            for (int i = 0; i < keyBuffers.Count; i++) //Frame counting and purging the key input buffer if a key is buffered for too long.
            {
                keyBuffers[i] = keyBuffers[i].Updated();
                // An entry buffered with 1 frame is removed on the very next Update, so it can
                // only be read in the frame it was buffered.
                if (keyBuffers[i].Frames <= 0)
                {
                    // Stepping i back after RemoveAt makes the loop examine the element that
                    // shifted into this index instead of skipping it.
                    keyBuffers.RemoveAt(i);
                    i--;
                }
            }

            framesSinceLastClick++;//Incremented here to prevent a post reset versus pre-reset bug (so it isn't reset at the end).

            // Thresholds are counted in Update calls: a first click must be released within 10
            // frames of its press, the second press must come within 20 frames of that release,
            // and the second release within 10 frames of the second press.
            int doubleClickThresholdFrames = 10;
            int doubleClickReleaseThresholdFrames = 20;

            int blurThreshold = 10; //If it has moved further than this, it isn't considered a double click.

            // Left-button press edge: advances the double-click state and stamps the press time
            // and position.
            if (GetMouseButtonDown(MouseButtons.Left))
            {
                if (clickNumber == 2) //If it had been released from the first click, this specifies whether it was within a reasonable range for a double click.
                {
                    // Example: first press at frame 0, release at frame 5 (5 is under 10, state
                    // 2), second press at frame 12 gives framesSinceLastClick 7, under 20, so
                    // state 3 if the cursor stayed within blurThreshold of the first press.
                    if (framesSinceLastClick < doubleClickReleaseThresholdFrames && Utility.Distance(lastClick.Position, ms.Position) < blurThreshold) //If it has released for a reasonable amount of time after doing a single click, look for a second click.
                    {
                        clickNumber = 3;
                    }
                    else //Otherwise, start over with a new click.
                    {
                        // Too slow or too far: this press becomes the first click of a new
                        // attempt.
                        clickNumber = 1;
                    }
                }
                else //Otherwise, this is a new click.
                {
                    // From any other state, including 4 after a finished double click, a press
                    // starts a new attempt, so DoubleClick turns false on the next left press.
                    clickNumber = 1;
                }

                framesSinceLastClick = 0;
                // The whole state is kept so the following release can be measured from where this
                // press happened.
                lastClick = ms;
            }
            else if (GetMouseButtonUp(MouseButtons.Left))
            {
                // A slow or moved first release leaves the state at 1, and the next press then
                // starts over through the else branch.
                if (clickNumber == 1) //If it is releasing from its first click...
                {
                    if (framesSinceLastClick < doubleClickThresholdFrames && Utility.Distance(lastClick.Position, ms.Position) < blurThreshold) //And it is within a certain range of frames...
                    {
                        clickNumber = 2; //Then look for another click.
                    }
                }
                else if (clickNumber == 3)
                {
                    // Continuing the example: second release at frame 15 is 3 frames after the
                    // second press, under 10, so state becomes 4 and DoubleClick reads true until
                    // the next left press.
                    if (framesSinceLastClick < doubleClickThresholdFrames && Utility.Distance(lastClick.Position, ms.Position) < blurThreshold) //And it is within a certain range of frames...
                    {
                        clickNumber = 4; //Then it is a double click.
                    }
                }
                else //Otherwise, it is a regular click don't look for a second click.
                {
                    clickNumber = 0;
                }

                // Zeroed on every release edge too, so the next press is timed from this release.
                framesSinceLastClick = 0;
            }
        }

        public static void PrintKeyBuffers(World world)
        {
            // Writes a heading, then one indented line per pending buffer, through the world's
            // debug output; the list is only read, so no entry is consumed or aged.
            world.DebugWriteLine("Key Buffers:");
            for (int i = 0; i < keyBuffers.Count; i++)
            {
                world.DebugWriteLine("  " + keyBuffers[i].ToString());
            }
        }
    }
}
