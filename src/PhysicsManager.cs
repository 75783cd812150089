using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// Gravity, blocking and overlap between colliders, and raycasts.
    /// </summary>
    public class PhysicsManager
    {
        public Vector2 Gravity { get; set; }

        public PhysicsManager(Vector2 gravity)
        {
            Gravity = gravity;
        }

        public void ClearDebugRecords()
        {
        }

        public void ResolveCollisions(List<GameObject> objects)
        {
        }

        public void DrawDebug(SpriteBatch sb, World world)
        {
        }

        public bool Raycast(Vector2 from, Vector2 to, out Vector2 hit, bool a, RaycastTagExclusionMode exclusionMode, ColliderTag[] tags,
            RaycastTagReturnMode returnMode = RaycastTagReturnMode.ReturnTrueFor, ColliderTag[] returnTags = null, bool b = false)
        {
            hit = new Vector2(float.MaxValue);
            return false;
        }
    }
}
