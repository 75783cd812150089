/*
 * Bundles one collision result: the two objects involved, their FloatRect intersection and four
 * side flags, all set once in the constructor and exposed through get-only properties so callers
 * cannot change them afterwards.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// This class is created to safely store information about object collisions.
    /// </summary>
    public class Collision
    {
        //Properties
        public GameObject GameObject { get; }
        public GameObject Other { get; }
        public FloatRect Intersection { get; }
        /// <summary>
        /// The four side flags are stored exactly as passed; the constructor does not check them
        /// against Intersection or each other, so more than one can be true at once.
        /// </summary>
        public bool BottomColliding { get; }
        public bool TopColliding { get; }
        public bool LeftColliding { get; }
        public bool RightColliding { get; }

        //Constructor
        public Collision(GameObject gameObject, GameObject other, FloatRect intersection, bool bottomColliding, bool topColliding, bool leftColliding, bool rightColliding)
        {
            GameObject = gameObject;
            Other = other;
            Intersection = intersection;
            BottomColliding = bottomColliding;
            TopColliding = topColliding;
            LeftColliding = leftColliding;
            RightColliding = rightColliding;
        }
    }
}
