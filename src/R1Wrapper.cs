/*
 * Gives EditableProperty parsing and casting for R1Function: Enum.TryParse reads names or numeric
 * strings, and Cast unboxes an object.
 */
using System;

namespace Grappling_Game
{
    public class R1Wrapper : IParser<R1Function>
    {
        public R1Function Value { get; set; }

        public R1Wrapper(R1Function val)
        {
            Value = val;
        }

        public bool TryParse(string value, out R1Function result)
        {
            return Enum.TryParse(value, out result);
        }

        public R1Function Cast(object o)
        {
            return (R1Function)o;
        }
    }
}
