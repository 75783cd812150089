using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A copy of a text drawn behind it, moved down and right by Offset pixels.
    /// </summary>
    public class Shadow
    {
        public int Offset { get; }
        public Color Color { get; }

        public Shadow(int offset, Color color)
        {
            Offset = offset;
            Color = color;
        }
    }
}
