/*
 * Two tag exclusion modes; ExcludeListed is the zero default for unset fields.
 */
namespace Grappling_Game
{
    public enum RaycastTagExclusionMode
    {
        ExcludeListed,
        ExcludeOthers,
    }
}
