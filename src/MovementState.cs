namespace Grappling_Game
{
    /// <summary>
    /// The movement state of an object.
    /// </summary>
    public enum MovementState
    {
        /// <summary>
        /// The object cannot be moved.
        /// </summary>
        Locked,
        /// <summary>
        /// The object is moving unconstrained by any other factor, like a mouse cursor or projectile.
        /// </summary>
        Free,
        /// <summary>
        /// The object is subject to environmental forces (besides energy transfers), like waves in a blob.
        /// </summary>
        ZeroG,
        /// <summary>
        /// The object is locked into a single pathway of motion, like a stretched string.
        /// </summary>
        Attached,
        /// <summary>
        /// The object is moving on a predefined path, like a train overpass or ski lift.
        /// </summary>
        OnRails,
        /// <summary>
        /// The object takes orders directly from the player, like a rotating door or piston.
        /// </summary>
        Direct,
        /// <summary>
        /// The object is doing something really weird, and is an exception to literally every other MovementState.
        /// </summary>
        Custom,
    }
}
