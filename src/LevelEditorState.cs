/*
 * Ten level editor states; an unset field holds Default, the zero value.
 */
namespace Grappling_Game
{
    public enum LevelEditorState
    {
        Default,
        Moving,
        Selecting,
        OpenPopup,
        ClosePopup,
        OpenFilePicker,
        FilePickerToPopup,
        PopupToFilePicker,
        Popup,
        Closing
    }
}
