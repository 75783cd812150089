/*
 * Lets EditableProperty parse and cast MovementState values: TryParse reads enum names or numbers
 * through Enum.TryParse, and Cast unboxes an object.
 */
using System;

namespace Grappling_Game
{
    public class MoveStateWrapper : IParser<MovementState>
    {
        public MovementState Value { get; set; }

        public MoveStateWrapper(MovementState val)
        {
            Value = val;
        }

        public bool TryParse(string value, out MovementState result)
        {
            return Enum.TryParse(value, out result);
        }

        public MovementState Cast(object o)
        {
            return (MovementState)o;
        }
    }
}
