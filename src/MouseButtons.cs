/*
 * UIInputField passes Left to InputManager.GetMouseButtonUp to select or deselect itself.
 */
namespace Grappling_Game
{
    public enum MouseButtons
    {
        Left,
        Right,
        Middle
    }
}
