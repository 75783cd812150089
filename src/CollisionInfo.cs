using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// Returned by CollisionManager when a query for collisions in a given state are received.
    /// CollisionInfo holds Colliders, which in turn might be associated to GameObjects with distinct properties.
    /// </summary>
    public class CollisionInfo
    {
        /// <summary>
        /// The colliders that this CollisionInfo object found.
        /// </summary>
        public List<Collider> Colliders
        { get; set; }

        /// <summary>
        /// The normal of the surface in which the given collider was hit.
        /// (normal = pointing away from the surface) 
        /// </summary>
        public Vector2 Normal
        { get; set; }

        /// <summary>
        /// The point at which this this CollisionInfo found collisions with Colliders.
        /// </summary>
        public Vector2 HitPoint
        { get; set; }
    }
}
