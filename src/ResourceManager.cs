/*
 * Loads every asset once, when LoadContent is called, and holds it in static properties that stay
 * null until then. Fonts go through the ContentManager, while textures, sounds and songs are read
 * straight from .png, .wav and .ogg files under the content root by three small helpers. Textures
 * become Sprites through Sprite's implicit conversion from Texture2D, and songs are wrapped in
 * MusicTrack. The prototype list is built last, because its entries use textures, sprite sheets
 * and fonts loaded above.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Grappling_Game
{
    /// <summary>
    /// Loads and holds the game's fonts, textures, sounds and music, and the list of spawnable
    /// prototypes whose index is the o&lt;n&gt; of a level file.
    /// </summary>
    public static class ResourceManager
    {
        public static SpriteFont TitleFont { get; private set; }
        public static SpriteFont GameUIFont { get; private set; }
        public static SpriteFont EditorUIFont { get; private set; }

        public static Texture2D SinglePixelTexture { get; private set; }
        public static List<Texture2D> Backgrounds { get; private set; }
        public static List<Sprite> ForegroundTiles { get; private set; }
        public static List<Sprite> MidgroundTiles { get; private set; }
        public static SpriteSheet PlayerSpriteSheet { get; private set; }
        public static SpriteSheet GrapplePointSpriteSheet { get; private set; }

        public static SoundEffect DeathSound { get; private set; }
        public static SoundEffect GrappleSound { get; private set; }
        public static SoundEffect HurtSound { get; private set; }
        public static SoundEffect JumpSound { get; private set; }
        public static SoundEffect LevelCompleteSound { get; private set; }
        public static SoundEffect PauseSound { get; private set; }
        public static SoundEffect TurretFireSound { get; private set; }
        public static SoundEffect TurretLockOnSound { get; private set; }
        public static SoundEffect WindowBreakSound { get; private set; }

        public static MusicTrack TitleScreenMusic { get; private set; }
        public static MusicTrack Stage1Music { get; private set; }
        public static MusicTrack VictoryMusic { get; private set; }

        /// <summary>
        /// A single Random shared by every caller, so nothing builds its own.
        /// </summary>
        public static Random RNG { get; } = new Random();

        /// <summary>
        /// The spawnable prototypes, in the order of the level files' object indices.
        /// </summary>
        public static List<GameObject> GameObjects { get; private set; }

        /// <summary>
        /// Needs an IGraphicsDeviceService in the content manager's service provider. Without one
        /// the cast below yields null, and reading GraphicsDevice throws.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            GraphicsDevice graphicsDevice = ((IGraphicsDeviceService)content.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            // Reads a .png at run time, bypassing the content pipeline. For example, "player"
            // loads <root>/Textures/player.png.
            Func<string, Texture2D> texture = name => Texture2D.FromFile(graphicsDevice, Path.Combine(content.RootDirectory, "Textures", name + ".png"));
            // Unlike textures, sound names carry their own folder: "Sounds/jump" loads
            // <root>/Sounds/jump.wav.
            Func<string, SoundEffect> sound = name => SoundEffect.FromFile(Path.Combine(content.RootDirectory, name + ".wav"));
            // The name also becomes the Song's name, and the path is wrapped in a relative Uri.
            Func<string, Song> song = name => Song.FromUri(name, new Uri(Path.Combine(content.RootDirectory, name + ".ogg"), UriKind.Relative));

            TitleFont = content.Load<SpriteFont>("Fonts/TitleFont");
            GameUIFont = content.Load<SpriteFont>("Fonts/GameUIFont");
            EditorUIFont = content.Load<SpriteFont>("Fonts/EditorUIFont");

            // One white pixel. Since a sprite's colour is multiplied by the tint when drawn, white
            // lets any tint come through unchanged.
            SinglePixelTexture = new Texture2D(graphicsDevice, 1, 1);
            SinglePixelTexture.SetData(new[] { Color.White });
            Backgrounds = new List<Texture2D>();
            ForegroundTiles = new List<Sprite>();
            MidgroundTiles = new List<Sprite>();
            // Loads background0 to background3, and the same for each tile set, so a list's index
            // matches the number in its file name.
            for (int i = 0; i < 4; i++)
            {
                Backgrounds.Add(texture("background" + i));
                // The Texture2D from texture() enters the Sprite list through the implicit
                // conversion, which creates a Sprite with no SourceRect, so the whole texture is
                // drawn.
                ForegroundTiles.Add(texture("foreground" + i));
                MidgroundTiles.Add(texture("midground" + i));
            }
            // 5 rows by 6 columns, so each cell is a sixth of the width and a fifth of the height.
            // Frame n is row n / 6, column n % 6; for example, frame 7 is row 1, column 1.
            PlayerSpriteSheet = new SpriteSheet(texture("player"), 5, 6);
            // A 1 by 1 sheet, so cell [0, 0] covers the whole texture.
            GrapplePointSpriteSheet = new SpriteSheet(texture("grapplepoint"), 1, 1);

            DeathSound = sound("Sounds/death");
            GrappleSound = sound("Sounds/grapple");
            HurtSound = sound("Sounds/hurt");
            JumpSound = sound("Sounds/jump");
            LevelCompleteSound = sound("Sounds/levelcomplete");
            PauseSound = sound("Sounds/pause");
            TurretFireSound = sound("Sounds/turretfire");
            TurretLockOnSound = sound("Sounds/turretlockon");
            WindowBreakSound = sound("Sounds/windowbreak");

            // Each track loops once played, since MusicTrack.Play sets MediaPlayer.IsRepeating.
            TitleScreenMusic = new MusicTrack(song("Music/title"));
            Stage1Music = new MusicTrack(song("Music/stage1"));
            VictoryMusic = new MusicTrack(song("Music/victory"));

            // The index in this list is the n of "o<n>" in a level file, so entries are only ever
            // appended. A spawn is a Clone of its prototype, moved to its cell's lower-left corner.
            Sprite spike = texture("spike"), turret = texture("turret"), checkpoint = texture("checkpoint"), goal = texture("goal");
            // Used for both the player's size and its collider, which has a zero offset, so the
            // collider covers the player exactly.
            Vector2 playerSize = new Vector2(0.75f, 1.5f);
            // The text tile starts with no text and draws in GameUIFont, which is why the fonts
            // must be loaded first.
            TextTileGO textTile = new TextTileGO(0, Vector2.Zero, Vector2.One, Color.White, null, GameUIFont);
            // Which properties the editor offers; a level sets them as "[msg|Hello_there[drw|False".
            textTile.AccessibleIDs = new List<string> { "msg", "drw", "tle", "tscl" };
            // A grapple point can move back and forth along its rotation: "[ms|OnRails[pln|4[psp|0.03".
            GrapplePoint grapplePoint = new GrapplePoint(Vector2.Zero, GrapplePointSpriteSheet[0, 0], new Vector2(0.5f));
            grapplePoint.AccessibleIDs = new List<string> { "ms", "rot", "pln", "psp" };
            GameObjects = new List<GameObject>
            {
                /* 0 */ new Player(Vector2.Zero, playerSize, Color.White, new Collider(Vector2.Zero, playerSize, ColliderTag.Player, false), 1f, 0.3f),
                /* 1 */ new Spike(spike, Vector2.Zero, Vector2.One, Color.White),
                /* 2 */ grapplePoint,
                /* 3 */ new Checkpoint(checkpoint, Vector2.Zero, new Vector2(1f, 2f), Color.White),
                /* 4 */ new Goal(goal, Vector2.Zero, new Vector2(1f, 3f), Color.White),
                /* 5 */ new Turret(turret, texture("turretbarrel"), Vector2.Zero, Vector2.One, Color.White, new Collider(0f, 0f, 1f, 0.4f, ColliderTag.Surface, false), new Vector2(0f, -1f)),
                /* 6 */ new BreakableWindow(Vector2.Zero, 3, false),
                /* 7 */ new BreakableWindow(Vector2.Zero, 3, true),
                /* 8 */ textTile,
            };
        }
    }
}
