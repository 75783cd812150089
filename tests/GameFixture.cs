using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Grappling_Game.Tests
{
    /// <summary>
    /// The one Game1 of the test run (Game1 keeps a single static instance), started in the build
    /// output folder so that it finds Content/ as the game does. Needs a display (xvfb-run) and,
    /// without a sound card, ALSOFT_DRIVERS=null.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Game1 Game { get; }
        /// <summary>
        /// The state the game was in after its first frame.
        /// </summary>
        public GameState StartState { get; }

        public GameFixture()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Game = Game1.instance ?? new Game1();
            Game.RunOneFrame();
            StartState = Game.State;
        }

        /// <summary>
        /// Calls one of Game1's private handlers, as its button would.
        /// </summary>
        public void Click(string handler, UIButton button = null)
        {
            typeof(Game1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(Game, new object[] { button });
        }

        public World World
        {
            get { return (World)typeof(Game1).GetField("world", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
        }

        /// <summary>
        /// The value of the object's property or field of that name, public or not.
        /// </summary>
        public static object Get(object o, string member)
        {
            Type t = o.GetType();
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            PropertyInfo p = t.GetProperty(member, all);
            return p != null ? p.GetValue(o) : t.GetField(member, all).GetValue(o);
        }

        public void Dispose()
        {
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
