namespace Grappling_Game
{
    /// <summary>
    /// Notifies an event handler method that it must take a UIButton and return nothing.
    /// </summary>
    /// <param name="b">Must be of type UIButton.</param>
    public delegate void OnButtonClick(UIButton b);
}
