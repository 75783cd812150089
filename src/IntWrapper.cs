/*
 * Wraps an int and implements IParser<int> for parsing and casting; TryParse and Cast ignore the
 * stored Value.
 */
namespace Grappling_Game
{
    public class IntWrapper : IParser<int>
    {
        public int Value
        {
            get;
            set;
        }
        public IntWrapper(int val)
        {
            this.Value = val;
        }

        public bool TryParse(string value, out int result)
        {
            return int.TryParse(value, out result);
        }

        public int Cast(object o)
        {
            // Unboxing throws InvalidCastException unless o is a boxed int, and
            // NullReferenceException on null.
            return (int)o;
        }
    }
}
