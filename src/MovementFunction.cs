using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// Moves a GameObject each frame according to its MovementState.
    /// </summary>
    public class MovementFunction
    {
        public GameObject Obj { get; set; }
        public MovementState State { get; private set; }
        public Vector2 Velocity { get; set; }
        public Vector2 Acceleration { get; set; }
        public float Mass { get; set; }
        public float AirDrag { get; set; }
        public float GroundDrag { get; set; }
        public float TerminalVelocity { get; set; }
        public bool HasPhysics { get; private set; }
        public Vector2 MidPoint { get; set; }
        public float PathLength { get; set; }
        public float LinSpeed { get; set; }

        public static MovementFunction Free(GameObject obj, float mass, float airDrag, float groundDrag)
        {
            return new MovementFunction { Obj = obj, State = MovementState.Free, Mass = mass, AirDrag = airDrag, GroundDrag = groundDrag, HasPhysics = true, TerminalVelocity = 1f };
        }

        public static MovementFunction Locked(GameObject obj)
        {
            return new MovementFunction { Obj = obj, State = MovementState.Locked, Mass = 1, TerminalVelocity = 1f };
        }

        public void AddForce(Vector2 force)
        {
            Velocity += force / Mass;
        }

        public void ChangeState(MovementState state)
        {
            State = state;
        }

        public void ChangeState(MovementState state, bool a, bool b, VectorFunction function)
        {
            State = state;
        }

        public Vector2 Move()
        {
            return Obj.Position;
        }
    }
}
