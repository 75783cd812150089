namespace Grappling_Game
{
    /// <summary>
    /// Reports a filename back to the object that needs it.
    /// </summary>
    /// <param name="filename">Filename returned, can be just the name or the full path depending on context, also includes the extension.</param>
    public delegate void OnFileSelected(string filename);
}
