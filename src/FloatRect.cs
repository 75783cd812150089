using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A rectangle with float coordinates. In world space (y up) X, Y is the lower-left corner; in
    /// screen space (y down) it is the top-left corner.
    /// </summary>
    public struct FloatRect
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public FloatRect(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
        public FloatRect(Vector2 position, Vector2 size) : this(position.X, position.Y, size.X, size.Y)
        {
        }

        public float Left { get { return X; } }
        public float Right { get { return X + Width; } }
        public float Bottom { get { return Y; } }
        public float Top { get { return Y + Height; } }
        public Vector2 Size { get { return new Vector2(Width, Height); } }
        public Vector2 Center { get { return new Vector2(X + Width / 2f, Y + Height / 2f); } }
        public Vector2 LowerLeftCorner { get { return new Vector2(Left, Bottom); } }
        public Vector2 LowerRightCorner { get { return new Vector2(Right, Bottom); } }
        public Vector2 UpperLeftCorner { get { return new Vector2(Left, Top); } }
        public Vector2 UpperRightCorner { get { return new Vector2(Right, Top); } }

        /// <summary>
        /// Whether the point lies inside the rectangle, edges included.
        /// </summary>
        public bool Contains(Vector2 point)
        {
            return point.X >= Left && point.X <= Right && point.Y >= Bottom && point.Y <= Top;
        }

        public static FloatRect operator +(FloatRect rect, Vector2 offset)
        {
            return new FloatRect(rect.X + offset.X, rect.Y + offset.Y, rect.Width, rect.Height);
        }
    }
}
