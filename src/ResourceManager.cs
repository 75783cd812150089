using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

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

        public static Random RNG { get; } = new Random();

        /// <summary>
        /// The spawnable prototypes, in the order of the level files' object indices.
        /// </summary>
        public static List<GameObject> GameObjects { get; private set; }

        public static void LoadContent(ContentManager content)
        {
            GraphicsDevice graphicsDevice = ((IGraphicsDeviceService)content.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            Func<string, Texture2D> texture = name => Texture2D.FromFile(graphicsDevice, Path.Combine(content.RootDirectory, "Textures", name + ".png"));
            Func<string, SoundEffect> sound = name => SoundEffect.FromFile(Path.Combine(content.RootDirectory, name + ".wav"));

            TitleFont = content.Load<SpriteFont>("Fonts/TitleFont");
            GameUIFont = content.Load<SpriteFont>("Fonts/GameUIFont");
            EditorUIFont = content.Load<SpriteFont>("Fonts/EditorUIFont");

            SinglePixelTexture = new Texture2D(graphicsDevice, 1, 1);
            SinglePixelTexture.SetData(new[] { Color.White });
            Backgrounds = new List<Texture2D>();
            ForegroundTiles = new List<Sprite>();
            MidgroundTiles = new List<Sprite>();
            for (int i = 0; i < 4; i++)
            {
                Backgrounds.Add(texture("background" + i));
                ForegroundTiles.Add(texture("foreground" + i));
                MidgroundTiles.Add(texture("midground" + i));
            }
            PlayerSpriteSheet = new SpriteSheet(texture("player"), 5, 6);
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

            TitleScreenMusic = new MusicTrack(sound("Music/title"));
            Stage1Music = new MusicTrack(sound("Music/stage1"));
            VictoryMusic = new MusicTrack(sound("Music/victory"));

            GameObjects = new List<GameObject>();
        }
    }
}
