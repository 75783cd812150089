namespace Grappling_Game
{
    /// <summary>
    /// Raycast and collision queries can filter on these tags.
    /// </summary>
    public enum ColliderTag
    {
        /// <summary>
        /// This collider does not interact with anything, at all.
        /// </summary>
        Default,
        /// <summary>
        /// The Player cannot pass through this collider, but a grapple windup can. This also means that the grapple can't hook this collider.
        /// </summary>
        Surface,
        /// <summary>
        /// This collider directly represents the player's hitbox, where they can take damage, etc.
        /// </summary>
        Player,
        /// <summary>
        /// This collider represents the player's sword swing, and allows for destroyable targets to be destroyed.
        /// </summary>
        PlayerAttack,
        /// <summary>
        /// If the player collides with this collider, they will die.
        /// Monsters should also die if they collide with these.
        /// </summary>
        Hazard,
        /// <summary>
        /// If the player or grapple collides with this collider, they will die.
        /// Monsters should also die if they collide with these.
        /// </summary>
        HazardSurface,
        /// <summary>
        /// Colliding with this ends the level, and processes the player to finish the level
        /// by increasing their score and such.
        /// </summary>
        Goal,
        /// <summary>
        /// Colliding with this should create a new checkpoint based on details of this checkpoint object.
        /// </summary>
        Checkpoint,
        /// <summary>
        /// If the player collides with this collider, this object should be enabled, then the object should be destroyed.
        /// </summary>
        Pickup,
        /// <summary>
        /// This collider can't prevent the grapple's windup, but the player can't pass through it. This means that the grapple can hook this collider.
        /// </summary>
        GrappleThrough,
        /// <summary>
        /// This collider only blocks the Player's movement, and nothing else. This means that the grapple CAN hook this collider EVEN WITHOUT WINDUP.
        /// </summary>
        MoveThrough,
    }
}
