/*
 * Models a glass pane that shatters when a player attack touches it. OnCollision swaps the pane
 * for a burst of GlassFragment pieces. From then on breakTimer drives everything: -1 means intact,
 * 60 down to 1 means the fragments move and fade in Update and Draw, and 0 means the object clears
 * them and destroys itself.
 */
using System;
using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    public class BreakableWindow : GameObject
    {
        private readonly bool sideways;

        private int breakTimer;

        private GlassFragment[] fragments;

        private readonly int length;

        public BreakableWindow(Vector2 position, int length, bool sideways) : base(ResourceManager.SinglePixelTexture,
            position, Vector2.One, Color.White * 0.8f, null)
        {
            this.sideways = sideways;
            this.length = length;
            breakTimer = -1;

            if (sideways)
            {
                Size = new Vector2(length, 0.3f);
                // The collider begins 0.2 before the pane on both axes. With a length of 3 it
                // spans 3.4 along the pane and 0.6 across its 0.3 thickness.
                Collider = new Collider(-0.2f, -0.2f, length + 0.4f, 0.6f, ColliderTag.Surface, false);
            }
            else
            {
                Size = new Vector2(0.3f, length);
                Collider = new Collider(-0.2f, -0.2f, 0.6f, length + 0.4f, ColliderTag.Surface, false);
            }
            Collider.SetParent(this);
        }

        public override void Start()
        {
            if (!sideways)
                Position += new Vector2(0.35f, 0f);
            else
                Position += new Vector2(0f, 0.35f);
        }

        public override void OnCollision(Collision collision)
        {
            if (collision.Other.Tag == ColliderTag.PlayerAttack)
            {
                Collider = null;
                // Nulling the collider and setting the timer to 60 switch Update and Draw into the
                // breaking phase.
                breakTimer = 60;
                ResourceManager.WindowBreakSound.Play();
                // The piece count falls between 1.5 and 2.5 per unit of length, e.g. bounds 6 and
                // 10 for a length of 4, and each piece gets an equal share of the pane.
                fragments = new GlassFragment[ResourceManager.RNG.Next((int)(length * 1.5f), (int)(length * 2.5f))];
                float singleFragmentLength = (float)length / fragments.Length;

                if (sideways)
                {
                    for (int i = 0; i < fragments.Length; i++)
                    {
                        // Pieces are centred in equal slots along the pane, 0.1 into its
                        // thickness. With length 4 and 8 pieces, each is 0.5 long and centres fall
                        // at 0.25, 0.75 and so on.
                        Vector2 pos = Position + new Vector2(i * singleFragmentLength + singleFragmentLength / 2, 0.1f);

                        // Each piece flies away from the attacker's position: a unit direction
                        // times 0.2, then a random factor of 0.3 to 2.3, for a speed of 0.06 to
                        // 0.46 per update.
                        Vector2 initVelocity = pos - collision.Other.Position;
                        initVelocity.Normalize();
                        initVelocity *= 0.2f;

                        // Rotation 0 lines the piece up with a horizontal pane, spin is random in
                        // -1 to 1, and world gravity is its acceleration.
                        fragments[i] = new GlassFragment(pos, singleFragmentLength, 0f,
                            (float)(ResourceManager.RNG.NextDouble() * 2 - 1), initVelocity * (float)(0.3f + 2 * ResourceManager.RNG.NextDouble()),
                            ParentWorld.Physics.Gravity);
                    }
                }
                else
                {
                    for (int i = 0; i < fragments.Length; i++)
                    {
                        Vector2 pos = Position + new Vector2(0.1f, i * singleFragmentLength + singleFragmentLength / 2);

                        Vector2 initVelocity = pos - collision.Other.Position;
                        initVelocity.Normalize();
                        initVelocity *= 0.2f;

                        // A rotation of pi/2 lines each piece up with the vertical pane.
                        fragments[i] = new GlassFragment(pos, singleFragmentLength, (float)(Math.PI / 2),
                            (float)(ResourceManager.RNG.NextDouble() * 2 - 1), initVelocity * (float)(0.3f + 2 * ResourceManager.RNG.NextDouble()),
                            ParentWorld.Physics.Gravity);
                    }
                }
            }
        }

        public override void Update()
        {
            if (breakTimer > 0)
            {
                foreach (GlassFragment f in fragments)
                    f.Update();
                breakTimer--;
            }
            else if (breakTimer == 0)
            {
                // At 0 the fragments are released and the object removes itself; Draw also draws
                // nothing at this value.
                fragments = null;
                Destroy();
            }
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch sb)
        {
            if (breakTimer == -1)
                base.Draw(sb);
            else if (breakTimer > 0)
            {
                // Opacity falls linearly from 0.9 with the timer, e.g. 0.45 at timer 30.
                foreach (GlassFragment f in fragments)
                    f.Draw(sb, ParentWorld, 0.9f * (breakTimer / 60f));
            }
        }

        public override object Clone()
        {
            // The copy is built from these three values only, so it starts as an intact pane.
            return new BreakableWindow(Position, length, sideways);
        }
    }
}
