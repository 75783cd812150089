/*
 * Runs the game as a state machine over GameState: main menu, options, level play, pause, level
 * complete, victory, the level editor and editor test play. A single current World is either
 * rebuilt or swapped by SetGameState, while NextLevel and TestLevel load a Level into it and look
 * up the spawned Player. Each Update first spends any freeze frames, then reads input, moves the
 * camera, and either advances a fade-out restart or runs the update for the current state. Draw
 * renders the world with per-state overlays. Completion times and no-damage flags are read from a
 * semicolon-separated score file in LoadContent and written back by LevelCompleteSequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Grappling_Game
{
    /// <summary>
    /// The constructor stores the first Game1 built in the static instance field; any later Game1
    /// disposes itself and leaves instance pointing at the first one.
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Only SetGameState assigns State, and it also rebuilds the world and the menus that
        /// belong to that state.
        /// </summary>
        public GameState State { get; private set; }
        /// <summary>
        /// The order of this array is the campaign order. OnStartClicked starts at index 0,
        /// NextLevel() moves to the following entry, and IsLastLevel treats the final entry as the
        /// end of a normal run.
        /// </summary>
        public readonly string[] Levels = new[] { "Old Warehouse", "Skyline", "Construction", "Detour", "Spike Dump", "Turret Towers", "Breaking Point" };
        /// <summary>
        /// Keyed by level ID. LoadContent fills it from the score file, and LevelCompleteSequence
        /// updates it and rewrites the whole file when an entry changes.
        /// </summary>
        public Dictionary<string, Scores> LevelScores { get; set; }
        public string ScoreFilePath { get; private set; }
        /// <summary>
        /// Stays true while Update is still using up the frames set by Freeze, because each of
        /// those frames returns before any game logic runs.
        /// </summary>
        public bool IsFrozen
        {
            get { return freezeTimer > 0; }
        }
        /// <summary>
        /// Set by OnStartClicked. OnContinueClicked uses it to choose between the Victory screen
        /// and continuing when the last level is cleared.
        /// </summary>
        public bool IsFullPlaythrough { get; set; }
        public string CurrentLevel { get { return level.LevelID; } }
        public bool IsLastLevel
        {
            get
            {
                // A playlist level is last when it ends the playlist. Any other level, even while a
                // playlist is chosen, is last when it is the final entry of Levels.
                if (Playlist != null && level.Location == LevelLocation.Playlist)
                {
                    return Playlist.LastLevel == level.LevelID;
                }
                return (level.LevelID == Levels[Levels.Length - 1]);
            }
        }
        /// <summary>
        /// When non-null, Start plays this sequence instead of Levels. Pressing Escape on any
        /// level-select level clears it.
        /// </summary>
        public LevelSequence Playlist { get; set; }
        public string[] CustomLevels
        {
            get
            {
                // The folder is scanned again each time this property is read, so newly saved
                // levels appear without restarting the game.
                string[] levels = Directory.GetFiles(@"Content/Levels/Custom Levels", "*.lvl");
                for (int i = 0; i < levels.Length; i++)
                {
                    string file = levels[i];
                    // Keeps the text between the last path delimiter and the last dot. For a path
                    // ending in "<delimiter>Bridge.lvl", with the delimiter at index p and the dot
                    // at d, the substring starts at p + 1 and is d - p - 1 characters long, giving
                    // "Bridge".
                    levels[i] = file.Substring(file.LastIndexOf(OSInfo.FilepathDelimiter) + 1, (file.LastIndexOf(".") - file.LastIndexOf(OSInfo.FilepathDelimiter)) - 1);
                }
                return levels;
            }
        }
        
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// The world that is updated and drawn each frame. It is replaced for the menu, options,
        /// victory and editor states, and cleared and reused by NextLevel.
        /// </summary>
        private World world;
        /// <summary>
        /// Holds the editor world while TestLevel runs play in a separate world, so that leaving
        /// test play can restore the editor with its state intact.
        /// </summary>
        private LevelEditor levelEditorWorld;
        /// <summary>
        /// The level now loaded. NextLevel and IsLastLevel read its LevelID, and the camera clamp
        /// reads its Width and Height.
        /// </summary>
        private Level level;
        /// <summary>
        /// Looked up again after every spawn or reset, because the level creates a new Player
        /// object each time.
        /// </summary>
        private Player player;
        /// <summary>
        /// When non-null, Update eases the camera toward this object every frame.
        /// </summary>
        private GameObject camTarget;

        public static Game1 instance;

        MusicTrack currentMusic;
        /// <summary>
        /// While true, Update skips all per-state logic and only advances the fade-out until the
        /// level is reset.
        /// </summary>
        private bool restarting;
        /// <summary>
        /// When set, the respawn point the player had before a restart is copied onto the newly
        /// spawned player.
        /// </summary>
        private bool keepCheckpoints;
        /// <summary>
        /// Passed to level.Reset when the fade-out finishes, so that a death respawns the player at
        /// the checkpoint.
        /// </summary>
        private bool respawnPlayerAtCheckpoint;

        Menu mainMenu;
        Menu pauseMenu;
        Menu optionsMenu;
        Menu levelCompleteMenu;
        List<UIText> levelCompleteText;
        Menu gameVictoryMenu;
        Menu lastLevelCompleteMenu;

        /// <summary>
        /// The same slider object sits in both the options menu and the pause menu. Each of those
        /// states calls SetValue so the slider shows the current music volume.
        /// </summary>
        private UISlider musicVolumeSlider;
        private bool audioMuted = false;

        /// <summary>
        /// The opacity change per frame for both fades. Going from 1 down to 0 or from 0 up to 1
        /// takes 15 frames (15 × 0.07 = 1.05), which is a quarter second at 60 fps.
        /// </summary>
        private float fadeSpeed = 0.07f;
        /// <summary>
        /// The alpha of the full-screen black rectangle drawn over the Game and LevelEditorTesting
        /// states. A value of 1 is fully black.
        /// </summary>
        private float fadeOpacity;
        private Fade fadeState;

        /// <summary>
        /// Created only by TestLevel. Shift + H toggles it during test play.
        /// </summary>
        UIText helpText;
        UIText collisionDrawModeText;

        /// <summary>
        /// The number of Update calls still to skip. Freeze sets it, and Update counts it down.
        /// </summary>
        int freezeTimer = 0;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // A fixed step of 1/60 s means Update runs at a steady rate. SetFrameRate changes this
            // step later, both for the debug shortcuts and for every state change.
            this.IsFixedTimeStep = true;
            this.TargetElapsedTime = TimeSpan.FromSeconds(1f / 60);

            if (instance == null)
            {
                instance = this;
            }
            else
            {
                this.Dispose();
                return;
            }
        }
        protected override void Initialize()
        {
            // Sizes the window to two thirds of the display. For example, 1920 × 1080 gives a 1280
            // × 720 back buffer.
            graphics.PreferredBackBufferWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width * 2 / 3;
            graphics.PreferredBackBufferHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height * 2 / 3;
            graphics.ApplyChanges();

            base.Initialize();
            Window.Title = "Grapple Gaiden";
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Must run before the menus are built, because they use its backgrounds, and the fonts
            // are used elsewhere.
            ResourceManager.LoadContent(Content);

            // The slider starts at the current music master volume, and clicking it goes through
            // OnSliderClicked.
            musicVolumeSlider = new UISlider("Music Volume", new OnButtonClick(OnSliderClicked), MusicTrack.MasterVolume);

            mainMenu = new Menu(ResourceManager.Backgrounds[2], MenuAlignment.Center, "Grapple Gaiden", new UIObject[] {
                    new MenuButton("Start", new OnButtonClick(OnStartClicked)),
                    new MenuButton("Options", new OnButtonClick(OnOptionsClicked)),
                    new MenuButton("Level Select", new OnButtonClick(OnLevelSelectClicked)),
                    new MenuButton("Level Editor", new OnButtonClick(OnLevelEditorClicked)),
                    new MenuButton("Quit", new OnButtonClick(OnQuitClicked))
                });
            optionsMenu = new Menu(ResourceManager.Backgrounds[2], MenuAlignment.Center, "Options", new UIObject[] {
                    new MenuButton("Toggle Mute", new OnButtonClick(OnMuteAudioClicked)),
                    musicVolumeSlider,
                    new MenuButton("Toggle Fullscreen", new OnButtonClick(OnToggleFullscreenClicked)),
                    new MenuButton("Main Menu", new OnButtonClick(OnMainMenuClicked))
                });
            // This menu has no background, so it draws on top of the frozen level behind a grey
            // wash.
            pauseMenu = new Menu(alignment: MenuAlignment.Left, heading: "Paused", items: new UIObject[] {
                    new MenuButton("Resume", new OnButtonClick(OnResumeClicked)),
                    new MenuButton("Restart", new OnButtonClick(OnRestartClicked)),
                    new MenuButton("Toggle Mute", new OnButtonClick(OnMuteAudioClicked)),
                    musicVolumeSlider,
                    new MenuButton("Toggle Fullscreen", new OnButtonClick(OnToggleFullscreenClicked)),
                    new MenuButton("Level Select", new OnButtonClick(OnLevelSelectClicked)),
                    new MenuButton("Main Menu", new OnButtonClick(OnMainMenuClicked))
                });
            levelCompleteMenu = new Menu(alignment: MenuAlignment.Left, heading: "Level Complete!", items: new UIObject[] {
                    new MenuButton("Continue", new OnButtonClick(OnContinueClicked)),
                    new MenuButton("Replay", new OnButtonClick(OnRestartClicked)),
                    new MenuButton("Main Menu", new OnButtonClick(OnMainMenuClicked))
                });
            levelCompleteText = new List<UIText>();
            gameVictoryMenu = new Menu(ResourceManager.Backgrounds[1], alignment: MenuAlignment.Center, heading: "Victory!", items: new UIObject[] {
                    new MenuButton("Main Menu", new OnButtonClick(OnMainMenuClicked)),
                    new MenuButton("Level Select", new OnButtonClick(OnLevelSelectClicked)),
                    new MenuButton("Play Again", new OnButtonClick(OnStartClicked))
                });

            // This menu matches the level-complete menu except that it has no Main Menu button.
            lastLevelCompleteMenu = new Menu(alignment: MenuAlignment.Left, heading: "Level Complete!", items: new UIObject[] {
                    new MenuButton("Continue", new OnButtonClick(OnContinueClicked)),
                    new MenuButton("Replay", new OnButtonClick(OnRestartClicked)),
                });

            // Builds the first world and shows the main menu. It has to follow the menu
            // construction because the Menu state adds mainMenu.
            SetGameState(GameState.Menu);

            LevelScores = new Dictionary<string, Scores>();
            ScoreFilePath = "Content" + OSInfo.FilepathDelimiter + "scores.sav";
            // Each line of the score file is "levelID;seconds;noDamage", split on ';'.
            // LevelCompleteSequence writes the same shape back. The two values are the last two
            // fields, so a level ID may itself contain ';'. A line with fewer than two fields, or
            // with an unparsable number or bool, throws here. A duplicate level ID also throws,
            // because Add rejects repeated keys.
            if (File.Exists(ScoreFilePath))
            {
                StreamReader sr = new StreamReader(File.OpenRead(ScoreFilePath));
                string line = null;
                while ((line = sr.ReadLine()) != null)
                {
                    string[] split = line.Split(';');
                    Scores score = new Scores(Convert.ToDouble(split[split.Length - 2]), Convert.ToBoolean(split[split.Length - 1]));
                    // Rejoins every field except the last two to rebuild the key. For example,
                    // "A;B;12.5;True" splits into four fields, giving the key "A;B" and
                    // Scores(12.5, true).
                    LevelScores.Add(string.Join(";", split, 0, split.Length - 2), score);
                }
                sr.Close();
            }
            else
            {
                // File.Create returns an open stream, which is closed right away so the later
                // rewrite in LevelCompleteSequence can open the file.
                File.Create(ScoreFilePath).Close();
            }
        }

        protected override void UnloadContent()
        {
        }

        private void OnToggleFullscreenClicked(UIButton button)
        {
            graphics.ToggleFullScreen();
        }
        private void OnOptionsClicked(UIButton button)
        {
            SetGameState(GameState.Options);
        }
        /// <summary>
        /// Switches the sound effect master volume between 0 and 1 and tints the clicked button red
        /// while sound is muted.
        /// </summary>
        private void OnMuteAudioClicked(UIButton button)
        {
            if (audioMuted)
            {
                audioMuted = false;
                SoundEffect.MasterVolume = 1;
                button.ColorTint = Color.White;
            }
            else
            {
                audioMuted = true;
                SoundEffect.MasterVolume = 0;
                button.ColorTint = Color.Red;
            }
        }
        /// <summary>
        /// Acts only when the clicked part is a UISliderButton. The volume it returns becomes the
        /// music master volume, and any slider change also unmutes sound effects.
        /// </summary>
        private void OnSliderClicked(UIButton button)
        {
            if (button is UISliderButton)
            {
                var sliderButton = (UISliderButton)button;
                MusicTrack.MasterVolume = sliderButton.ChangeVolume();
                audioMuted = false;
                SoundEffect.MasterVolume = 1;
            }
        }
        private void OnQuitClicked(UIButton button)
        {
            Exit();
        }
        private void OnLevelEditorClicked(UIButton button)
        {
            SetGameState(GameState.LevelEditor);
        }
        public void TestLevel()
        {
            // The cast requires the current world to be a LevelEditor, since this method is meant
            // to be called from inside the editor. The editor world is kept so the LevelEditor
            // state can restore it after testing.
            levelEditorWorld = (LevelEditor)world;
            level = levelEditorWorld.Level;
            // Test play runs in a fresh world with the same physics settings as the menu worlds,
            // while the editor's own world is left as it is.
            world = new World(this, 64, new PhysicsManager(new Vector2(0f, -0.01f)), new Vector2(5, 5), 0.4f);
            // Same order as in NextLevel: the level is added to the world first, then its
            // colliders and objects are created.
            world.Add(level);
            level.GenerateColliders();
            level.SpawnGameObjects();
            world.DrawTimer = true;
            // The player must be found before SetGameState, because the LevelEditorTesting branch
            // snaps the camera onto it.
            player = world.FindObjectOfType<Player>();
            SetGameState(GameState.LevelEditorTesting);

            world.Add(new UIText("Shift + H: Show/Hide command help", ResourceManager.EditorUIFont, 20, 55, Color.White, new Shadow(1, Color.Black)));
            // Placed one font line below the "Shift + H" hint so the two texts stack without
            // overlapping.
            helpText = new UIText("Shift + R: Restart\nAlt + Shift + R: Restart from checkpoint\nShift + P: Set checkpoint here\nShift + I: Toggle invincibility\nShift + C: Change collision draw mode\nShift + Y: Toggle raycast hit points\nShift + G: Toggle grid\nShift + 1-6: Set framerate", ResourceManager.EditorUIFont, 20, 55 + ResourceManager.EditorUIFont.LineSpacing, Color.White, new Shadow(1, Color.Black));
            world.Add(helpText);
            // The help list starts hidden, and only the one-line hint shows until Shift + H is
            // pressed.
            helpText.IsActive = false;

            // Test play starts fully black and fades in over the following frames.
            fadeOpacity = 1;
            fadeState = Fade.In;
        }
        private void OnStartClicked(UIButton button)
        {
            IsFullPlaythrough = true;
            if (Playlist == null)
            {
                NextLevel(Levels[0]);
            }
            else
            {
                // A playlist run loads its first level with the Playlist location, which
                // IsLastLevel checks against the playlist's last level.
                NextLevel(Playlist.FirstLevel, LevelLocation.Playlist);
            }
        }
        public void OnMainMenuClicked(UIButton button)
        {
            SetGameState(GameState.Menu);
        }
        private void OnResumeClicked(UIButton button)
        {
            SetGameState(GameState.Game);
            ResourceManager.PauseSound.Play();
            // Starts again the level timer that entering the Pause state stopped.
            world.LevelTimer.Start();
        }
        private void OnLevelSelectClicked(UIButton button)
        {
            // From the pause or victory screens, this returns to the select level that matches the
            // kind of level last played. From the main menu it always goes to the normal level
            // select.
            if (State == GameState.Pause || State == GameState.Victory)
            {
                switch (level.Location)
                {
                    case LevelLocation.Custom:
                        NextLevel("custom-level-select");
                        break;
                    case LevelLocation.Playlist:
                        // Calls Playlist.SetOrder just before loading the playlist level select.
                        Playlist.SetOrder();
                        NextLevel("playlist-level-select");
                        break;
                    case LevelLocation.Normal:
                        NextLevel("level-select");
                        break;
                }
                return;
            }
            NextLevel("level-select");
        }
        /// <summary>
        /// A custom level always returns to the custom level select. Clearing the last level of a
        /// full run shows Victory. Otherwise the game moves on, and for a normal run on its last
        /// level NextLevel() resolves to "level-select".
        /// </summary>
        private void OnContinueClicked(UIButton button)
        {
            switch (level.Location)
            {
                case LevelLocation.Custom:
                    NextLevel("custom-level-select");
                    break;
                case LevelLocation.Playlist:
                    if (IsLastLevel)
                    {
                        if (IsFullPlaythrough)
                        {
                            SetGameState(GameState.Victory);
                        }
                        else
                        {
                            Playlist.NextLevel();
                        }
                    }
                    else
                    {
                        Playlist.NextLevel();
                    }
                    break;
                case LevelLocation.Normal:
                    if (IsLastLevel)
                    {
                        if (IsFullPlaythrough)
                        {
                            SetGameState(GameState.Victory);
                        }
                        else
                        {
                            NextLevel();
                        }
                    }
                    else
                    {
                        NextLevel();
                    }
                    break;
            }
        }
        private void OnRestartClicked(UIButton button)
        {
            // Switching to Game first hides the pause and complete menus. The timer and the
            // Flawless flag are reset before the fade-out restart begins.
            SetGameState(GameState.Game);
            ResourceManager.PauseSound.Play();
            world.LevelTimer.Restart();
            world.Flawless = true;
            RestartLevel();
        }
        public void NextLevel(string levelName = null, LevelLocation location = LevelLocation.Normal)
        {
            // With no name given, the next level comes from Levels. For example, if the current ID
            // is at index 1, the level at index 2 is loaded, and the last level leads to
            // "level-select".
            if (levelName == null)
            {
                if (IsLastLevel)
                {
                    levelName = "level-select";
                }
                else
                {
                    for (int i = 0; i < Levels.Length; i++)
                    {
                        if (Levels[i] == (level.LevelID))
                        {
                            levelName = (Levels[i + 1]);
                            break;
                        }
                    }
                }
            }
            level = new Level(levelName, location);
            // The current world is cleared and reused, not rebuilt, so every earlier object,
            // including any menu, is removed before the new level is added.
            world.ClearAll();
            world.Add(level);
            level.GenerateColliders();
            level.SpawnGameObjects();
            world.DrawTimer = false;
            // The three select levels get their grapple points and title music and have no timer.
            // Any other level shows the timer and restarts it.
            if (levelName.Equals("custom-level-select"))
            {
                level.AddCustomLevelGrapplePoints();
                SetMusic(ResourceManager.TitleScreenMusic);
            }
            else if (levelName.Equals("level-select"))
            {
                level.AddLevelGrapplePoints();
                SetMusic(ResourceManager.TitleScreenMusic);
            }
            else if (levelName.Equals("playlist-level-select"))
            {
                level.AddPlaylistGrapplePoints();
                SetMusic(ResourceManager.TitleScreenMusic);
            }
            else
            {
                world.DrawTimer = true;
                world.LevelTimer.Restart();
            }
            // The player must be looked up before SetGameState, because the Game branch focuses
            // the camera on it and picks music from level.LevelID.
            player = world.FindObjectOfType<Player>();
            SetGameState(GameState.Game);

            fadeOpacity = 1;
            fadeState = Fade.In;
        }
        /// <summary>
        /// Sets the count rather than adding to it, so a new call replaces whatever freeze remains.
        /// Freeze(3) skips the next three Update calls.
        /// </summary>
        public void Freeze(int frames = 1)
        {
            if (frames <= 0)
            {
                throw new ArgumentException("Can't freeze for 0 or fewer frames!");
            }
            freezeTimer = frames;
        }
        /// <summary>
        /// With lerp left true, this only stores the target for Update to ease toward, and a null
        /// target stops following. With lerp false, the camera snaps to the target at once.
        /// </summary>
        public void SetCamFocus(GameObject targetObject, bool lerp = true)
        {
            camTarget = targetObject;
            if (!lerp && targetObject != null)
            {
                world.Focus = new Vector2(camTarget.Rect.Center.X, camTarget.Rect.Center.Y + 0.75f);
                // Keeps the focus at least half a viewport, in world units, from every level edge.
                // For example, if half the screen width is 10 units and the level is 50 wide, X is
                // held between 10 and 40.
                world.Focus = new Vector2(MathHelper.Clamp(world.Focus.X, world.ViewportToWorldScale(GraphicsDevice.Viewport.Width / 2f), level.Width - world.ViewportToWorldScale(GraphicsDevice.Viewport.Width / 2f)), MathHelper.Clamp(world.Focus.Y, world.ViewportToWorldScale(GraphicsDevice.Viewport.Height / 2f), level.Height - world.ViewportToWorldScale(GraphicsDevice.Viewport.Height / 2f)));
            }
        }
        /// <summary>
        /// For example, 30 sets a step of 1/30 s per Update. SetGameState resets the rate to 60, so
        /// a debug rate lasts only until the next state change.
        /// </summary>
        private void SetFrameRate(int fps)
        {
            TargetElapsedTime = TimeSpan.FromSeconds(1.0 / fps);
        }
        private void SetMusic(MusicTrack musicTrack)
        {
            // Asking for the track already selected does nothing, so states that request the same
            // music don't restart it.
            if (musicTrack == currentMusic)
            {
                return;
            }
            if (currentMusic != null)
            {
                currentMusic.Stop();
            }
            currentMusic = musicTrack;
            currentMusic.Play();
        }
        public void SetGameState(GameState state)
        {
            // The previous state is read before State changes, so the editor branches can tell
            // whether they are returning from test play.
            GameState prevState = State;
            // Every transition resets the frame rate and drops the camera target. Branches that
            // need the camera set it again with SetCamFocus.
            SetFrameRate(60);
            SetCamFocus(null);
            State = state;
            switch (state)
            {
                case GameState.Menu:
                    // The menu, options and victory states each discard the current world and
                    // build a new one that holds only their menu.
                    world = new World(this, 64, new PhysicsManager(new Vector2(0f, -0.01f)), new Vector2(5, 5), 0.4f);
                    world.Add(mainMenu);
                    SetMusic(ResourceManager.TitleScreenMusic);
                    break;
                case GameState.Options:
                    world = new World(this, 64, new PhysicsManager(new Vector2(0f, -0.01f)), new Vector2(5, 5), 0.4f);
                    world.Add(optionsMenu);
                    musicVolumeSlider.SetValue(MusicTrack.MasterVolume);
                    break;
                case GameState.LevelEditor:
                    if (prevState == GameState.LevelEditorTesting)
                    {
                        // Leaving test play restores the saved editor world, centres it on where
                        // the test player stood, and points the level's ParentWorld back at the
                        // editor.
                        world = levelEditorWorld;
                        world.Focus = player.Position;
                        ((LevelEditor)world).Level.ParentWorld = world;
                    }
                    else
                    {
                        world = new LevelEditor(this, 64, new PhysicsManager(new Vector2(0f, -0.5f)));
                    }
                    if (currentMusic != null)
                    {
                        currentMusic.Stop();
                        currentMusic = null;
                    }
                    break;
                case GameState.Game:
                case GameState.LevelEditorTesting:
                    // Make sure the level complete menu and pause menu are disabled and present in the world when it ends
                    world.Add(pauseMenu);
                    world.Add(levelCompleteMenu);
                    if (levelCompleteText.Count > 0)
                    {
                        foreach (UIText text in levelCompleteText)
                        {
                            text.IsActive = false;
                        }
                    }
                    world.Add(lastLevelCompleteMenu);
                    pauseMenu.IsActive = false;
                    levelCompleteMenu.IsActive = false;
                    lastLevelCompleteMenu.IsActive = false;
                    SetCamFocus(player, false);
                    // Stage music is (re)started unless it is already playing. The three select
                    // levels keep their title music.
                    if (currentMusic != ResourceManager.Stage1Music || !currentMusic.IsPlaying)
                    {
                        if (!level.LevelID.Equals("level-select") && !level.LevelID.Equals("custom-level-select") && !level.LevelID.Equals("playlist-level-select"))
                        {
                            SetMusic(ResourceManager.Stage1Music);
                        }
                    }
                    break;
                case GameState.LevelComplete:
                    if (prevState == GameState.LevelEditorTesting)
                    {
                        // This local shadows the level field and takes the tested level from the
                        // test world before that world is replaced.
                        Level level = world.FindObjectOfType<Level>();
                        // The inner call sees LevelComplete as its previous state, so it builds an
                        // empty editor and stops the music. The line after it then replaces that
                        // world with an editor built around the tested level, and State ends as
                        // LevelEditor.
                        SetGameState(GameState.LevelEditor);
                        world = new LevelEditor(this, 64, new PhysicsManager(new Vector2(0f, -0.5f)), level);
                        world.Focus = player.Position;
                    }
                    else
                    {
                        // Scores are saved and the completion texts added before the menu appears.
                        // This state's update then runs only the menu, leaving the level frozen
                        // underneath.
                        LevelCompleteSequence();
                        levelCompleteMenu.IsActive = true;
                    }
                    break;
                case GameState.Pause:
                    pauseMenu.IsActive = true;
                    // Stopping the timer keeps paused time out of the completion time.
                    // OnResumeClicked starts it again.
                    world.LevelTimer.Stop();
                    musicVolumeSlider.SetValue(MusicTrack.MasterVolume);
                    break;
                case GameState.Victory:
                    // Victory gets a fresh world that holds only its menu, together with the
                    // victory music.
                    world = new World(this, 64, new PhysicsManager(new Vector2(0f, -0.01f)), new Vector2(5, 5), 0.4f);
                    world.Add(gameVictoryMenu);
                    SetMusic(ResourceManager.VictoryMusic);
                    break;
                case GameState.LastLevelComplete:
                    if (prevState == GameState.LevelEditorTesting)
                    {
                        Level level = world.FindObjectOfType<Level>();
                        SetGameState(GameState.LevelEditor);
                        world = new LevelEditor(this, 64, new PhysicsManager(new Vector2(0f, -0.5f)), level);
                        world.Focus = player.Position;
                    }
                    else
                    {
                        LevelCompleteSequence();
                        lastLevelCompleteMenu.IsActive = true;
                    }
                    break;
            }
        }
        /// <summary>
        /// Only arms the restart and starts a fade to black. Update performs the actual level.Reset
        /// after about 15 frames, once the opacity reaches 1.
        /// </summary>
        public void RestartLevel(bool respawnPlayerAtCheckpoint = false, bool keepCheckpoint = false)
        {
            restarting = true;
            this.respawnPlayerAtCheckpoint = respawnPlayerAtCheckpoint;
            keepCheckpoints = keepCheckpoint;
            fadeOpacity = 0;
            fadeState = Fade.Out;
        }
        /// <summary>
        /// Resets the level immediately with no fade-out. It only fades back in and, unlike the
        /// restart path in Update, does not reapply a kept respawn point.
        /// </summary>
        public void ResetLevel()
        {
            level.Reset(respawnPlayerAtCheckpoint);
            world.LevelTimer.Start();
            player = world.FindObjectOfType<Player>();
            restarting = false;
            SetCamFocus(player, false);
            fadeOpacity = 1;
            fadeState = Fade.In;
        }
        protected override void Update(GameTime gameTime)
        {
            // A frozen frame skips input, physics and drawing updates, as well as the base Update
            // call.
            if (freezeTimer > 0)
            {
                freezeTimer--;
                return;
            }

            // Layers, input, early world updates and resize handling run every frame before the
            // camera and the state logic.
            Layers.ResetLayers();
            InputManager.Update();
            world.EarlyUpdate();
            world.CheckForResize();

            if (currentMusic != null)
            {
                currentMusic.Update();
            }

            if (camTarget != null)
            {
                // Each frame covers 60% of the remaining distance to the target. For example, a
                // focus of 0 with a target of 10 moves to 6, then 8.4, then 9.36.
                world.Focus = new Vector2(MathHelper.Lerp(world.Focus.X, camTarget.Rect.Center.X, 0.6f), MathHelper.Lerp(world.Focus.Y, camTarget.Rect.Center.Y + 0.75f, 0.6f));
                world.Focus = new Vector2(MathHelper.Clamp(world.Focus.X, world.ViewportToWorldScale(GraphicsDevice.Viewport.Width / 2f), level.Width - world.ViewportToWorldScale(GraphicsDevice.Viewport.Width / 2f)), MathHelper.Clamp(world.Focus.Y, world.ViewportToWorldScale(GraphicsDevice.Viewport.Height / 2f), level.Height - world.ViewportToWorldScale(GraphicsDevice.Viewport.Height / 2f)));
            }

            // While restarting, no state update runs, so the scene stays still behind the fade.
            // The camera above keeps following.
            if (restarting)
            {
                if (fadeState == Fade.Out)
                {
                    fadeOpacity += fadeSpeed;
                    if (fadeOpacity >= 1)
                    {
                        level.Reset(respawnPlayerAtCheckpoint);
                        world.LevelTimer.Start();
                        // The old player's respawn point is read before the lookup replaces the
                        // player field, so a kept checkpoint survives the reset.
                        Vector2 respawnPoint = player.RespawnPoint;
                        player = world.FindObjectOfType<Player>();
                        SetCamFocus(player, false);
                        restarting = false;
                        if (keepCheckpoints)
                        {
                            player.SetRespawnPoint(respawnPoint);
                        }
                        keepCheckpoints = false;
                        fadeOpacity = 1;
                        fadeState = Fade.In;
                    }
                }
            }
            else
            {
                switch (State)
                {
                    case GameState.Menu:
                        world.Update();
                        break;
                    case GameState.Options:
                        world.Update();
                        break;
                    case GameState.Game:
                    case GameState.LevelEditorTesting:
                        // The fade-in only moves forward in these two states. It stops at
                        // Fade.None once the opacity drops to 0 or below.
                        if (fadeState == Fade.In)
                        {
                            fadeOpacity -= fadeSpeed;
                            if (fadeOpacity <= 0)
                            {
                                fadeState = Fade.None;
                            }
                        }
                        // Escape has three outcomes: in test play it returns to the editor, on a
                        // select level it clears the playlist and goes to the main menu, and
                        // elsewhere it pauses unless the player has reached the level's end.
                        if (InputManager.GetKeyDown(Keys.Escape))
                        {
                            if (State == GameState.LevelEditorTesting)
                            {
                                SetGameState(GameState.LevelEditor);
                                ResourceManager.PauseSound.Play();
                                break;
                            } 
                            else if (level.LevelID.Equals("level-select") || level.LevelID.Equals("custom-level-select") || level.LevelID.Equals("playlist-level-select"))
                            {
                                Playlist = null;
                                SetGameState(GameState.Menu);
                                break;
                            }
                            else
                            {
                                if (player.playerState != PlayerState.LevelEnd)
                                {
                                    SetGameState(GameState.Pause);
                                    ResourceManager.PauseSound.Play();
                                }
                                break;
                            }
                        }

                        // A player marked inactive counts as a death and triggers a faded restart
                        // from the checkpoint.
                        if (!player.IsActive)
                        {
                            ResourceManager.DeathSound.Play();
                            RestartLevel(true);
                            break;
                        }

                        if (State == GameState.LevelEditorTesting)
                        {
                            // Debug mode keyboard shortcuts
                            if (InputManager.IsShiftPressed())
                            {
                                // Timer does not count during debug mode
                                if (world.LevelTimer.IsRunning)
                                {
                                    world.LevelTimer.Stop();
                                }
                                if (InputManager.GetKeyDown(Keys.R))
                                {
                                    if (InputManager.GetKey(Keys.LeftAlt))
                                    {
                                        RestartLevel(true, true);
                                    }
                                    else
                                    {
                                        RestartLevel();
                                    }
                                }
                                else if (InputManager.GetKeyDown(Keys.C))
                                {
                                    // Steps through the draw modes and wraps when the integer
                                    // value passes the last index. For example, with four modes, a
                                    // value of 4 becomes DontDraw.
                                    world.DrawCollisions++;
                                    if ((int)world.DrawCollisions > Enum.GetValues(typeof(CollisionDebugDrawMode)).Length - 1)
                                    {
                                        world.DrawCollisions = CollisionDebugDrawMode.DontDraw;
                                    }

                                    if (collisionDrawModeText != null)
                                    {
                                        // Only one mode label exists at a time, because the
                                        // previous label is removed before a new one is added.
                                        collisionDrawModeText.Destroy();
                                    }
                                    // The labels stack up from the bottom of the screen: the mode
                                    // label sits one line up, the respawn message two lines up and
                                    // the invulnerability message three lines up.
                                    collisionDrawModeText = new UIText("Collision Draw Mode: " + Utility.FormatCamelCaseWithSpaces(world.DrawCollisions.ToString()), ResourceManager.EditorUIFont, 20, world.ViewportHeight - ResourceManager.EditorUIFont.LineSpacing - 5, Color.White, new Shadow(1, Color.Black));
                                    world.Add(collisionDrawModeText);
                                    collisionDrawModeText.Destroy(3 * 60);
                                }
                                else if (InputManager.GetKeyDown(Keys.Y))
                                {
                                    if (world.DrawRaycastHits) world.DrawRaycastHits = false;
                                    else world.DrawRaycastHits = true;
                                }
                                else if (InputManager.GetKeyDown(Keys.G))
                                {
                                    if (world.DrawWorldGrid) world.DrawWorldGrid = false;
                                    else world.DrawWorldGrid = true;
                                }
                                else if (InputManager.GetKeyDown(Keys.H))
                                {
                                    helpText.IsActive = !helpText.IsActive;
                                }
                                else if (InputManager.GetKeyDown(Keys.P))
                                {
                                    player.SetRespawnPoint(player.Position);
                                    UIText respawnPointSetText = new UIText("Respawn point set", ResourceManager.EditorUIFont, 20, world.ViewportHeight - ResourceManager.EditorUIFont.LineSpacing * 2 - 5, Color.White, new Shadow(1, Color.Black));
                                    world.Add(respawnPointSetText);
                                    respawnPointSetText.Destroy(3 * 60);
                                }
                                else if (InputManager.GetKeyDown(Keys.I))
                                {
                                    player.SetInvulnerable(!player.Invulnerable);
                                    UIText invulnerableToggledText = new UIText("Invulnerable: " + player.Invulnerable, ResourceManager.EditorUIFont, 20, world.ViewportHeight - ResourceManager.EditorUIFont.LineSpacing * 3 - 5, Color.White, new Shadow(1, Color.Black));
                                    world.Add(invulnerableToggledText);
                                    invulnerableToggledText.Destroy(3 * 60);
                                }
                                else if (InputManager.GetKeyDown(Keys.D6))
                                {
                                    SetFrameRate(60);
                                }
                                else if (InputManager.GetKeyDown(Keys.D5))
                                {
                                    SetFrameRate(50);
                                }
                                else if (InputManager.GetKeyDown(Keys.D4))
                                {
                                    SetFrameRate(40);
                                }
                                else if (InputManager.GetKeyDown(Keys.D3))
                                {
                                    SetFrameRate(30);
                                }
                                else if (InputManager.GetKeyDown(Keys.D2))
                                {
                                    SetFrameRate(20);
                                }
                                else if (InputManager.GetKeyDown(Keys.D1))
                                {
                                    SetFrameRate(10);
                                }
                                break;
                            }

                            // Once Shift is released, the timer that the shortcut branch stopped
                            // starts again before the world updates.
                            if (!world.LevelTimer.IsRunning)
                            {
                                world.LevelTimer.Start();
                            }
                            world.Update();
                        }
                        else
                        {
                            world.Update();
                        }
                        break;
                    case GameState.Pause:
                        // Only the pause menu updates here, so the world stays frozen until Resume
                        // or Escape.
                        pauseMenu.Update();
                        if (InputManager.GetKeyDown(Keys.Escape))
                        {
                            OnResumeClicked(null);
                        }
                        break;
                    case GameState.LevelComplete:
                        levelCompleteMenu.Update();
                        break;
                    case GameState.LevelEditor:
                        world.Update();
                        break;
                    case GameState.Victory:
                        gameVictoryMenu.Update();
                        break;
                    case GameState.LastLevelComplete:
                        lastLevelCompleteMenu.Update();
                        break;
                }
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CadetBlue);
            // FrontToBack sorting orders sprites by their layer depth, so the Layers value passed
            // to each draw call decides what appears on top, not the order of the calls.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);

            switch (State)
            {
                case GameState.Menu:
                    world.Draw(spriteBatch);
                    break;
                case GameState.Options:
                    world.Draw(spriteBatch);
                    break;
                case GameState.Game:
                case GameState.LevelEditorTesting:
                    world.Draw(spriteBatch);
                    // The fade rectangle covers the whole screen at fadeOpacity strength and uses
                    // a high debug layer so it covers the level.
                    world.DrawRectFilled(spriteBatch, Space.Screen, new FloatRect(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.Black * fadeOpacity, Layers.Debug2);
                    break;
                case GameState.LevelComplete:
                    world.Draw(spriteBatch);
                    // The level stays visible under a 75% dark cyan wash at the UI layer, and the
                    // menu is drawn on top.
                    world.DrawRectFilled(spriteBatch, Space.Screen, Vector2.Zero, new Vector2(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), new Color(Color.DarkCyan, 0.75f), Layers.UI);
                    levelCompleteMenu.Draw(spriteBatch);
                    break;
                case GameState.Pause:
                    world.Draw(spriteBatch);
                    world.DrawRectFilled(spriteBatch, Space.Screen, Vector2.Zero, new Vector2(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), new Color(Color.Gray, 0.5f), Layers.UI);
                    pauseMenu.Draw(spriteBatch);
                    break;
                case GameState.LevelEditor:
                    world.Draw(spriteBatch);
                    break;
                case GameState.Victory:
                    world.Draw(spriteBatch);
                    break;
                case GameState.LastLevelComplete:
                    world.Draw(spriteBatch);
                    world.DrawRectFilled(spriteBatch, Space.Screen, Vector2.Zero, new Vector2(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), new Color(Color.DarkCyan, 0.75f), Layers.UI);
                    lastLevelCompleteMenu.Draw(spriteBatch);
                    break;
            }

            // Mouse cursor
            // Add a turquoise border around the cursor by drawing it slightly bigger first
            world.DrawPoint(spriteBatch, Space.Screen, InputManager.GetMousePosition(), 7, Color.Turquoise, Layers.Debug2);
            world.DrawPoint(spriteBatch, Space.Screen, InputManager.GetMousePosition(), 5, Color.White, Layers.Debug2);

            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Compares this run with the stored scores for the level, saves them if they changed, and
        /// builds the texts for the completion screen. It relies on level and world still holding
        /// the level just completed.
        /// </summary>
        private void LevelCompleteSequence()
        {
            string levelID = level.LevelID;
            Scores scores;
            double previousRecordTime;
            // The label becomes "Previous Best" when this run beats the stored time, so the best
            // line shows the record that was just replaced.
            string recordName = "Best";
            bool updateScoreFile = false;
            if (LevelScores.ContainsKey(levelID))
            {
                scores = LevelScores[levelID];
                previousRecordTime = scores.Time;
                // If this is a record time, replace the previous best time
                if (world.LevelTimer.Elapsed.TotalSeconds < previousRecordTime)
                {
                    scores.Time = world.LevelTimer.Elapsed.TotalSeconds;
                    recordName = "Previous " + recordName;
                    updateScoreFile = true;
                }
                // If player got a flawless run, victory!
                if (world.Flawless)
                {
                    // The no-damage flag only changes from false to true and never goes back.
                    if (!scores.NoDamage)
                    {
                        scores.NoDamage = true;
                        updateScoreFile = true;
                    }
                }
                LevelScores[levelID] = scores;
            }
            else
            {
                scores = new Scores(world.LevelTimer.Elapsed.TotalSeconds, world.Flawless);
                // On a first clear, the previous record equals this run's time, so the best line
                // repeats the current time.
                previousRecordTime = scores.Time;
                LevelScores.Add(levelID, scores);
                updateScoreFile = true;
            }
            // If any scores have changed, rewrite file
            if (updateScoreFile)
            {
                // File.Create truncates the file, so the whole dictionary is written back in the
                // same "key;" + Scores.ToString() form that LoadContent reads.
                StreamWriter writer = new StreamWriter(File.Create(ScoreFilePath));
                foreach (KeyValuePair<string, Scores> entry in LevelScores)
                {
                    writer.WriteLine(entry.Key + ";" + entry.Value.ToString());
                }
                writer.Close();
            }

            // The list is rebuilt for every completion, and the Game state deactivates the old
            // texts the next time a level starts.
            levelCompleteText.Clear();

            // New record
            if (world.LevelTimer.Elapsed.TotalSeconds == scores.Time)
            {
                levelCompleteText.Add(new UIText("New Record", ResourceManager.GameUIFont, 30, 400, Color.Yellow));
            }
            // No damage taken
            if (world.Flawless)
            {
                levelCompleteText.Add(new UIText("Flawless", ResourceManager.GameUIFont, 30, 520, Color.Yellow));
            }
            // Level time
            levelCompleteText.Add(new UIText(string.Format("Time: {0:mm\\:ss\\.ff}", world.LevelTimer.Elapsed), ResourceManager.GameUIFont, 30, 440, Color.White));
            // Best time
            levelCompleteText.Add(new UIText(string.Format("{0}: {1:mm\\:ss\\.ff}", recordName, TimeSpan.FromSeconds(previousRecordTime)), ResourceManager.GameUIFont, 30, 480, Color.White));

            // The texts sit at y = 400, 440, 480 and 520, so on screen they read New Record, Time,
            // Best, Flawless, whatever the order they were added in.
            foreach (UIText text in levelCompleteText)
            {
                world.Add(text);
            }
        }
    }
}
