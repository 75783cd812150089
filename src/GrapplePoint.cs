using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A point the player grapples to and hangs from. Reaching it puts the player in
    /// PlayerState.Hanging for GrappleTimer frames; Space during the hang completes it and
    /// launches the player, running out of time just lets go. A point given a moving state in a
    /// level (for example "[ms|OnRails[pln|4[psp|0.03") steers the rope towards where it is now
    /// and carries the hanging player along.
    /// </summary>
    public class GrapplePoint : Grappleable
    {
        /// <summary>
        /// Frames the player may hang before dropping: 2.5 seconds at 60 fps.
        /// </summary>
        public const double DefaultHangFrames = 150;

        protected Sprite bottomSprite;
        protected Vector2 bottomSize;
        /// <summary>
        /// The player grappling to or hanging from this point, null when none is.
        /// </summary>
        private Player grappler;

        public GrapplePoint(Vector2 position, Sprite bottom, Vector2 bottomSize) : base(bottom, position, bottomSize, Color.White, null)
        {
            bottomSprite = bottom;
            this.bottomSize = bottomSize;
            GrappleTimer = DefaultHangFrames;
        }

        public override void OnGrappleStart()
        {
            grappler = ParentWorld.FindObjectOfType<Player>();
        }

        /// <summary>
        /// The player hangs still at the point until it launches or lets go.
        /// </summary>
        public override void OnGrappleReach()
        {
            Player player = ParentWorld.FindObjectOfType<Player>();
            if (player == null)
                return;
            player.Mover.Velocity = Vector2.Zero;
            player.Mover.Acceleration = Vector2.Zero;
            player.playerState = PlayerState.Hanging;
            grappler = player;
        }

        /// <summary>
        /// A completed hang launches the player in the held W/A/S/D direction; an incomplete one
        /// leaves the player to fall.
        /// </summary>
        public override void OnGrappleEnd(GrappleEndCondition condition)
        {
            grappler = null;
            if (condition != GrappleEndCondition.Complete)
                return;
            Player player = ParentWorld.FindObjectOfType<Player>();
            if (player != null)
                player.GrappleLaunch();
        }

        /// <summary>
        /// Follows the point's own movement: the rope is aimed at where the point is now, at the
        /// speed the player already has, and a hanging player moves with the point. A point
        /// that stays put changes nothing here.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (grappler == null)
                return;
            if (grappler.playerState == PlayerState.Grappling)
            {
                Vector2 toPoint = Rect.Center - (grappler.Rect.Center + grappler.grappleOriginOffset);
                float speed = grappler.Mover.Velocity.Length();
                if (toPoint != Vector2.Zero && speed > 0)
                    grappler.Mover.Velocity = Vector2.Normalize(toPoint) * speed;
            }
            else if (grappler.playerState == PlayerState.Hanging)
                grappler.Position += Position - PrevPos;
            else
                grappler = null;
        }

        public override object Clone()
        {
            return new GrapplePoint(Position, bottomSprite, bottomSize);
        }
    }
}
