/*
 * Four internal player states; Normal is the zero default for unset fields.
 */
namespace Grappling_Game
{
    internal enum PlayerState
    {
        Normal,
        Grappling,
        Hanging,
        LevelEnd,
    }
}
