using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A short-lived hitbox made by an attack; inactive after its duration in frames.
    /// </summary>
    public class Attack : GameObject
    {
        private int framesLeft;
        public GameObject Owner { get; }

        public Attack(Vector2 position, Vector2 size, Color color, Collider collider, int duration, int damage, GameObject owner) : base(ResourceManager.SinglePixelTexture, position, size, color, collider, true)
        {
            framesLeft = duration;
            Damage = damage;
            Owner = owner;
        }
    }
}
