/*
 * Two tag return modes; ReturnTrueFor is the zero default for unset fields.
 */
namespace Grappling_Game
{
    public enum RaycastTagReturnMode
    {
        ReturnTrueFor,
        ReturnFalseFor,
    }
}
