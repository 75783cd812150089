/*
 * Internal two-value turret state; Idle is the zero default for unset fields.
 */
namespace Grappling_Game
{
    internal enum TurretState
    {
        Idle,
        Tracking
    }
}
