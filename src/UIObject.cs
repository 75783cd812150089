/*
 * Base class for screen-space UI elements. Position, Size and Rect all read and write one stored
 * rectangle, and every write goes through the virtual SetRect, just as IsActive goes through
 * SetActive, so subclasses can react to changes. Elements draw through their ParentWorld, test
 * mouse hover against their rectangle, and can schedule their own removal a number of frames
 * ahead, which LateUpdate carries out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grappling_Game
{
    public class UIObject
    {
        FloatRect rect;/// Represents the ONLY rectangle used in determining where the object is.
        public FloatRect Rect
        {
            get
            {
                return rect; // Recommended to be used in finding the size and position.
            }
            set
            {
                SetRect(value);
            }
        }

        /// <summary>
        /// Setting Position keeps the current size, and setting Size keeps the current position;
        /// each builds a new rectangle and passes it to SetRect.
        /// </summary>
        public virtual Vector2 Position
        {
            get
            {
                return new Vector2(Rect.X, Rect.Y);
            }
            set
            {
                SetRect(new FloatRect(value.X, value.Y, Rect.Width, Rect.Height));
            }
        }
        public virtual Vector2 Size
        {
            get
            {
                return new Vector2(Rect.Width, Rect.Height);
            }
            set
            {
                SetRect(new FloatRect(Rect.X, Rect.Y, value.X, value.Y));
            }
        }

        public bool SpriteFlipX { get; protected set; }

        public Texture2D Texture { get; set; }
        public Color ColorTint { get; set; }

        bool isActive;/// Represents if the object should be updated.
        public bool IsActive/// Represents if the object should be updated.
        {
            get
            {
                return isActive; // Recommended to be used in determining if the object is active.
            }
            set
            {
                SetActive(value);
            }
        }

        public World ParentWorld { get; set; }

        public UIObject()
        {
            ColorTint = Color.White;
            IsActive = true;
        }

        public UIObject(Texture2D texture, int xPos, int yPos, int width, int height, Color color) : this()
        {
            // A width or height below 1 throws before any property is set.
            if (width < 1 || height < 1)
            {
                throw new ArgumentException("Width and height of a UIObject must be positive.");
            }

            Texture = texture;
            Position = new Vector2(xPos, yPos);
            Size = new Vector2(width, height);
            ColorTint = color;
            IsActive = true;
        }

        /// <summary>
        /// A value of -1 means no destruction is scheduled. Destroy removes the element from its
        /// world at once, and does nothing if the element has no world.
        /// </summary>
        int framesBeforeDestruction = -1;        public void Destroy()
        {
            if (ParentWorld != null)
            {
                ParentWorld.Remove(this);
            }
        }

        /// <summary>
        /// Schedules removal: LateUpdate counts the value down and removes the element on the call
        /// that finds it at 0, so Destroy(0) removes it on the next LateUpdate and Destroy(2) on
        /// the third.
        /// </summary>
        public void Destroy(int frames)
        {
            framesBeforeDestruction = frames;
        }

        protected virtual void SetActive(bool active)
        {
            isActive = active;
        }
        protected virtual void SetRect(FloatRect rect)
        {
            this.rect = rect;
        }

        public virtual void Start()
        {

        }

        /// <summary>
        /// An inactive element never reports the mouse as over it.
        /// </summary>
        public bool IsMouseOver()
        {
            if(IsActive)
            {
                return Rect.Contains(InputManager.GetMousePosition());
            }

            return false;
        }

        public virtual void Update()
        {

        }

        public void LateUpdate()
        {
            if (framesBeforeDestruction != -1)
            {
                if (framesBeforeDestruction > 0)
                {
                    framesBeforeDestruction--;
                }
                else
                {
                    Destroy();
                }
            }
        }

        public virtual void OnWindowResized()
        {

        }

        public virtual void Draw(SpriteBatch sb)
        {
            if (Texture != null)
            {
                ParentWorld.DrawSprite(sb, Space.Screen, Texture, Position, Size, ColorTint, SpriteEffects.None, Layers.UI);
            }

        }

        /// <summary>
        /// The outline extends width units outside the rectangle on every side, so a 100x20 element
        /// with width 2 gets a 104x24 outline at Position - (2, 2).
        /// </summary>
        public virtual void DrawOutline(SpriteBatch sb, Color outlineColor, int width)
        {
            if(IsActive)
            {
                ParentWorld.DrawRect(sb, Space.Screen, Position - Vector2.One * width, Size + Vector2.One * width * 2, 
                    width, outlineColor, Layers.Debug2);
            }
        }
        
        /// <summary>
        /// Covers the same expanded area as DrawOutline but filled, and on the UI layer instead of
        /// Debug2.
        /// </summary>
        public virtual void DrawBackground(SpriteBatch sb, Color backgroundColor, int width)
        {
            if(IsActive)
            {
                ParentWorld.DrawRectFilled(sb, Space.Screen, Position - Vector2.One * width, Size + Vector2.One * width * 2, 
                    backgroundColor, Layers.UI);
            }
        }

        /// <summary>
        /// Same as Draw but on a layer chosen by the caller.
        /// </summary>
        public virtual void Draw(SpriteBatch sb, float layer)
        {
            if (Texture != null)
            {
                ParentWorld.DrawSprite(sb, Space.Screen, Texture, Position, Size, ColorTint, SpriteEffects.None, layer);
            }
        }
    }
}
