/*
 * Places a foreground tile in the level that carries a text label, and exposes both to the level
 * editor. Property setters keep the parts in step: Message forwards to the owned TextTileUI,
 * TileIndex swaps the texture, and DrawTile adds or drops the surface collider. This object drives
 * the label by forwarding Start, Update and AlwaysDraw to it, and Start hands the label the world
 * it needs for layout.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    class TextTileGO : GameObject
    {
        private TextTileUI tileUI;
        /// <summary>
        /// Holds the initial label text. The constructor passes this field directly to the label
        /// because the Message setter needs tileUI to exist first.
        /// </summary>
        private string message = "default text";
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                tileUI.Text = value;
            }
        }
        private SpriteFont spriteFont;
        private int tileIndex;
        public int TileIndex
        {
            get
            {
                return tileIndex;
            }
            set
            {
                tileIndex = value;
                Texture = ResourceManager.ForegroundTiles[value];
            }
        }

        private bool drawTile;
        /// <summary>
        /// Turning the tile on builds a new Surface collider from the current Rect; turning it off
        /// removes collision, leaving only the text.
        /// </summary>
        public bool DrawTile
        {
            get
            {
                return drawTile;
            }
            set
            {
                drawTile = value;
                if (drawTile)
                {
                    Collider = new Collider(Rect, ColliderTag.Surface);
                    Collider.SetParent(this);
                }
                else
                {
                    Collider = null;
                }
            }
        }

        public TextTileGO (int foregroundTileIndex, Vector2 position, Vector2 size, Color colorTint, Collider collider, SpriteFont spriteFont) : base(ResourceManager.ForegroundTiles[foregroundTileIndex], position, size, colorTint, collider, true)
        {
            // The label starts at the tile's position truncated to integers; the label's Start and
            // every Update then re-place it.
            tileUI = new TextTileUI(message, spriteFont, (int)Position.X, (int)Position.Y, colorTint, this);
            tileUI.ParentWorld = ParentWorld;
            // This replaces the collider given to the base constructor with a Surface collider
            // fitted to Rect.
            DrawTile = true;
            tileIndex = foregroundTileIndex;
            this.spriteFont = spriteFont;
        }

        public override void Update()
        {
            base.Update();
            tileUI.Update();
        }

        public override void Start()
        {
            base.Start();
            tileUI.ParentWorld = ParentWorld;
            tileUI.Start();
        }

        /// <summary>
        /// Registers editor properties under short keys. Each one wraps the current value with a
        /// setter lambda, and the arrays give ranges: tile index from 0 to the last foreground
        /// tile, and text scale from 0 to 10.
        /// </summary>
        public override void PropertySetup()
        {
            base.PropertySetup();
            Properties.Add("msg", new EditableProperty<StringWrapper, string>(this, new StringWrapper(Message), "Message", "msg", (string s) =>
            {
                Message = s;
            }));
            Properties.Add("tle", new EditableProperty<IntWrapper, int>(this, new IntWrapper(TileIndex), "Tile Index", "tle", (int i) =>
            {
                TileIndex = i;
            }, new int[] { 0, ResourceManager.ForegroundTiles.Count - 1 }));
            Properties.Add("drw", new EditableProperty<BoolWrapper, bool>(this, new BoolWrapper(DrawTile), "Draw Tile", "drw", (bool b) =>
            {
                DrawTile = b;
            }));
            Properties.Add("tscl", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(tileUI.TextScale), "Text Scale", "tscl", (float f) =>
            {
                tileUI.TextScale = f;
            }, new float[] { 0f, 10f }));
            Properties.Add("tclr", new EditableProperty<ColorWrapper, Color>(this, new ColorWrapper(tileUI.ColorTint), "Text Color", "tclr", (Color c) =>
            {
                tileUI.ColorTint = c;
            }));
        }

        /// <summary>
        /// A hidden tile skips only its sprite; the label is still drawn from AlwaysDraw.
        /// </summary>
        public override void Draw(SpriteBatch sb)
        {
            if (DrawTile)
            {
                base.Draw(sb);
            }
        }

        public override void AlwaysDraw(SpriteBatch sb)
        {
            base.AlwaysDraw(sb);
            tileUI.Draw(sb);
        }

        public override object Clone()
        {
            return new TextTileGO(tileIndex, Position, Size, ColorTint, Collider == null ? null : (Collider)Collider.Clone(), spriteFont);
        }
    }
}
