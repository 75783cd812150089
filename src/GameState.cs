/*
 * Lists nine game states, with Menu as the zero default.
 */
namespace Grappling_Game
{
    public enum GameState
    {
        Menu,
        Game,
        Pause,
        LevelComplete,
        LevelEditor,
        LevelEditorTesting,
        Options,
        Victory,
        LastLevelComplete,
    }
}
