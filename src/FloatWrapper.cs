/*
 * Holds a float and reads or unboxes floats for IParser<float>.
 */
using System.Globalization;

namespace Grappling_Game
{
    public class FloatWrapper : IParser<float>
    {
        public float Value { get; set; }

        public FloatWrapper(float val)
        {
            Value = val;
        }

        /// <summary>
        /// The invariant culture makes "1.5" read with a dot on any machine, and NumberStyles.Float
        /// also allows a sign and an exponent such as "2e3".
        /// </summary>
        public bool TryParse(string value, out float result)
        {
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Unboxing needs a boxed float exactly; a boxed int or double throws InvalidCastException.
        /// </summary>
        public float Cast(object o)
        {
            return (float)o;
        }
    }
}
