/*
 * Drives the shared game through whole levels and menu rooms, then checks what they build: spawned
 * objects, player states, respawning, score writing, playlists and pausing. Each test loads a
 * level with Play or Game.NextLevel, finds objects in fixture.World and advances it with
 * World.Update or Game.RunOneFrame. All classes in the Game collection share one Game1, so state
 * leaks between tests. Tests that touch the score file, LevelScores, Playlist or the game state
 * restore them in finally blocks or before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Grappling_Game.Tests.GameFixture;

namespace Grappling_Game.Tests
{
    /// <summary>
    /// Levels, rooms, playlists, scores and the game objects that levels spawn. Player and
    /// LevelGrapplePoint are internal, so they are reached by their type name and reflection.
    /// </summary>
    [Collection("Game")]
    public class LevelTests
    {
        /// <summary>
        /// Relative paths, resolved against the test run's working directory; file names are
        /// appended directly, which is why both end with a slash.
        /// </summary>
        private const string CustomDir = "Content/Levels/Custom Levels/";
        private const string PlaylistDir = "Content/Levels/Playlists/";
        /// <summary>
        /// Handed in by xUnit for the Game collection, so this class drives the same Game1 and
        /// World as the other test classes.
        /// </summary>
        private readonly GameFixture fixture;

        public LevelTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        private Game1 Game { get { return fixture.Game; } }

        /// <summary>
        /// Matches on the type name because Player is internal; First throws
        /// InvalidOperationException when nothing matches, so call this only after a level has been
        /// loaded.
        /// </summary>
        private GameObject Player()
        {
            return fixture.World.FindObjectsOfType<GameObject>(true).First(o => o.GetType().Name == "Player");
        }

        /// <summary>
        /// The playlist is cleared unless the location is Playlist, so a playlist left chosen by
        /// another test doesn't change where a level leads; the playlist test shows it does.
        /// </summary>
        private void Play(string level, LevelLocation location = LevelLocation.Normal)
        {
            Game.Playlist = location == LevelLocation.Playlist ? Game.Playlist : null;
            Game.NextLevel(level, location);
        }

        [Fact]
        public void EveryLevelLoadsWithAPlayerCollidersAndAGoal()
        {
            foreach (string name in Game.Levels)
            {
                // Each level must end up as Game.CurrentLevel, with exactly one player, exactly
                // one goal and at least one static surface collider.
                Play(name);
                Assert.Equal(name, Game.CurrentLevel);
                Assert.Single(fixture.World.FindObjectsOfType<GameObject>(), o => o.GetType().Name == "Player");
                Assert.Single(fixture.World.FindObjectsOfType<Goal>());
                Assert.Contains(fixture.World.FindObjectsOfType<GameObject>(), o => o.IsStatic && o.Collider != null && o.Collider.Tag == ColliderTag.Surface);
            }
        }

        [Fact]
        public void TheLevelsTogetherSpawnEveryPrototype()
        {
            // Collects runtime types, not instances, so a prototype passes if any level spawns an
            // object of exactly its type.
            HashSet<Type> spawned = new HashSet<Type>();
            foreach (string name in Game.Levels)
            {
                Play(name);
                foreach (GameObject o in fixture.World.FindObjectsOfType<GameObject>(true))
                    spawned.Add(o.GetType());
            }
            foreach (GameObject prototype in ResourceManager.GameObjects)
                Assert.Contains(prototype.GetType(), spawned);
            // The text tile's message comes from its complex string.
            Play("Old Warehouse");
            Assert.Contains(fixture.World.FindObjectsOfType<GameObject>(), o => o.GetType().Name == "TextTileGO" && ((string)Get(o, "Message")).Contains("Space"));

            GameObject original = new GameObject(null, Vector2.Zero, Vector2.One, Color.White, new Collider(Vector2.Zero, Vector2.One), Vector2.UnitX, 1f, 0.3f);
            // The clone must get its own collider whose Parent is the clone, while the original
            // keeps its collider and mover pointing back at itself.
            GameObject clone = (GameObject)original.Clone();
            Assert.Same(original, original.Collider.Parent);
            Assert.Same(original, original.Mover.Obj);
            Assert.Same(clone, clone.Collider.Parent);
        }

        [Fact]
        public void APlayerOnTheFloorIsGrounded()
        {
            Play("Old Warehouse");
            GameObject player = Player();
            // Thirty frames give the player time to settle; the floor top in this level is at y 2,
            // checked to one decimal place.
            for (int i = 0; i < 30; i++)
                fixture.World.Update();
            Assert.True(player.Grounded);
            Assert.Equal(2f, player.Position.Y, 1);

            // A jump pressed twice before landing is buffered once, and used once.
            while (InputManager.GetBufferedKey(Keys.Space)) { }
            // The loop above drains any Space left buffered. The first BufferKey is made before
            // InputManager.Update and the second after it, so the two presses fall in different
            // frames.
            InputManager.BufferKey(Keys.Space, 5);
            InputManager.Update();
            InputManager.BufferKey(Keys.Space, 5);
            Assert.True(InputManager.GetBufferedKey(Keys.Space));
            Assert.False(InputManager.GetBufferedKey(Keys.Space));
        }

        [Fact]
        public void ReachingAGrapplePointHangsAndACompleteHangLaunchesUp()
        {
            Play("Old Warehouse");
            GameObject player = Player();
            GrapplePoint point = fixture.World.FindObjectOfType<GrapplePoint>();
            // This point's hang time must be at least 60; calling OnGrappleReach directly skips
            // the travel to the point.
            Assert.True(point.GrappleTimer >= 60);
            point.OnGrappleReach();
            Assert.Equal("Hanging", Get(player, "playerState").ToString());
            point.OnGrappleEnd(GrappleEndCondition.Complete);
            // Y grows upwards, as gravity here is negative, so a Complete ending must leave the
            // player rising faster than 0.3.
            Assert.True(player.Mover.Velocity.Y > 0.3f);
        }

        [Fact]
        public void AMovingGrapplePointCarriesTheHangingPlayer()
        {
            Play("Skyline");
            GameObject player = Player();
            // Single throws unless Skyline has exactly one grapple point moving on rails.
            GrapplePoint point = fixture.World.FindObjectsOfType<GrapplePoint>().Single(p => p.Mover.State == MovementState.OnRails);
            // What Player does on reaching a point: the target and the hang time, then the reach.
            player.GetType().GetField("grappleTarget", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, point);
            player.GetType().GetField("grappleTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, point.GrappleTimer);
            point.OnGrappleStart();
            point.OnGrappleReach();
            // Start positions are taken after the reach, so only the carried movement is measured.
            Vector2 pointStart = point.Position, playerStart = player.Position;
            for (int i = 0; i < 10; i++)
                fixture.World.Update();
            Assert.NotEqual(pointStart, point.Position);
            // Only the horizontal shift is compared, to three decimals: the player must move
            // sideways by exactly as much as the point.
            Assert.Equal(point.Position.X - pointStart.X, player.Position.X - playerStart.X, 3);
            Assert.Equal("Hanging", Get(player, "playerState").ToString());
        }

        [Fact]
        public void AnAttackBreaksAWindowAndRunsOut()
        {
            Play("Construction");
            GameObject player = Player();
            BreakableWindow window = fixture.World.FindObjectOfType<BreakableWindow>();
            // The attack is built at the player's position with a PlayerAttack trigger collider
            // and the player as the last argument.
            Attack attack = new Attack(player.Position, Vector2.One, Color.Orange * 0.2f, new Collider(Vector2.Zero, Vector2.One, ColliderTag.PlayerAttack, true), 2, 1, player);
            fixture.World.Add(attack);
            // The attack ends up centred on the player's rectangle rather than cornered at the
            // position it was given.
            Assert.Equal(player.Rect.Center, attack.Rect.Center);
            window.OnCollision(new Collision(window, attack, window.Rect, false, false, true, false));
            // The hit removes the window's collider at once; removing the window from the world
            // takes the frames below.
            Assert.Null(window.Collider);
            // Sixty-two frames must be enough for the attack to go inactive and for the window to
            // leave the world.
            for (int i = 0; i < 62; i++)
                fixture.World.Update();
            Assert.False(attack.IsActive);
            Assert.DoesNotContain(window, fixture.World.FindObjectsOfType<BreakableWindow>(true));
        }

        [Fact]
        public void APlayerWithNoHealthRestartsAtTheCheckpoint()
        {
            Play("Old Warehouse");
            GameObject player = Player();
            Checkpoint checkpoint = fixture.World.FindObjectOfType<Checkpoint>();
            ((IDestructible)player).TakeDamage(1);
            // The collision is handed to the player directly instead of walking it to the
            // checkpoint. Touching the checkpoint activates it, sets the respawn point and refills
            // health, from 3 after one damage back to 4.
            player.OnCollision(new Collision(player, checkpoint, checkpoint.Rect, false, false, false, false));
            Assert.True(checkpoint.Activated);
            Assert.Equal(checkpoint.Position, (Vector2)Get(player, "RespawnPoint"));
            Assert.Equal(4, ((IDestructible)player).Health);

            ((IDestructible)player).InvincibilityTimer = 0;
            ((IDestructible)player).TakeDamage(4);
            // Runs whole frames, for at most 60, until Player() returns a new object: respawning
            // replaces the player rather than moving it.
            for (int i = 0; i < 60 && Player() == player; i++)
                Game.RunOneFrame();
            GameObject respawned = Player();
            Assert.NotSame(player, respawned);
            Assert.Equal(checkpoint.Position, respawned.Position);
            Assert.Equal(4, ((IDestructible)respawned).Health);
        }

        [Fact]
        public void CompletingALevelWritesTheScoreAndASlowerRunKeepsTheBestTime()
        {
            // The file text and the dictionary object are kept. The test then assigns a fresh
            // dictionary, so the kept one is untouched and can be put back as is.
            string saved = File.ReadAllText(Game.ScoreFilePath);
            Dictionary<string, Scores> scores = Game.LevelScores;
            try
            {
                Game.LevelScores = new Dictionary<string, Scores>();
                Play("Skyline");
                // Walk into the goal: the player walks off the screen and the menu shows.
                GameObject player = Player();
                Goal goal = fixture.World.FindObjectOfType<Goal>();
                // Starting one unit left of the goal and forcing 0.18 to the right each frame,
                // keeping vertical speed, reaches the goal well inside 600 frames.
                player.Position = goal.Position - new Vector2(1f, 0f);
                for (int i = 0; i < 600 && Game.State == GameState.Game; i++)
                {
                    player.Mover.Velocity = new Vector2(0.18f, player.Mover.Velocity.Y);
                    fixture.World.Update();
                }
                Assert.Equal(GameState.LevelComplete, Game.State);
                double best = Game.LevelScores["Skyline"].Time;
                // Each score file line is the level name, a ';' and Scores.ToString().
                Assert.Contains("Skyline;" + Game.LevelScores["Skyline"], File.ReadAllLines(Game.ScoreFilePath));

                Play("Skyline");
                fixture.World.LevelTimer.Restart();
                // Sleeping the best time plus 50 ms makes this run slower, e.g. a best of 2.3 s
                // gives 2350 ms. The score must then keep the best time and rewrite the Skyline
                // line rather than add a second one.
                Thread.Sleep((int)(best * 1000) + 50);
                fixture.World.LevelTimer.Stop();
                Game.SetGameState(GameState.LevelComplete);
                Assert.Equal(best, Game.LevelScores["Skyline"].Time);
                Assert.Single(File.ReadAllLines(Game.ScoreFilePath), l => l.StartsWith("Skyline;"));
            }
            finally
            {
                // Restoring the file, the dictionary and the menu state runs even if an assertion
                // failed.
                File.WriteAllText(Game.ScoreFilePath, saved);
                Game.LevelScores = scores;
                Game.SetGameState(GameState.Menu);
            }
        }

        /// <summary>
        /// Uses Game.NextLevel rather than Play so a chosen playlist survives, which the playlist
        /// room needs. It returns each grapple point's name, its purpose as text and its position,
        /// and hands out the room's Level for the size check.
        /// </summary>
        private List<(string, string, Vector2)> RoomPoints(string room, out Level level)
        {
            Game.NextLevel(room);
            level = fixture.World.FindObjectOfType<Level>();
            return fixture.World.FindObjectsOfType<GrapplePoint>()
                .Select(p => ((string)Get(p, "name"), Get(p, "purpose").ToString(), p.Position)).ToList();
        }

        [Fact]
        public void TheRoomsPlaceReachablePointsForTheirEntries()
        {
            Game.Playlist = null;
            var points = RoomPoints("level-select", out Level level);
            // Level select lists Main Menu, then Custom Levels, then every level in Game.Levels
            // order. Only the first purpose and those from the third point on are checked.
            Assert.Equal(new[] { "Main Menu", "Custom Levels" }.Concat(Game.Levels), points.Select(p => p.Item1));
            Assert.Equal("MainMenu", points[0].Item2);
            Assert.All(points.Skip(2), p => Assert.Equal("Normal", p.Item2));
            // Copied because points is reassigned for the next two rooms.
            var all = new List<(string, string, Vector2)>(points);
            Level room = level;

            points = RoomPoints("custom-level-select", out level);
            Assert.Contains(("Starter Pack", "Playlist"), points.Select(p => (p.Item1, p.Item2)));
            Assert.Contains(("Rooftop Run", "Custom"), points.Select(p => (p.Item1, p.Item2)));
            Assert.Contains(("Standard Levels", "LevelSelect"), points.Select(p => (p.Item1, p.Item2)));

            // The playlist room reads Game.Playlist, so it is set first; it lists Main Menu,
            // Custom Levels and Shuffle, then the playlist's levels in order.
            Game.Playlist = new LevelSequence("Starter Pack");
            points = RoomPoints("playlist-level-select", out level);
            Assert.Equal(new[] { "Main Menu", "Custom Levels", "Shuffle", "First Steps", "Second Wind" }, points.Select(p => p.Item1));
            // The rooms were already captured, so the playlist can be cleared. In the check below,
            // a point at y 9 in a room 14 high passes: 9 + 3 = 12 < 13, and 9 − 2 = 7 < 10.
            Game.Playlist = null;

            // Every point lies inside its room, with room for its label, within grapple range
            // (10) of the floor (y 2) below it.
            foreach (var (l, ps) in new[] { (room, all), (level, points) })
                Assert.All(ps, p => Assert.True(p.Item3.X < l.Width - 1 && p.Item3.Y + 3 < l.Height - 1 && p.Item3.Y - 2 < 10, p.Item1));
        }

        [Fact]
        public void APlaylistPlaysInTheOrderOfItsOrderFile()
        {
            Game.Playlist = new LevelSequence("Starter Pack");
            // The playlist's levels are the Order.txt lines, in file order.
            Assert.Equal(File.ReadAllLines(PlaylistDir + "Starter Pack/Order.txt"), Game.Playlist.Levels);
            Game.NextLevel(Game.Playlist.FirstLevel, LevelLocation.Playlist);
            Assert.Equal("First Steps", Game.CurrentLevel);
            // Playlist.NextLevel advances Game.CurrentLevel itself; after the last level it goes
            // to the playlist's select room.
            Game.Playlist.NextLevel();
            Assert.Equal("Second Wind", Game.CurrentLevel);
            Game.Playlist.NextLevel();
            Assert.Equal("playlist-level-select", Game.CurrentLevel);

            // With a playlist still chosen, the last normal level leads back to level select.
            Game.IsFullPlaythrough = false;
            // NextLevel is called directly, not Play, so the playlist stays chosen while the last
            // normal level is completed and continued.
            Game.NextLevel(Game.Levels[Game.Levels.Length - 1]);
            Game.SetGameState(GameState.LevelComplete);
            fixture.Click("OnContinueClicked");
            Assert.Equal("level-select", Game.CurrentLevel);
            // Clears the playlist and returns to the menu so later tests start clean.
            Game.Playlist = null;
            Game.SetGameState(GameState.Menu);
        }

        [Fact]
        public void CustomLevelsListsTheCustomLevelAndItPlays()
        {
            // Custom levels are listed by file name without the .lvl extension.
            Assert.Contains("Rooftop Run", Game.CustomLevels);
            Play("Rooftop Run", LevelLocation.Custom);
            Assert.Equal("Rooftop Run", Game.CurrentLevel);
        }

        [Fact]
        public void AMissingPlaylistThrowsAndSaveThenDeleteRestoresTheCustomLevels()
        {
            // Naming a playlist with no folder throws ArgumentException from the constructor.
            Assert.Throws<ArgumentException>(() => new LevelSequence("No Such Playlist"));
            const string level = "Playlist Test Level", title = "Playlist Test";
            // A copy of an existing custom level serves as test data; true overwrites a copy left
            // by an earlier run.
            File.Copy(CustomDir + "Rooftop Run.lvl", CustomDir + level + ".lvl", true);
            try
            {
                // After Save the level is no longer listed among custom levels. Delete lists it
                // again and removes the playlist folder.
                new LevelSequence(title, new List<string> { level }).Save();
                Assert.DoesNotContain(level, Game.CustomLevels);
                Assert.Equal(new[] { level }, new LevelSequence(title).Levels);
                LevelSequence.Delete(title);
                Assert.Contains(level, Game.CustomLevels);
                Assert.False(Directory.Exists(PlaylistDir + title));
            }
            finally
            {
                if (Directory.Exists(PlaylistDir + title))
                    Directory.Delete(PlaylistDir + title, true);
                // File.Delete does not throw when the file is already gone, so this cleanup holds
                // whichever step failed.
                File.Delete(CustomDir + level + ".lvl");
            }
        }

        [Fact]
        public void PausingStopsTheWorldAndTheTimerUntilResume()
        {
            try
            {
                Play("Old Warehouse");
                GameObject player = Player();
                // Lifting the player two units means it would fall visibly if the world kept
                // running.
                player.Position += new Vector2(0f, 2f);
                Game.SetGameState(GameState.Pause);
                Vector2 position = player.Position;
                TimeSpan time = fixture.World.LevelTimer.Elapsed;
                // Five paused frames must change neither the player's position nor the level
                // timer.
                for (int i = 0; i < 5; i++)
                    Game.RunOneFrame();
                Assert.Equal(position, player.Position);
                Assert.Equal(time, fixture.World.LevelTimer.Elapsed);

                fixture.Click("OnResumeClicked");
                for (int i = 0; i < 5; i++)
                    Game.RunOneFrame();
                Assert.Equal(GameState.Game, Game.State);
                // After resuming, five frames must make the lifted player fall, lowering Y.
                Assert.True(player.Position.Y < position.Y);
            }
            finally
            {
                Game.SetGameState(GameState.Menu);
            }
        }

        [Fact]
        public void StartRunsTheLevelsInOrderAndEndsOnVictory()
        {
            string saved = File.ReadAllText(Game.ScoreFilePath);
            Dictionary<string, Scores> scores = Game.LevelScores;
            try
            {
                Game.LevelScores = new Dictionary<string, Scores>();
                Game.Playlist = null;
                // Start begins with the first level in Game.Levels, and Continue after
                // LevelComplete moves to the second.
                fixture.Click("OnStartClicked");
                Assert.Equal(Game.Levels[0], Game.CurrentLevel);
                Game.SetGameState(GameState.LevelComplete);
                fixture.Click("OnContinueClicked");
                Assert.Equal(Game.Levels[1], Game.CurrentLevel);

                // The last level is loaded directly, and Continue after LastLevelComplete ends in
                // Victory.
                Game.NextLevel(Game.Levels[Game.Levels.Length - 1]);
                Game.SetGameState(GameState.LastLevelComplete);
                fixture.Click("OnContinueClicked");
                Assert.Equal(GameState.Victory, Game.State);
            }
            finally
            {
                File.WriteAllText(Game.ScoreFilePath, saved);
                Game.LevelScores = scores;
                // IsFullPlaythrough is set back to false, the value the playlist test expects,
                // along with the menu state.
                Game.IsFullPlaythrough = false;
                Game.SetGameState(GameState.Menu);
            }
        }
    }
}
