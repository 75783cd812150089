using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// Small maths and text helpers shared by the game objects and the UI.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// The unsigned angle between two vectors, in radians.
        /// </summary>
        public static float AngleBetween(Vector2 a, Vector2 b)
        {
            if (a == Vector2.Zero || b == Vector2.Zero)
                return 0;
            float cos = Vector2.Dot(a, b) / (a.Length() * b.Length());
            return (float)Math.Acos(MathHelper.Clamp(cos, -1, 1));
        }

        public static float DegToRad(float degrees)
        {
            return degrees * (float)Math.PI / 180f;
        }

        public static float RadToDeg(float radians)
        {
            return radians * 180f / (float)Math.PI;
        }

        /// <summary>
        /// The vector turned counter-clockwise by the angle in radians.
        /// </summary>
        public static Vector2 RotatedVector(Vector2 vector, float radians)
        {
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            return new Vector2(vector.X * cos - vector.Y * sin, vector.X * sin + vector.Y * cos);
        }

        public static float Distance(Point a, Point b)
        {
            return Vector2.Distance(a.ToVector2(), b.ToVector2());
        }

        /// <summary>
        /// "CollidersOnly" becomes "Colliders Only".
        /// </summary>
        public static string FormatCamelCaseWithSpaces(string text)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (i > 0 && char.IsUpper(text[i]) && !char.IsUpper(text[i - 1]) && text[i - 1] != ' ')
                    builder.Append(' ');
                builder.Append(text[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Sorts the strings alphabetically, ignoring case, in descending order when asked.
        /// </summary>
        public static string[] OrderAlphabetically(string[] strings, bool descending)
        {
            return descending ? strings.OrderByDescending(s => s, StringComparer.OrdinalIgnoreCase).ToArray()
                              : strings.OrderBy(s => s, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>
        /// Replaces each space with '_', since a level file splits its cells on spaces.
        /// StringWrapper turns them back.
        /// </summary>
        public static string RemoveSpaces(string text)
        {
            return text.Replace(' ', '_');
        }
    }
}
