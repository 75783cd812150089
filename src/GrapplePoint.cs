using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A fixed point the player grapples to and hangs from. Reaching it puts the player in
    /// PlayerState.Hanging for GrappleTimer frames; Space during the hang completes it and
    /// launches the player, running out of time just lets go.
    /// </summary>
    public class GrapplePoint : Grappleable
    {
        /// <summary>
        /// Frames the player may hang before dropping: 2.5 seconds at 60 fps.
        /// </summary>
        public const double DefaultHangFrames = 150;

        protected Sprite bottomSprite;
        protected Vector2 bottomSize;

        public GrapplePoint(Vector2 position, Sprite bottom, Vector2 bottomSize) : base(bottom, position, bottomSize, Color.White, null)
        {
            bottomSprite = bottom;
            this.bottomSize = bottomSize;
            GrappleTimer = DefaultHangFrames;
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
        }

        /// <summary>
        /// A completed hang launches the player in the held W/A/S/D direction; an incomplete one
        /// leaves the player to fall.
        /// </summary>
        public override void OnGrappleEnd(GrappleEndCondition condition)
        {
            if (condition != GrappleEndCondition.Complete)
                return;
            Player player = ParentWorld.FindObjectOfType<Player>();
            if (player != null)
                player.GrappleLaunch();
        }

        public override object Clone()
        {
            return new GrapplePoint(Position, bottomSprite, bottomSize);
        }
    }
}
