/*
 * Moves and draws one shard of a broken pane. Update advances spin, position and velocity once per
 * call, and Draw renders the shard as a line centred on Center.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    public class GlassFragment
    {
        /// <summary>
        /// Stays zero until the first Update, so a Draw before that draws a zero-length line.
        /// </summary>
        private Vector2 dirVector;

        private readonly float length;

        private readonly float angularVelocity;

        private Vector2 velocity;

        private Vector2 acceleration;

        public Vector2 Center { get; private set; }

        public float Rotation { get; private set; }

        public GlassFragment(Vector2 center, float length, float initialRotation, float angularVelocity,
            Vector2 initialVelocity, Vector2 acceleration)
        {
            this.length = length;
            Center = center;
            Rotation = initialRotation;
            this.angularVelocity = angularVelocity;
            velocity = initialVelocity;
            this.acceleration = acceleration;
        }

        public void Update()
        {
            Rotation += angularVelocity;
            Center += velocity;
            // Position moves by the old velocity before gravity is added, so the first step uses
            // the launch velocity unchanged.
            velocity += acceleration;
            dirVector = Utility.RotatedVector(new Vector2(1f, 0f), Rotation) * length;
        }

        public void Draw(SpriteBatch sb, World world, float opacity)
        {
            // The line reaches 0.6 of the rotated length to each side, 1.2 times length in all,
            // and is 0.14 thick.
            world.DrawLine(sb, Space.World, Center + (-0.6f) * dirVector, Center + 0.6f * dirVector, 0.14f,
                Color.White * opacity, Layers.Midground);
        }
    }
}
