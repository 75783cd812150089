using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// Gravity, blocking and overlap between colliders, and raycasts.
    /// </summary>
    /// <remarks>
    /// Solid colliders (Surface, HazardSurface, GrappleThrough, and MoveThrough for the player
    /// only) block Free and ZeroG objects whose collider is solid too; triggers never block, and
    /// Default colliders take part in nothing. Every pair of colliders that overlap or touch,
    /// blocking or not, is reported to both objects through OnCollision, unless either object
    /// ignores the other's tag or both are static and solid (like two level tiles).
    /// </remarks>
    public class PhysicsManager
    {
        /// <summary>
        /// Below this, gaps and overlaps count as touching, so float error never blocks a slide
        /// along a floor or lets an object sink.
        /// </summary>
        private const float Epsilon = 0.001f;
        /// <summary>
        /// A ray that hits nothing reports a point this far along it.
        /// </summary>
        private const float MissDistance = 1000f;

        private readonly List<FloatRect> collisionRecords = new List<FloatRect>();
        /// <summary>
        /// Each ray's start and end, and whether it ended on a hit.
        /// </summary>
        private readonly List<Tuple<Vector2, Vector2, bool>> raycastRecords = new List<Tuple<Vector2, Vector2, bool>>();
        /// <summary>
        /// The world whose objects rays are cast against: the one this manager was given to.
        /// </summary>
        public World World { get; set; }

        /// <summary>
        /// Added to the velocity of Free objects every frame, in units per frame per frame.
        /// </summary>
        public Vector2 Gravity { get; set; }

        public PhysicsManager(Vector2 gravity)
        {
            Gravity = gravity;
        }

        private static bool Collides(GameObject obj)
        {
            return obj.IsActive && obj.Collider != null && obj.Collider.Tag != ColliderTag.Default;
        }

        private static bool Ignores(GameObject a, GameObject b)
        {
            return a.IgnoreCollisionsWith.Contains(b.Collider.Tag) || b.IgnoreCollisionsWith.Contains(a.Collider.Tag);
        }

        /// <summary>
        /// Whether blocker stops body from passing through it.
        /// </summary>
        private static bool Blocks(GameObject blocker, GameObject body)
        {
            if (blocker == body || !Collides(blocker) || blocker.Collider.IsTrigger || body.Collider.IsTrigger || Ignores(body, blocker))
                return false;
            switch (blocker.Collider.Tag)
            {
                case ColliderTag.Surface:
                case ColliderTag.HazardSurface:
                case ColliderTag.GrappleThrough:
                    return true;
                case ColliderTag.MoveThrough:
                    return body.Collider.Tag == ColliderTag.Player;
                default:
                    return false;
            }
        }

        private static bool IsBody(GameObject obj)
        {
            return !obj.IsStatic && obj.Mover != null && obj.Mover.HasPhysics && Collides(obj) && !obj.Collider.IsTrigger;
        }

        private static float OverlapX(FloatRect a, FloatRect b)
        {
            return Math.Min(a.Right, b.Right) - Math.Max(a.Left, b.Left);
        }

        private static float OverlapY(FloatRect a, FloatRect b)
        {
            return Math.Min(a.Top, b.Top) - Math.Max(a.Bottom, b.Bottom);
        }

        private IEnumerable<GameObject> BlockersOf(GameObject body)
        {
            if (body.ParentWorld == null)
                return Enumerable.Empty<GameObject>();
            return body.ParentWorld.GameObjects.Where(o => Blocks(o, body));
        }

        /// <summary>
        /// Whether the object's collider rests on top of something that blocks it.
        /// </summary>
        public bool IsOnGround(GameObject obj)
        {
            if (obj.Collider == null)
                return false;
            FloatRect rect = obj.Collider.WorldRect;
            foreach (GameObject blocker in BlockersOf(obj))
            {
                FloatRect b = blocker.Collider.WorldRect;
                if (OverlapX(rect, b) > Epsilon && Math.Abs(rect.Bottom - b.Top) <= Epsilon)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// How far the object can go of the wanted movement, first along x and then along y,
        /// before its collider meets one that blocks it. Blockers it already overlaps don't
        /// stop it (ResolveCollisions pushes it out of those).
        /// </summary>
        public Vector2 Sweep(GameObject obj, Vector2 movement, out bool blockedX, out bool blockedY)
        {
            List<FloatRect> blockers = BlockersOf(obj).Select(o => o.Collider.WorldRect).ToList();
            FloatRect rect = obj.Collider.WorldRect;
            float dx = SweepAxis(rect, movement.X, blockers, true, out blockedX);
            rect += new Vector2(dx, 0);
            float dy = SweepAxis(rect, movement.Y, blockers, false, out blockedY);
            return new Vector2(dx, dy);
        }

        private static float SweepAxis(FloatRect rect, float move, List<FloatRect> blockers, bool horizontal, out bool blocked)
        {
            blocked = false;
            foreach (FloatRect b in blockers)
            {
                // Only blockers beside the path on the other axis can be met.
                if ((horizontal ? OverlapY(rect, b) : OverlapX(rect, b)) <= Epsilon)
                    continue;
                float near = horizontal ? rect.Right : rect.Top, far = horizontal ? rect.Left : rect.Bottom;
                float bNear = horizontal ? b.Left : b.Bottom, bFar = horizontal ? b.Right : b.Top;
                if (move >= 0 && near <= bNear + Epsilon && near + move >= bNear)
                {
                    move = bNear - near;
                    blocked = true;
                }
                else if (move <= 0 && far >= bFar - Epsilon && far + move <= bFar)
                {
                    move = bFar - far;
                    blocked = true;
                }
            }
            return move;
        }

        /// <summary>
        /// Starts a frame of the world: forgets the collisions and rays recorded for the debug
        /// drawing.
        /// </summary>
        public void ClearDebugRecords()
        {
            collisionRecords.Clear();
            raycastRecords.Clear();
        }

        /// <summary>
        /// Pushes Free and ZeroG objects out of whatever blocks them, marks the ones standing on
        /// something Grounded, then calls OnCollision on both objects of every overlapping or
        /// touching pair.
        /// </summary>
        public void ResolveCollisions(List<GameObject> objects)
        {
            List<GameObject> colliding = objects.Where(Collides).ToList();

            foreach (GameObject body in colliding.Where(IsBody))
            {
                foreach (GameObject blocker in colliding.Where(o => Blocks(o, body)))
                    PushOut(body, blocker);
            }

            List<Collision> collisions = new List<Collision>();
            for (int i = 0; i < colliding.Count; i++)
            {
                for (int j = i + 1; j < colliding.Count; j++)
                {
                    GameObject a = colliding[i], b = colliding[j];
                    if (a.IsStatic && b.IsStatic && !a.Collider.IsTrigger && !b.Collider.IsTrigger || Ignores(a, b))
                        continue;
                    FloatRect ra = a.Collider.WorldRect, rb = b.Collider.WorldRect;
                    float ox = OverlapX(ra, rb), oy = OverlapY(ra, rb);
                    // Touching counts, but not meeting at a corner only.
                    if (ox < -Epsilon || oy < -Epsilon || (ox <= Epsilon && oy <= Epsilon))
                        continue;
                    FloatRect intersection = new FloatRect(Math.Max(ra.Left, rb.Left), Math.Max(ra.Bottom, rb.Bottom), Math.Max(ox, 0), Math.Max(oy, 0));
                    // The side is the one with the shallower overlap; both when they are equal.
                    bool vertical = oy <= ox + Epsilon, sideways = ox <= oy + Epsilon;
                    bool aAbove = ra.Center.Y >= rb.Center.Y, aRight = ra.Center.X >= rb.Center.X;
                    collisions.Add(new Collision(a, b, intersection, vertical && aAbove, vertical && !aAbove, sideways && aRight, sideways && !aRight));
                    collisions.Add(new Collision(b, a, intersection, vertical && !aAbove, vertical && aAbove, sideways && !aRight, sideways && aRight));
                    collisionRecords.Add(intersection);
                }
            }

            foreach (Collision collision in collisions)
            {
                GameObject obj = collision.GameObject, other = collision.Other;
                // An earlier OnCollision may have taken a collider away, as a breaking window does.
                if (obj.Collider == null || other.Collider == null)
                    continue;
                obj.IsColliding = true;
                if (collision.BottomColliding && IsBody(obj) && Blocks(other, obj) && obj.Mover.Velocity.Y <= 0)
                    obj.Grounded = true;
                obj.OnCollision(collision);
            }
        }

        /// <summary>
        /// Moves body out of blocker along the axis it is least deep in, and stops its velocity
        /// into the blocker.
        /// </summary>
        private static void PushOut(GameObject body, GameObject blocker)
        {
            FloatRect r = body.Collider.WorldRect, b = blocker.Collider.WorldRect;
            float ox = OverlapX(r, b), oy = OverlapY(r, b);
            if (ox <= Epsilon || oy <= Epsilon)
                return;
            Vector2 velocity = body.Mover.Velocity;
            if (oy <= ox)
            {
                if (r.Center.Y >= b.Center.Y)
                {
                    body.Position += new Vector2(0, b.Top - r.Bottom);
                    velocity.Y = Math.Max(velocity.Y, 0);
                }
                else
                {
                    body.Position += new Vector2(0, b.Bottom - r.Top);
                    velocity.Y = Math.Min(velocity.Y, 0);
                }
            }
            else
            {
                if (r.Center.X >= b.Center.X)
                {
                    body.Position += new Vector2(b.Right - r.Left, 0);
                    velocity.X = Math.Max(velocity.X, 0);
                }
                else
                {
                    body.Position += new Vector2(b.Left - r.Right, 0);
                    velocity.X = Math.Min(velocity.X, 0);
                }
            }
            body.Mover.Velocity = velocity;
        }

        /// <summary>
        /// Casts a ray from from through to and on past it, and reports the first collider it
        /// enters. Colliders the ray starts inside of are passed through, so a ray from inside
        /// its caster still works.
        /// </summary>
        /// <param name="hit">The point where the ray enters the first collider hit; with no hit,
        /// a point far away along the ray.</param>
        /// <param name="hitTriggers">Whether trigger colliders can be hit.</param>
        /// <param name="exclusionMode">Whether tags are the ones passed through, or the only ones
        /// that can be hit.</param>
        /// <param name="tags">The tags for exclusionMode; null excludes nothing.</param>
        /// <param name="returnMode">Whether hitting one of returnTags first makes the result true,
        /// or false (a hit on any other tag then makes it true).</param>
        /// <param name="returnTags">The tags for returnMode; null counts any hit as true.</param>
        /// <param name="stopAtTo">Whether the ray ends at to instead of running on.</param>
        /// <returns>Whether something was hit, as returnMode decides.</returns>
        public bool Raycast(Vector2 from, Vector2 to, out Vector2 hit, bool hitTriggers, RaycastTagExclusionMode exclusionMode, ColliderTag[] tags,
            RaycastTagReturnMode returnMode = RaycastTagReturnMode.ReturnTrueFor, ColliderTag[] returnTags = null, bool stopAtTo = false)
        {
            Vector2 direction = to - from;
            float length = direction.Length();
            if (length > 0)
                direction /= length;
            float maxDistance = stopAtTo ? length : float.MaxValue;

            float nearest = float.MaxValue;
            ColliderTag nearestTag = ColliderTag.Default;
            if (World != null)
            {
                foreach (GameObject obj in World.GameObjects)
                {
                    if (!Collides(obj) || (obj.Collider.IsTrigger && !hitTriggers))
                        continue;
                    if (tags != null && tags.Contains(obj.Collider.Tag) == (exclusionMode == RaycastTagExclusionMode.ExcludeListed))
                        continue;
                    float distance;
                    if (RayEnters(from, direction, obj.Collider.WorldRect, out distance) && distance <= maxDistance && distance < nearest)
                    {
                        nearest = distance;
                        nearestTag = obj.Collider.Tag;
                    }
                }
            }

            bool hitSomething = nearest < float.MaxValue;
            hit = from + direction * (hitSomething ? nearest : MissDistance);
            raycastRecords.Add(Tuple.Create(from, hit, hitSomething));
            if (!hitSomething)
                return false;
            if (returnTags == null)
                return true;
            return returnTags.Contains(nearestTag) == (returnMode == RaycastTagReturnMode.ReturnTrueFor);
        }

        /// <summary>
        /// Whether the ray from origin along the unit direction enters the rectangle, and how far
        /// along; a ray that starts inside or on its edge doesn't count.
        /// </summary>
        private static bool RayEnters(Vector2 origin, Vector2 direction, FloatRect rect, out float distance)
        {
            distance = 0;
            if (rect.Contains(origin))
                return false;
            float tMin = 0, tMax = float.MaxValue;
            float[] o = { origin.X, origin.Y }, d = { direction.X, direction.Y };
            float[] min = { rect.Left, rect.Bottom }, max = { rect.Right, rect.Top };
            for (int axis = 0; axis < 2; axis++)
            {
                if (d[axis] == 0)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis])
                        return false;
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis], t2 = (max[axis] - o[axis]) / d[axis];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = tMin;
            return tMin <= tMax;
        }

        /// <summary>
        /// Draws the colliders (by tag; triggers paler), the intersections of this frame's
        /// collisions and the rays with their hit points, as the world's debug switches ask.
        /// </summary>
        public void DrawDebug(SpriteBatch sb, World world)
        {
            float thickness = world.ViewportToWorldScale(2f);
            if (world.DrawCollisions == CollisionDebugDrawMode.CollidersOnly || world.DrawCollisions == CollisionDebugDrawMode.CollidersAndCollisions)
            {
                foreach (GameObject obj in world.GameObjects.Where(Collides))
                {
                    Color color = ColorOf(obj.Collider.Tag);
                    world.DrawRect(sb, Space.World, obj.Collider.WorldRect, thickness, obj.Collider.IsTrigger ? color * 0.5f : color, Layers.Debug);
                }
            }
            if (world.DrawCollisions == CollisionDebugDrawMode.CollisionsOnly || world.DrawCollisions == CollisionDebugDrawMode.CollidersAndCollisions)
            {
                // Grown by the line thickness, so that a touch (an intersection of no width or
                // height) shows as a line.
                foreach (FloatRect intersection in collisionRecords)
                    world.DrawRectFilled(sb, Space.World, new FloatRect(intersection.X - thickness, intersection.Y - thickness,
                        intersection.Width + thickness * 2, intersection.Height + thickness * 2), Color.Red * 0.7f, Layers.Debug);
            }
            if (world.DrawRaycastHits)
            {
                foreach (Tuple<Vector2, Vector2, bool> ray in raycastRecords)
                {
                    world.DrawLine(sb, Space.World, ray.Item1, ray.Item2, thickness / 2f, Color.Yellow * 0.5f, Layers.Debug);
                    if (ray.Item3)
                        world.DrawPoint(sb, Space.World, ray.Item2, 8f, Color.Yellow, Layers.Debug);
                }
            }
        }

        private static Color ColorOf(ColliderTag tag)
        {
            switch (tag)
            {
                case ColliderTag.Surface: return Color.LimeGreen;
                case ColliderTag.Player: return Color.Cyan;
                case ColliderTag.PlayerAttack: return Color.Orange;
                case ColliderTag.Hazard:
                case ColliderTag.HazardSurface: return Color.Red;
                case ColliderTag.Goal:
                case ColliderTag.Checkpoint:
                case ColliderTag.Pickup: return Color.Gold;
                default: return Color.Magenta;
            }
        }
    }
}
