using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    public class ColorWrapper : IParser<Color>
    {
        public Color Value { get; set; }

        public ColorWrapper(Color val)
        {
            Value = val;
        }

        public bool TryParse(string value, out Color result)
        {
            result = Color.White;
            return false;
        }

        public Color Cast(object o)
        {
            return (Color)o;
        }
    }
}
