/*
 * Holds a bool and reads or unboxes bools for IParser<bool>.
 */
namespace Grappling_Game
{
    public class BoolWrapper : IParser<bool>
    {
        public bool Value { get; set; }

        public BoolWrapper(bool val)
        {
            Value = val;
        }

        /// <summary>
        /// bool.TryParse ignores case and surrounding whitespace, so " TRUE " reads as true, and it
        /// gives false for anything else.
        /// </summary>
        public bool TryParse(string value, out bool result)
        {
            return bool.TryParse(value, out result);
        }

        public bool Cast(object o)
        {
            return (bool)o;
        }
    }
}
