/*
 * Three selection kinds; None is zero, so unset fields default to it.
 */
namespace Grappling_Game
{
    public enum SelectionType
    {
        None,
        Region,
        Object,
    }
}
