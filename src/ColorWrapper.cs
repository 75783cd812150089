using System.Text.RegularExpressions;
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

        /// <summary>
        /// Reads the numbers in order as red, green, blue and alpha (255 when left out), so both
        /// what EditableProperty.ToString writes ("{R:255_G:0_B:0_A:255}") and typed text such as
        /// "255 0 0" are read. Fewer than three or more than four numbers, or one above 255, fail.
        /// </summary>
        public bool TryParse(string value, out Color result)
        {
            result = Color.White;
            MatchCollection numbers = Regex.Matches(value ?? "", @"\d+");
            if (numbers.Count < 3 || numbers.Count > 4)
                return false;

            int[] channels = { 0, 0, 0, 255 };
            for (int i = 0; i < numbers.Count; i++)
            {
                if (!int.TryParse(numbers[i].Value, out channels[i]) || channels[i] > 255)
                    return false;
            }
            result = new Color(channels[0], channels[1], channels[2], channels[3]);
            return true;
        }

        public Color Cast(object o)
        {
            return (Color)o;
        }
    }
}
