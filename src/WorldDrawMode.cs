namespace Grappling_Game
{
    public enum WorldDrawMode
    {
        /// <summary>
        /// Which objects the world draws in each pass.
        /// </summary>
        ActiveGameObjectsOnly, //good for gameplay, not editing
        ActiveUIOnly,
        AllGameObjects,
        AllUI,
        AllActive,
        All, //good for editing, not for gameplay
    }
}
