using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// Touching it once heals the player and moves the respawn point here.
    /// </summary>
    public class Checkpoint : GameObject
    {
        public bool Activated { get; private set; }

        public Checkpoint(Sprite texture, Vector2 position, Vector2 size, Color colorTint) : base(texture, position, size, colorTint, new Collider(Vector2.Zero, size, ColliderTag.Checkpoint, true), true)
        {
        }

        public void ActivateCheckpoint()
        {
            Activated = true;
        }
    }
}
