using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A short-lived hitbox made by an attack, drawn as its translucent colour. Its collider (a
    /// PlayerAttack trigger breaks windows) is centred on the drawn box, the box stays centred on
    /// its owner while the owner moves (a grapple attack carries it along), and it turns
    /// inactive after its duration in frames.
    /// </summary>
    public class Attack : GameObject
    {
        private int framesLeft;
        private readonly Vector2 ownerOffset;
        public GameObject Owner { get; }

        public Attack(Vector2 position, Vector2 size, Color color, Collider collider, int duration, int damage, GameObject owner) : base(ResourceManager.SinglePixelTexture, position, size, color, collider, true)
        {
            framesLeft = duration;
            Damage = damage;
            Owner = owner;
            if (Collider != null)
                Collider.LocalRect = new FloatRect((size - Collider.LocalRect.Size) / 2f, Collider.LocalRect.Size);
            // With an owner the box is centred on the owner's centre (the position passed in is
            // then only the first frame's place); without one it stays where it was put.
            ownerOffset = -size / 2f;
        }

        public override void Start()
        {
            FollowOwner();
        }

        public override void Update()
        {
            base.Update();
            FollowOwner();
            framesLeft--;
            if (framesLeft <= 0)
                IsActive = false;
        }

        private void FollowOwner()
        {
            if (Owner != null)
                Position = Owner.Rect.Center + ownerOffset;
        }
    }
}
