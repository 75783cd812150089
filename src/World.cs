using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// Holds the game objects and UI objects of one screen, runs their update loop with physics,
    /// and draws them in three spaces: World (units, y up, around Focus), and Viewport and Screen
    /// (pixels, y down).
    /// </summary>
    public class World
    {
        protected readonly Game1 game;
        private readonly List<GameObject> gameObjects = new List<GameObject>();
        private readonly List<UIObject> uiObjects = new List<UIObject>();
        private readonly List<string> debugLines = new List<string>();
        private int lastViewportWidth, lastViewportHeight;

        /// <summary>
        /// Pixels per world unit.
        /// </summary>
        public int UnitSize { get; }
        public PhysicsManager Physics { get; }
        /// <summary>
        /// The world point at the centre of the viewport.
        /// </summary>
        public Vector2 Focus { get; set; }
        /// <summary>
        /// How fast the editor's view pans, in units per frame.
        /// </summary>
        public float PanSpeed { get; set; }
        public Stopwatch LevelTimer { get; } = new Stopwatch();
        /// <summary>
        /// Whether no damage was taken in the current run.
        /// </summary>
        public bool Flawless { get; set; } = true;
        public bool DrawTimer { get; set; }
        public CollisionDebugDrawMode DrawCollisions { get; set; }
        public bool DrawRaycastHits { get; set; }
        public bool DrawWorldGrid { get; set; }

        public int ViewportWidth { get { return game.GraphicsDevice.Viewport.Width; } }
        public int ViewportHeight { get { return game.GraphicsDevice.Viewport.Height; } }

        /// <summary>
        /// The part of the world in view, one unit larger on every side so that cells cut by the
        /// edges are still drawn.
        /// </summary>
        public FloatRect DrawingRect
        {
            get
            {
                Vector2 lowerLeft = ViewportToWorldPoint(new Vector2(0, ViewportHeight));
                return new FloatRect(lowerLeft - Vector2.One, ViewportToWorldScale(new Vector2(ViewportWidth, ViewportHeight)) + Vector2.One * 2);
            }
        }

        public IEnumerable<GameObject> GameObjects { get { return gameObjects; } }

        public World(Game1 game, int unitSize, PhysicsManager physics, Vector2 focus, float panSpeed)
        {
            this.game = game;
            UnitSize = unitSize;
            Physics = physics;
            Physics.World = this;
            Focus = focus;
            PanSpeed = panSpeed;
            lastViewportWidth = ViewportWidth;
            lastViewportHeight = ViewportHeight;
        }

        /// <summary>
        /// A clone of the spawnable prototype at the index, set up from its complex string.
        /// </summary>
        public static GameObject Complexify(int index, string complex)
        {
            GameObject obj = (GameObject)ResourceManager.GameObjects[index].Clone();
            obj.ComplexSetup(complex);
            return obj;
        }

        #region Objects
        /// <summary>
        /// Adds the object, makes this its world and starts it at once.
        /// </summary>
        public void Add(GameObject obj)
        {
            if (!gameObjects.Contains(obj))
                gameObjects.Add(obj);
            obj.ParentWorld = this;
            obj.Start();
        }
        public void Add(UIObject obj)
        {
            if (!uiObjects.Contains(obj))
                uiObjects.Add(obj);
            obj.ParentWorld = this;
            obj.Start();
        }
        public void Remove(GameObject obj)
        {
            gameObjects.Remove(obj);
        }
        public void Remove(UIObject obj)
        {
            uiObjects.Remove(obj);
        }
        public void ClearAll()
        {
            gameObjects.Clear();
            uiObjects.Clear();
        }
        /// <summary>
        /// Removes the game objects only, so the menus added to this world stay.
        /// </summary>
        public void ClearGameObjects()
        {
            gameObjects.Clear();
        }
        public T FindObjectOfType<T>(bool includeInactive = false) where T : GameObject
        {
            return FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        }
        public List<T> FindObjectsOfType<T>(bool includeInactive = false) where T : GameObject
        {
            return gameObjects.OfType<T>().Where(o => includeInactive || o.IsActive).ToList();
        }
        #endregion

        #region Loop
        /// <summary>
        /// Runs every frame, paused or not: clears what was gathered for the debug display.
        /// </summary>
        public virtual void EarlyUpdate()
        {
            debugLines.Clear();
            Physics.ClearDebugRecords();
        }

        /// <summary>
        /// Moves and updates the active objects, resolves their collisions, then runs the late
        /// updates (animators and delayed destruction).
        /// </summary>
        public virtual void Update()
        {
            foreach (GameObject obj in gameObjects.ToList())
                if (obj.IsActive && gameObjects.Contains(obj))
                    obj.EarlyUpdate();
            foreach (GameObject obj in gameObjects.ToList())
                if (obj.IsActive && gameObjects.Contains(obj))
                    obj.Update();
            foreach (UIObject obj in uiObjects.ToList())
                if (obj.IsActive && uiObjects.Contains(obj))
                    obj.Update();
            Physics.ResolveCollisions(gameObjects.Where(o => o.IsActive).ToList());
            foreach (GameObject obj in gameObjects.ToList())
                obj.LateUpdate();
            foreach (UIObject obj in uiObjects.ToList())
                obj.LateUpdate();
        }

        /// <summary>
        /// Calls OnWindowResized on the UI objects when the viewport changed size.
        /// </summary>
        public void CheckForResize()
        {
            if (ViewportWidth != lastViewportWidth || ViewportHeight != lastViewportHeight)
            {
                lastViewportWidth = ViewportWidth;
                lastViewportHeight = ViewportHeight;
                foreach (UIObject obj in uiObjects.ToList())
                    obj.OnWindowResized();
            }
        }

        public void DebugWriteLine(string line)
        {
            debugLines.Add(line);
        }

        public virtual void Draw(SpriteBatch sb)
        {
            foreach (GameObject obj in gameObjects)
                if (obj.IsActive)
                    obj.Draw(sb);
            foreach (GameObject obj in gameObjects)
                if (obj.IsActive)
                    obj.AlwaysDraw(sb);
            foreach (UIObject obj in uiObjects)
                if (obj.IsActive)
                    obj.Draw(sb);

            if (DrawWorldGrid)
            {
                FloatRect view = DrawingRect;
                for (int x = (int)Math.Floor(view.Left); x <= view.Right; x++)
                    DrawLine(sb, Space.World, new Vector2(x, view.Bottom), new Vector2(x, view.Top), ViewportToWorldScale(1f), Color.White * 0.3f, Layers.Debug);
                for (int y = (int)Math.Floor(view.Bottom); y <= view.Top; y++)
                    DrawLine(sb, Space.World, new Vector2(view.Left, y), new Vector2(view.Right, y), ViewportToWorldScale(1f), Color.White * 0.3f, Layers.Debug);
            }
            Physics.DrawDebug(sb, this);

            if (DrawTimer)
            {
                string time = string.Format("{0:mm\\:ss\\.ff}", LevelTimer.Elapsed);
                Vector2 size = ResourceManager.GameUIFont.MeasureString(time);
                DrawString(sb, Space.Screen, ResourceManager.GameUIFont, time, new Vector2(ViewportWidth - size.X - 21, 19), 1f, Color.Black, Layers.UIText);
                DrawString(sb, Space.Screen, ResourceManager.GameUIFont, time, new Vector2(ViewportWidth - size.X - 20, 18), 1f, Color.White, Layers.UIText);
            }
            for (int i = 0; i < debugLines.Count; i++)
                DrawString(sb, Space.Screen, ResourceManager.EditorUIFont, debugLines[i], new Vector2(20, 80 + i * ResourceManager.EditorUIFont.LineSpacing), 1f, Color.White, Layers.Debug2);
        }
        #endregion

        #region Spaces
        public float ViewportToWorldScale(float pixels)
        {
            return pixels / UnitSize;
        }
        public Vector2 ViewportToWorldScale(Vector2 pixels)
        {
            return pixels / UnitSize;
        }
        public float WorldToViewportScale(float units)
        {
            return units * UnitSize;
        }
        public Vector2 WorldToViewportScale(Vector2 units)
        {
            return units * UnitSize;
        }
        public Vector2 ViewportToWorldPoint(Vector2 point)
        {
            return Focus + new Vector2(point.X - ViewportWidth / 2f, ViewportHeight / 2f - point.Y) / UnitSize;
        }
        public Vector2 WorldToViewportPoint(Vector2 point)
        {
            Vector2 offset = (point - Focus) * UnitSize;
            return new Vector2(ViewportWidth / 2f + offset.X, ViewportHeight / 2f - offset.Y);
        }

        /// <summary>
        /// A rectangle in the given space as a pixel rectangle, top-left corner first.
        /// </summary>
        private FloatRect ToPixels(Space space, Vector2 position, Vector2 size)
        {
            if (space != Space.World)
                return new FloatRect(position, size);
            Vector2 topLeft = WorldToViewportPoint(position + new Vector2(0, size.Y));
            return new FloatRect(topLeft, WorldToViewportScale(size));
        }
        private Vector2 ToPixels(Space space, Vector2 point)
        {
            return space == Space.World ? WorldToViewportPoint(point) : point;
        }
        private float ToPixels(Space space, float length)
        {
            return space == Space.World ? WorldToViewportScale(length) : length;
        }
        #endregion

        #region Drawing
        public void DrawSprite(SpriteBatch sb, Space space, Sprite sprite, Vector2 position, Vector2 size, Color color, SpriteEffects effects, float layer)
        {
            DrawSprite(sb, space, sprite, position, size, 0f, color, effects, layer);
        }
        public void DrawSprite(SpriteBatch sb, Space space, Texture2D texture, Vector2 position, Vector2 size, Color color, SpriteEffects effects, float layer)
        {
            DrawSprite(sb, space, new Sprite(texture), position, size, 0f, color, effects, layer);
        }
        public void DrawSprite(SpriteBatch sb, Space space, Texture2D texture, Vector2 position, Vector2 size, float rotation, Color color, SpriteEffects effects, float layer)
        {
            DrawSprite(sb, space, new Sprite(texture), position, size, rotation, color, effects, layer);
        }
        /// <summary>
        /// Draws the sprite stretched over the rectangle, turned by rotation radians about its
        /// centre.
        /// </summary>
        public void DrawSprite(SpriteBatch sb, Space space, Sprite sprite, Vector2 position, Vector2 size, float rotation, Color color, SpriteEffects effects, float layer)
        {
            if (sprite == null)
                return;
            FloatRect pixels = ToPixels(space, position, size);
            Rectangle source = sprite.SourceRect ?? sprite.Texture.Bounds;
            Vector2 scale = new Vector2(pixels.Width / source.Width, pixels.Height / source.Height);
            sb.Draw(sprite.Texture, pixels.Center, source, color, rotation, new Vector2(source.Width, source.Height) / 2f, scale, effects, layer);
        }
        public void DrawRectFilled(SpriteBatch sb, Space space, FloatRect rect, Color color, float layer)
        {
            DrawRectFilled(sb, space, rect.LowerLeftCorner, rect.Size, color, layer);
        }
        public void DrawRectFilled(SpriteBatch sb, Space space, Vector2 position, Vector2 size, Color color, float layer)
        {
            FloatRect pixels = ToPixels(space, position, size);
            sb.Draw(ResourceManager.SinglePixelTexture, pixels.LowerLeftCorner, null, color, 0f, Vector2.Zero, pixels.Size, SpriteEffects.None, layer);
        }
        public void DrawRect(SpriteBatch sb, Space space, FloatRect rect, float thickness, Color color, float layer)
        {
            DrawRect(sb, space, rect.LowerLeftCorner, rect.Size, thickness, color, layer);
        }
        /// <summary>
        /// Draws the outline of the rectangle, thickness inside its edges.
        /// </summary>
        public void DrawRect(SpriteBatch sb, Space space, Vector2 position, Vector2 size, float thickness, Color color, float layer)
        {
            FloatRect p = ToPixels(space, position, size);
            float t = ToPixels(space, thickness);
            DrawRectFilled(sb, Space.Screen, new FloatRect(p.X, p.Y, p.Width, t), color, layer);
            DrawRectFilled(sb, Space.Screen, new FloatRect(p.X, p.Y + p.Height - t, p.Width, t), color, layer);
            DrawRectFilled(sb, Space.Screen, new FloatRect(p.X, p.Y + t, t, p.Height - 2 * t), color, layer);
            DrawRectFilled(sb, Space.Screen, new FloatRect(p.X + p.Width - t, p.Y + t, t, p.Height - 2 * t), color, layer);
        }
        public void DrawLine(SpriteBatch sb, Space space, Vector2 from, Vector2 to, float thickness, Color color, float layer)
        {
            Vector2 a = ToPixels(space, from), b = ToPixels(space, to);
            Vector2 line = b - a;
            float width = Math.Max(ToPixels(space, thickness), 1f);
            sb.Draw(ResourceManager.SinglePixelTexture, a, null, color, (float)Math.Atan2(line.Y, line.X), new Vector2(0, 0.5f), new Vector2(line.Length(), width), SpriteEffects.None, layer);
        }
        /// <summary>
        /// Draws a square dot of the given size in pixels centred on the point.
        /// </summary>
        public void DrawPoint(SpriteBatch sb, Space space, Vector2 point, float size, Color color, float layer)
        {
            Vector2 p = ToPixels(space, point);
            DrawRectFilled(sb, Space.Screen, p - Vector2.One * size / 2f, Vector2.One * size, color, layer);
        }
        /// <summary>
        /// Draws text with its top-left corner at the position, scaled from the font's pixel size.
        /// </summary>
        public void DrawString(SpriteBatch sb, Space space, SpriteFont font, string text, Vector2 position, float scale, Color color, float layer)
        {
            sb.DrawString(font, text, ToPixels(space, position), color, 0f, Vector2.Zero, scale, SpriteEffects.None, layer);
        }
        #endregion
    }
}
