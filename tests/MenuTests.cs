/*
 * Checks the game's start-up state, menu navigation, the mute toggle and the score line format,
 * all on the shared game from GameFixture. Buttons are pressed through fixture.Click by handler
 * name. The mute and score tests undo their changes in finally blocks, so later tests keep normal
 * sound and the real score file.
 */
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Grappling_Game.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        private readonly GameFixture fixture;

        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void StartsInTheMainMenuWithResourcesLoaded()
        {
            // StartState is the state the fixture recorded when the game started, before any test
            // clicked anything.
            Assert.Equal(GameState.Menu, fixture.StartState);
            Assert.NotNull(ResourceManager.TitleFont);
            Assert.NotNull(ResourceManager.Stage1Music);
            Assert.NotEmpty(ResourceManager.Backgrounds);
        }

        [Fact]
        public void OptionsAndMainMenuButtonsChangeState()
        {
            fixture.Click("OnOptionsClicked");
            Assert.Equal(GameState.Options, fixture.Game.State);
            // A frame runs between the two clicks, so the options screen is updated once before
            // Main Menu is pressed.
            fixture.Game.RunOneFrame();
            fixture.Click("OnMainMenuClicked");
            Assert.Equal(GameState.Menu, fixture.Game.State);
        }

        [Fact]
        public void ToggleMuteSilencesSoundEffectsButNotTheMusic()
        {
            fixture.Click("OnMainMenuClicked");
            MenuButton mute = new MenuButton("Toggle Mute", null);
            // The same button is passed to both clicks; the second click in finally toggles mute
            // back.
            fixture.Click("OnMuteAudioClicked", mute);
            try
            {
                fixture.Game.RunOneFrame();
                // Muting sets the sound-effect master volume to 0 while the title music keeps
                // playing, unmuted, at MusicTrack.MasterVolume.
                Assert.Equal(0f, SoundEffect.MasterVolume);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal("Music/title", MediaPlayer.Queue.ActiveSong.Name);
                Assert.False(MediaPlayer.IsMuted);
                Assert.Equal(MusicTrack.MasterVolume, MediaPlayer.Volume);
            }
            finally
            {
                fixture.Click("OnMuteAudioClicked", mute);
            }
        }

        [Fact]
        public void ScoreLineRoundTripsThroughTheScoreFileFormat()
        {
            Scores scores = new Scores(83.5, true);
            // The line splits into three fields: name, time and a flag, here "Skyline", 83.5 and
            // true.
            string[] split = ("Skyline;" + scores.ToString()).Split(';');
            Assert.Equal(3, split.Length);
            Assert.Equal(83.5, System.Convert.ToDouble(split[1]));
            Assert.True(System.Convert.ToBoolean(split[2]));

            // A custom level's name may hold ';', and the game still starts.
            Game1 game = fixture.Game;
            string saved = File.ReadAllText(game.ScoreFilePath);
            var levelScores = game.LevelScores;
            try
            {
                // The line "Semi;colon;" followed by the scores must load under the key
                // "Semi;colon", so the name is all that comes before the last two fields.
                // LoadContent is non-public, hence the reflection call.
                File.WriteAllText(game.ScoreFilePath, "Semi;colon;" + scores + "\n");
                typeof(Game1).GetMethod("LoadContent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(game, null);
                Assert.Equal(83.5, game.LevelScores["Semi;colon"].Time);
            }
            finally
            {
                File.WriteAllText(game.ScoreFilePath, saved);
                game.LevelScores = levelScores;
            }
        }
    }
}
