/*
 * Base for objects the player can grapple to: IsGrappleable starts true, GrappleTimer starts at 0,
 * and the start, reach and end hooks do nothing unless overridden, as GrapplePoint does.
 */
using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A GameObject the player can grapple to.
    /// </summary>
    public class Grappleable : GameObject
    {
        public bool IsGrappleable { get; set; } = true;
        public double GrappleTimer { get; set; }

        public Grappleable(Sprite texture, Vector2 position, Vector2 size, Color colorTint, Collider collider) : base(texture, position, size, colorTint, collider)
        {
        }

        public virtual void OnGrappleStart()
        {
        }

        public virtual void OnGrappleReach()
        {
        }

        /// <summary>
        /// GrapplePoint launches the player here only when the condition is Complete.
        /// </summary>
        public virtual void OnGrappleEnd(GrappleEndCondition condition)
        {
        }
    }
}
