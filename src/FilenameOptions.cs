/*
 * Chooses what UIFilePicker returns: full path, file name with extension, or name without
 * extension.
 */
namespace Grappling_Game
{
    public enum FilenameOptions
    {
        FullPath,
        Name,
        NameWithoutExtension,
    }
}
