using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// Moves a GameObject each frame according to its MovementState. Units are world units and
    /// velocities are per frame (the game steps at a fixed 60 frames a second), y up.
    /// </summary>
    public class MovementFunction
    {
        /// <summary>
        /// Drag is the fraction of horizontal speed lost per frame at drag 1 times this, so the
        /// player's ground drag 0.6 takes 15% a frame and its air drag 0.1 takes 2.5%.
        /// </summary>
        private const float DragScale = 0.25f;

        /// <summary>
        /// How far along the path, from MidPoint, an OnRails object is; NaN until its first move.
        /// </summary>
        private float pathOffset = float.NaN;
        private int pathSign = 1;

        public GameObject Obj { get; set; }
        public MovementState State { get; private set; }
        public Vector2 Velocity { get; set; }
        /// <summary>
        /// Added to Velocity every frame on top of gravity while the object is Free or ZeroG.
        /// </summary>
        public Vector2 Acceleration { get; set; }
        public float Mass { get; set; }
        public float AirDrag { get; set; }
        public float GroundDrag { get; set; }
        /// <summary>
        /// No velocity component can grow past this, in units per frame.
        /// </summary>
        public float TerminalVelocity { get; set; }
        /// <summary>
        /// Whether the object is blocked by solid colliders and can stand on them: true while Free
        /// or ZeroG.
        /// </summary>
        public bool HasPhysics { get; private set; }
        /// <summary>
        /// The centre of an OnRails path, as a world position of the object's lower-left corner;
        /// (0, 0) means the place where the object starts.
        /// </summary>
        public Vector2 MidPoint { get; set; }
        public float PathLength { get; set; }
        /// <summary>
        /// Speed along an OnRails path in units per frame.
        /// </summary>
        public float LinSpeed { get; set; }
        /// <summary>
        /// In the states the editor cannot choose (Attached, Direct, Custom) the object moves each
        /// frame by this function of its centre relative to MidPoint; with none it stays put.
        /// </summary>
        public VectorFunction Function { get; private set; }

        public static MovementFunction Free(GameObject obj, float mass, float airDrag, float groundDrag)
        {
            MovementFunction mover = new MovementFunction { Obj = obj, Mass = mass, AirDrag = airDrag, GroundDrag = groundDrag, TerminalVelocity = 1f };
            mover.ChangeState(MovementState.Free);
            return mover;
        }

        public static MovementFunction Locked(GameObject obj)
        {
            return new MovementFunction { Obj = obj, State = MovementState.Locked, Mass = 1, TerminalVelocity = 1f };
        }

        /// <summary>
        /// A copy with the same state and settings, for a cloned object to bind to itself.
        /// </summary>
        public MovementFunction Clone()
        {
            return (MovementFunction)MemberwiseClone();
        }

        /// <summary>
        /// An impulse: changes Velocity by force / Mass at once.
        /// </summary>
        public void AddForce(Vector2 force)
        {
            Velocity += force / Mass;
        }

        /// <summary>
        /// Changes the state, keeping velocity and acceleration.
        /// </summary>
        public void ChangeState(MovementState state)
        {
            ChangeState(state, true, true, null);
        }

        /// <summary>
        /// Changes the state. The player calls this every frame with its current state, so a
        /// call with the state already in force changes nothing but the function.
        /// </summary>
        /// <param name="keepVelocity">Whether Velocity carries over, as when a grapple sets it
        /// while Locked and the player goes on with it once Free.</param>
        /// <param name="keepAcceleration">Whether Acceleration carries over.</param>
        /// <param name="function">The movement of the Attached, Direct and Custom states.</param>
        public void ChangeState(MovementState state, bool keepVelocity, bool keepAcceleration, VectorFunction function)
        {
            if (!keepVelocity)
                Velocity = Vector2.Zero;
            if (!keepAcceleration)
                Acceleration = Vector2.Zero;
            if (state != State)
                pathOffset = float.NaN;
            State = state;
            HasPhysics = state == MovementState.Free || state == MovementState.ZeroG;
            Function = function;
        }

        /// <summary>
        /// Returns where the object is after this frame's movement. Free and ZeroG objects are
        /// blocked by the solid colliders of Obj's world, and a Free object that lands is marked
        /// Grounded; Locked objects stay where they are.
        /// </summary>
        public Vector2 Move()
        {
            switch (State)
            {
                case MovementState.Free:
                case MovementState.ZeroG:
                    return MovePhysics();
                case MovementState.OnRails:
                    return MoveOnRails();
                case MovementState.Locked:
                    return Obj.Position;
                default:
                    if (Function == null)
                        return Obj.Position;
                    return Obj.Position + Function(Obj.Rect.Center - MidPoint);
            }
        }

        private Vector2 MovePhysics()
        {
            PhysicsManager physics = Obj.ParentWorld == null ? null : Obj.ParentWorld.Physics;
            bool free = State == MovementState.Free;
            // Grounded was cleared before this move, so whether the object stands on something is
            // asked again to pick the drag.
            bool onGround = physics != null && physics.IsOnGround(Obj);
            Vector2 velocity = Velocity + Acceleration;
            if (free && physics != null)
                velocity += physics.Gravity;

            float drag = MathHelper.Clamp((onGround ? GroundDrag : AirDrag) * DragScale, 0, 1);
            velocity.X *= 1 - drag;
            // Without gravity nothing else slows a vertical drift.
            if (!free)
                velocity.Y *= 1 - drag;
            velocity = new Vector2(MathHelper.Clamp(velocity.X, -TerminalVelocity, TerminalVelocity), MathHelper.Clamp(velocity.Y, -TerminalVelocity, TerminalVelocity));

            if (physics == null || Obj.Collider == null)
            {
                Velocity = velocity;
                return Obj.Position + velocity;
            }

            bool blockedX, blockedY;
            Vector2 delta = physics.Sweep(Obj, velocity, out blockedX, out blockedY);
            if (blockedX)
                velocity.X = 0;
            if (blockedY)
            {
                if (velocity.Y <= 0)
                    Obj.Grounded = true;
                velocity.Y = 0;
            }
            Velocity = velocity;
            return Obj.Position + delta;
        }

        /// <summary>
        /// Goes back and forth at LinSpeed along the object's direction (or the x axis when it
        /// has none), PathLength / 2 to each side of MidPoint.
        /// </summary>
        private Vector2 MoveOnRails()
        {
            Vector2 direction = Obj.Directional ? Vector2.Normalize(Obj.Direction) : Vector2.UnitX;
            float halfLength = PathLength / 2f;
            if (MidPoint == Vector2.Zero)
                MidPoint = Obj.Position;
            if (float.IsNaN(pathOffset))
                pathOffset = MathHelper.Clamp(Vector2.Dot(Obj.Position - MidPoint, direction), -halfLength, halfLength);

            pathOffset += pathSign * LinSpeed;
            if (pathOffset > halfLength || pathOffset < -halfLength)
            {
                // Bounces off the end, keeping the distance travelled this frame.
                float end = pathSign * halfLength;
                pathOffset = MathHelper.Clamp(2 * end - pathOffset, -halfLength, halfLength);
                pathSign = -pathSign;
            }
            Vector2 next = MidPoint + direction * pathOffset;
            Velocity = next - Obj.Position;
            return next;
        }
    }
}
