using System;
using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A rectangle that collides for its owner. LocalRect is relative to the owner's position;
    /// a trigger reports overlaps without blocking.
    /// </summary>
    public class Collider : ICloneable
    {
        public FloatRect LocalRect { get; set; }
        public ColliderTag Tag { get; set; }
        public bool IsTrigger { get; set; }
        public GameObject Parent { get; private set; }

        /// <summary>
        /// The rectangle in world space: LocalRect moved to the owner's position.
        /// </summary>
        public FloatRect WorldRect
        {
            get { return Parent == null ? LocalRect : LocalRect + Parent.Position; }
        }

        /// <summary>
        /// A solid Surface collider, as the level's tiles use.
        /// </summary>
        public Collider(Vector2 position, Vector2 size) : this(new FloatRect(position, size), ColliderTag.Surface, false)
        {
        }
        public Collider(Vector2 position, Vector2 size, ColliderTag tag, bool isTrigger) : this(new FloatRect(position, size), tag, isTrigger)
        {
        }
        public Collider(FloatRect localRect, ColliderTag tag) : this(localRect, tag, false)
        {
        }
        public Collider(float x, float y, float width, float height, ColliderTag tag, bool isTrigger) : this(new FloatRect(x, y, width, height), tag, isTrigger)
        {
        }
        public Collider(FloatRect localRect, ColliderTag tag, bool isTrigger)
        {
            LocalRect = localRect;
            Tag = tag;
            IsTrigger = isTrigger;
        }

        public void SetParent(GameObject parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// A copy with no owner yet.
        /// </summary>
        public object Clone()
        {
            return new Collider(LocalRect, Tag, IsTrigger);
        }
    }
}
