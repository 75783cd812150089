using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// The level editor.
    /// </summary>
    public class LevelEditor : World
    {
        public Level Level { get; private set; }

        public LevelEditor(Game1 game, int unitSize, PhysicsManager physics) : this(game, unitSize, physics, new Level(32, 18))
        {
        }

        public LevelEditor(Game1 game, int unitSize, PhysicsManager physics, Level level) : base(game, unitSize, physics, new Vector2(16, 9), 0.25f)
        {
            Level = level;
            Add(level);
        }
    }
}
