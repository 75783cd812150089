/*
 * Complete or Incomplete; Complete is zero, so unset values read as Complete.
 */
namespace Grappling_Game
{
    public enum GrappleEndCondition
    {
        Complete,
        Incomplete
    }
}
