/*
 * Callback that receives a string of entered text and returns nothing.
 */
namespace Grappling_Game
{
    public delegate void OnTextEntered(string text);
}
