namespace Grappling_Game
{
    /// <summary>
    /// Used to determine whether the PhysicsManager should draw debug shapes when drawing collision events and colliders.
    /// </summary>
    public enum CollisionDebugDrawMode
    {
        /// <summary>
        /// Chooses whether colliders, collision events, both or neither get debug shapes drawn.
        /// </summary>
        DontDraw,
        CollidersOnly,
        CollisionsOnly,
        CollidersAndCollisions,
    }
}
