namespace Grappling_Game
{
    /// <summary>
    /// Delegate that imitates OnTextEntered, but for float values instead of strings.
    /// </summary>
    /// <param name="value">Value returned to the delegate method.</param>
    public delegate void OnValueEntered(float value);
}
