/*
 * UIPane uses zero padding for None; every other level computes identical padding.
 */
namespace Grappling_Game
{
    public enum PaddingLevel
    {
        None,
        Small,
        Medium,
        Large,
    }
}
