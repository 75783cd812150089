using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    // A GrapplePoint object for changing levels, either within a level or in the menus.
    class LevelGrapplePoint : GrapplePoint
    {
        private string name; // The name of the level, playlist, etc.
        private string description; // A description of the level to appear on screen. (Playlists use this to store the level's filepath).

        // Indicates whether this grapple point
        // changes levels, playlists, etc.
        private LevelGrappleTypes purpose;

        // Constructor stores values, assigns color to playlists vs. levels.
        public LevelGrapplePoint(Vector2 position, Sprite bottom, Vector2 bSize, string name, LevelGrappleTypes purpose,
            string description = null, bool flawless = false) : base(position, bottom, bSize)
        {
            this.name = name;
            this.description = description;
            this.purpose = purpose;
            // Only these three groups set a tint; any other purpose, and a non-flawless level,
            // keep the tint the base constructor gave.
            switch (purpose)
            {
                case LevelGrappleTypes.MainMenu:
                case LevelGrappleTypes.CustomLevelSelect:
                case LevelGrappleTypes.LevelSelect:
                case LevelGrappleTypes.Shuffle:
                    ColorTint = Color.Blue;
                    break;
                case LevelGrappleTypes.Playlist:
                    ColorTint = Color.Green;
                    break;
                case LevelGrappleTypes.Normal:
                case LevelGrappleTypes.Custom:
                case LevelGrappleTypes.PlaylistLevel:
                    // Gold only marks a level already completed flawlessly; playlists and menu
                    // points never turn gold, even with flawless set.
                    if (flawless)
                    {
                        ColorTint = Color.Gold;
                    }
                    break;
            }
        }

        // Changes to another level, playlist, etc. depending on the purpose the grapple point.
        public void ChangeLevel()
        {
            switch (purpose)
            {
                case LevelGrappleTypes.Normal:
                    // If the level opened is the first level of the first chapter, then enable Full Playthrough.
                    Game1.instance.IsFullPlaythrough = (name == Game1.instance.Levels[0]);
                    Game1.instance.NextLevel(name, LevelLocation.Normal);
                    break;

                case LevelGrappleTypes.Custom:
                    Game1.instance.IsFullPlaythrough = false;
                    Game1.instance.NextLevel(name, LevelLocation.Custom);
                    break;

                case LevelGrappleTypes.PlaylistLevel:
                    // If the playlist opened is the first one, then enable Full Playthrough.
                    Game1.instance.IsFullPlaythrough = (name == Game1.instance.Playlist.FirstLevel);
                    Game1.instance.NextLevel(name, LevelLocation.Playlist);
                    break;

                case LevelGrappleTypes.CustomLevelSelect:
                    // Clearing the playlist means later level transitions no longer follow a
                    // playlist order.
                    Game1.instance.Playlist = null;
                    Game1.instance.NextLevel("custom-level-select", LevelLocation.Normal);
                    break;

                case LevelGrappleTypes.LevelSelect:
                    Game1.instance.NextLevel("level-select", LevelLocation.Normal);
                    break;

                case LevelGrappleTypes.MainMenu:
                    Game1.instance.Playlist = null;
                    Game1.instance.SetGameState(GameState.Menu);
                    break;

                case LevelGrappleTypes.Playlist:
                    // Throws ArgumentException if no folder exists for this name, before any level
                    // change happens.
                    Game1.instance.Playlist = new LevelSequence(name);
                    Game1.instance.NextLevel("playlist-level-select", LevelLocation.Normal);
                    break;

                case LevelGrappleTypes.Shuffle:
                    Game1.instance.IsFullPlaythrough = true;
                    // Shuffles the active playlist in place, so FirstLevel below is the first
                    // level of the new order; Playlist must be non-null here.
                    Game1.instance.Playlist.Shuffle();
                    Game1.instance.NextLevel(Game1.instance.Playlist.FirstLevel, LevelLocation.Playlist);
                    break;

                default:
                    break;
            }
        }

        // Draws the level name and description above the grapple point.
        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);
            // MeasureString gives pixels, so it is scaled by the draw scale and then turned into
            // world units for centring over Size.X.
            Vector2 textLength = ResourceManager.GameUIFont.MeasureString(name) * 1.5f;
            ParentWorld.DrawString(sb, Space.World, ResourceManager.GameUIFont, name, 
                new Vector2(Position.X + (Size.X - ParentWorld.ViewportToWorldScale(textLength.X)) / 2f, Position.Y + 1.75f), 1.5f, Color.White, 1f);
            if (description != null)
            {
                textLength = ResourceManager.GameUIFont.MeasureString(description) * 1.25f;
                ParentWorld.DrawString(sb, Space.World, ResourceManager.GameUIFont, description,
                    new Vector2(Position.X + (Size.X - ParentWorld.ViewportToWorldScale(textLength.X)) / 2f, Position.Y + 0.25f), 1.25f, Color.White, 1f);
            }
        }

        // Clones the level grapple point.
        public override object Clone()
        {
            // The flawless flag is not passed on, so a clone of a gold level point is not tinted
            // gold.
            return new LevelGrapplePoint(Position, bottomSprite, bottomSize, name, purpose, description);
        }
    }
}
