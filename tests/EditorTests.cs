/*
 * Drives the level editor the way its buttons would, by reflection: private handlers and methods
 * such as Paint, Copy, Paste and ApplyProperties are invoked by name, and private fields (layer,
 * brushes, selection, typed text) are set directly before the level data, saved files or editor
 * messages are checked. The editor is opened through Game1 in the shared fixture, so these tests
 * act on the one running game. Tests that write under Content/Levels delete their files in finally
 * blocks. The later tests exercise Level, EditableProperty, the wrappers and the UI controls on
 * their own, without an editor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;
using static Grappling_Game.Tests.GameFixture;

namespace Grappling_Game.Tests
{
    /// <summary>
    /// Joining the "Game" collection gives every test the same GameFixture instance, and xUnit does
    /// not run tests of one collection in parallel, which matters because they all switch the
    /// single game's world.
    /// </summary>
    [Collection("Game")]
    public class EditorTests
    {
        /// <summary>
        /// Relative to the current directory, which the fixture sets to the build output folder;
        /// Level.Save writes custom levels here, as the file read in the first test shows.
        /// </summary>
        private const string Custom = "Content/Levels/Custom Levels/";
        /// <summary>
        /// Only non-public instance members match, so Call cannot reach a public method: GetMethod
        /// then returns null and the Invoke throws a NullReferenceException.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly GameFixture fixture;

        public EditorTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Opens the editor as the main menu's button does, on a new level of the given size.
        /// </summary>
        private LevelEditor OpenEditor(int width, int height)
        {
            // The handler is called with a null button; the cast below throws if the handler did
            // not replace the game's world with a LevelEditor.
            fixture.Click("OnLevelEditorClicked");
            LevelEditor editor = (LevelEditor)fixture.World;
            // Replaces whatever level the editor opened with with a blank one, so every test
            // starts from empty cells.
            Call(editor, "SetLevel", new Level(width, height));
            return editor;
        }

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Private).Invoke(target, args);
        }

        /// <summary>
        /// Layers 0 to 2 each keep a brush index in the brushes array; a higher layer only switches
        /// the layer field. Later tests paint with layer 2 to place spawns, such as the player.
        /// </summary>
        private static void Brush(LevelEditor editor, int layer, int index)
        {
            typeof(LevelEditor).GetField("layer", Private).SetValue(editor, layer);
            if (layer < 3)
                ((int[])Get(editor, "brushes"))[layer] = index;
        }

        /// <summary>
        /// The index is what spawn cells store and what World.Complexify clones; it is -1 when no
        /// prototype has that exact type name.
        /// </summary>
        private static int Prototype(string type)
        {
            return ResourceManager.GameObjects.FindIndex(o => o.GetType().Name == type);
        }

        [Fact]
        public void PaintingAndErasingThenSavingWritesTheLevelFile()
        {
            LevelEditor editor = OpenEditor(4, 2);
            // The final true erases, so (3, 1) is painted and then cleared, and the expected file
            // keeps only the other painted cell.
            Call(editor, "Paint", new Point(0, 1), false);
            Call(editor, "Paint", new Point(3, 1), false);
            Call(editor, "Paint", new Point(3, 1), true);
            Brush(editor, 1, 2);
            Call(editor, "Paint", new Point(1, 1), false);
            Brush(editor, 2, 1);
            Call(editor, "Paint", new Point(2, 0), false);
            // On a level with no flags the first toggle names the flag AQUA, which is why that
            // name appears in the expected file.
            editor.Level.ToggleFlag(0, 0);
            try
            {
                editor.Level.Save("editor test");
                Assert.Equal(new[] { "4 2", "fAQUA|0 0 o1| 0", "t0 0 0 0", "0 0 0 0", "0 t2 0 0", "0" },
                    File.ReadAllLines(Custom + "editor test.lvl"));
            }
            finally
            {
                Level.Delete("editor test");
            }
        }

        [Fact]
        public void CutThenPasteMovesARegionWithItsFlagAndEditedObject()
        {
            LevelEditor editor = OpenEditor(6, 4);
            int tile = Prototype("TextTileGO");
            Call(editor, "Paint", new Point(1, 1), false);
            // Layer bits: 1 writes the spawn value, 2 the midground and 4 the foreground, as the
            // layer-bits test shows; here only the spawn of (0, 0) is set to the text tile with
            // its complex string.
            editor.Level.ApplyEdit(new Edit(new Rectangle(0, 0, 1, 1), 1, -1, -1, tile, "[msg|hi"));
            editor.Level.ToggleFlag(0, 1);
            typeof(LevelEditor).GetField("selectionStart", Private).SetValue(editor, new Point(1, 1));
            // The corners are given in reverse order; the region still covers cells (0, 0) to (1,
            // 1), so Copy must order them itself.
            typeof(LevelEditor).GetField("selectionEnd", Private).SetValue(editor, new Point(0, 0));
            typeof(LevelEditor).GetField("selectionType", Private).SetValue(editor, SelectionType.Region);

            // Passing true cuts: the foreground tile, spawn and flag inside the region are
            // cleared, as the next three asserts check.
            Call(editor, "Copy", true);
            Assert.Equal(-1, editor.Level.GetForegroundTile(1, 1));
            Assert.Equal(-1, editor.Level.GetSpawnValue(0, 0));
            Assert.Equal("", editor.Level.GetFlag(0, 1));
            Assert.Single(editor.GameObjects);

            // The region's (0, 0) corner lands on (4, 2), so (1, 1) moves to (5, 3) and the flag
            // at (0, 1) moves to (4, 3). The new object at world (4, 1) for cell (4, 2) shows rows
            // counted from the top of the 4-row level while world y counts up.
            Call(editor, "Paste", new Point(4, 2));
            Assert.Equal(0, editor.Level.GetForegroundTile(5, 3));
            Assert.Equal("[msg|hi", editor.Level.GetComplexString(4, 2));
            Assert.Equal("AQUA", editor.Level.GetFlag(4, 3));
            Assert.Equal(new Vector2(4, 1), editor.GameObjects.Last().Position);
        }

        [Fact]
        public void PropertyPopupValuesSurviveSaveAndLoadAndOutOfRangeOnesAreRefused()
        {
            LevelEditor editor = OpenEditor(4, 3);
            int tile = Prototype("TextTileGO");
            Brush(editor, 2, tile);
            Call(editor, "Paint", new Point(2, 1), false);
            Call(editor, "OpenPropertiesPopup", new Point(2, 1));
            var fields = (List<KeyValuePair<EditableProperty, UIObject>>)Get(editor, "propertyFields");
            FieldInfo typed = typeof(UIInputField).GetField("enteredText", Private);
            typed.SetValue(fields.First(f => f.Key.ID == "msg").Value, "hello [there|");
            // 99 lies outside the allowed range, so Apply refuses it with a message naming the
            // property and the saved scale below keeps its earlier value of 1.5.
            typed.SetValue(fields.First(f => f.Key.ID == "tscl").Value, "99");
            Call(editor, "ApplyProperties");
            Assert.Contains("Text Scale", ((UIText)Get(editor, "messageText")).Text);
            try
            {
                editor.Level.Save("editor test");
                // Reads the level back from disk rather than the edited one, so the check covers
                // the file format.
                string complex = new Level("editor test", LevelLocation.Custom).GetComplexString(2, 1);
                Assert.Contains("[tscl|1.5", complex);
                // The typed bracket and bar never reach the value, and its space is not written as
                // a space, matching the read-back rule that saved strings hold no spaces.
                Assert.Equal("[msg|hello_there", World.Complexify(tile, complex).Properties["msg"].ToString());
            }
            finally
            {
                Level.Delete("editor test");
            }

            // Typed with a dot where the culture's decimal separator is a comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE uses a comma as decimal separator, so a dot-typed "1.25" and the saved
                // "0.03" must be parsed and written independently of the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Call(editor, "OpenPropertiesPopup", new Point(2, 1));
                fields = (List<KeyValuePair<EditableProperty, UIObject>>)Get(editor, "propertyFields");
                typed.SetValue(fields.First(f => f.Key.ID == "tscl").Value, "1.25");
                Call(editor, "ApplyProperties");
                Assert.Contains("[tscl|1.25", editor.Level.GetComplexString(2, 1));
                Assert.Equal("[psp|0.03", World.Complexify(Prototype("GrapplePoint"), "[psp|0.03").Properties["psp"].ToString());
            }
            finally
            {
                // CurrentCulture belongs to the thread, so restoring it keeps later tests on this
                // thread from parsing with a comma.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void APlaylistMadeFromTwoLevelsKeepsTheirOrderAndDeletingItReturnsThem()
        {
            LevelEditor editor = OpenEditor(5, 5);
            editor.Level.Save("editor a");
            editor.Level.Save("editor b");
            try
            {
                // The list order, b before a, is the order the playlist must keep, not the order
                // the levels were saved in.
                Call(editor, "SavePlaylist", "editor list", new List<string> { "editor b", "editor a" });
                Assert.Equal(new[] { "editor b", "editor a" }, new LevelSequence("editor list").Levels);
                // A level put in a playlist leaves the custom level list, and deleting the
                // playlist puts it back.
                Assert.DoesNotContain("editor a", fixture.Game.CustomLevels);
                LevelSequence.Delete("editor list");
                Assert.Contains("editor a", fixture.Game.CustomLevels);
            }
            finally
            {
                // A playlist is stored as a folder; it is still there only when an assert failed
                // before the delete above.
                if (Directory.Exists("Content/Levels/Playlists/editor list"))
                    LevelSequence.Delete("editor list");
                Level.Delete("editor a");
                Level.Delete("editor b");
            }
        }

        [Fact]
        public void TestModeNeedsAPlayerAndReturnsToTheEditorWithTheEdits()
        {
            LevelEditor editor = OpenEditor(8, 5);
            Call(editor, "OnTestClicked", (UIButton)null);
            // Without a player spawn the test button only shows this message and the editor stays
            // in place.
            Assert.Contains("Place a player", ((UIText)Get(editor, "messageText")).Text);

            Brush(editor, 2, Prototype("Player"));
            Call(editor, "Paint", new Point(2, 3), false);
            Brush(editor, 0, 0);
            for (int x = 0; x < 8; x++)
                Call(editor, "Paint", new Point(x, 4), false);
            Call(editor, "OnTestClicked", (UIButton)null);
            // The game state is checked only after one editor Update has run after the click.
            editor.Update();
            Assert.Equal(GameState.LevelEditorTesting, fixture.Game.State);
            Assert.NotSame(editor, fixture.World);

            fixture.Game.SetGameState(GameState.LevelEditor);
            editor.Update();
            Assert.Same(editor, fixture.World);
            Assert.Equal(Prototype("Player"), editor.Level.GetSpawnValue(2, 3));
            Assert.Single(editor.GameObjects);
        }

        [Fact]
        public void EditLayerBitsPickWhatApplyEditWritesAndCellsPastTheEdgeAreSkipped()
        {
            Level level = new Level(3, 3);
            // Bits 5 = 4 + 1 write the foreground and spawn but not the midground; the 4-wide
            // rectangle from x = 1 reaches x = 4, so on a 3-wide level only x = 1 and x = 2 are
            // written.
            level.ApplyEdit(new Edit(new Rectangle(1, 1, 4, 1), 5, 1, 2, 3, ""));
            Assert.Equal(new[] { 1, -1, 3 }, new[] { level.GetForegroundTile(2, 1), level.GetMidgroundTile(2, 1), level.GetSpawnValue(2, 1) });
            level.ApplyEdit(new Edit(new Rectangle(1, 1, 1, 1), 2, -1, 2, -1, ""));
            Assert.Equal(new[] { 1, 2, 3 }, new[] { level.GetForegroundTile(1, 1), level.GetMidgroundTile(1, 1), level.GetSpawnValue(1, 1) });
        }

        [Fact]
        public void PropertyRangesAreInclusivePairsInAWhiteOrBlackList()
        {
            // Values are read in pairs as inclusive ranges, here 0 to 10 and 20 to 30: 10 and 20
            // pass, while 15, -1 and 31 fall outside both.
            var white = new EditableProperty<IntWrapper, int>(new GameObject(), new IntWrapper(0), "n", "n", i => { }, new[] { 0, 10, 20, 30 });
            Assert.Equal(new[] { true, true, false, false, false }, new[] { 10, 20, 15, -1, 31 }.Select(white.IsValid));
            white.ChangeValue(15);
            // A refused value leaves the property at its initial 0.
            Assert.Equal(0, white.Value);

            var black = new EditableProperty<MoveStateWrapper, MovementState>(new GameObject(), new MoveStateWrapper(MovementState.Locked), "ms", "ms",
                m => { }, new[] { MovementState.Attached, MovementState.Attached }, false);
            Assert.Equal(new[] { false, true }, new[] { MovementState.Attached, MovementState.OnRails }.Select(black.IsValid));
        }

        private static void AssertReadsBack<P, T>(P wrapper, T value) where P : IParser<T>
        {
            var property = new EditableProperty<P, T>(new GameObject(), wrapper, "p", "p", v => { });
            property.ChangeValue(value);
            string saved = property.ToString();
            Assert.DoesNotContain(" ", saved);
            // The text after the first bar is the value part of the saved id|value form; it must
            // parse back equal to what was set.
            Assert.True(property.TryParse(saved.Substring(saved.IndexOf('|') + 1), out T read));
            Assert.Equal(value, read);
        }

        [Fact]
        public void EachWrapperReadsBackWhatToStringWritesAndTheTintKeepsItsId()
        {
            AssertReadsBack(new FloatWrapper(0), 2.5f);
            AssertReadsBack(new ColorWrapper(Color.White), new Color(10, 20, 30, 40));
            AssertReadsBack(new StringWrapper(""), "two words");
            AssertReadsBack(new BoolWrapper(true), false);
            Assert.False(new ColorWrapper(Color.White).TryParse("1 2", out Color _));

            GameObject tinted = new GameObject(null, Vector2.Zero, Vector2.One, Color.White, null);
            tinted.AccessibleIDs = new List<string> { "ct" };
            tinted.PropertySetup();
            tinted.Properties["ct"].ChangeValue(Color.Red);
            GameObject loaded = new GameObject(null, Vector2.Zero, Vector2.One, Color.White, null);
            // The tint survives being written and set up again on a fresh object, so its id is
            // kept in the string.
            loaded.ComplexSetup(tinted.ToString());
            Assert.Equal(Color.Red, loaded.ColorTint);

            foreach (var (direction, degrees) in new[] { (Vector2.UnitX, 0f), (Vector2.UnitY, 90f), (-Vector2.UnitX, 180f), (-Vector2.UnitY, 270f) })
            {
                GameObject turned = new GameObject(null, Vector2.Zero, Vector2.One, Color.White, null, direction, MovementFunction.Locked(new GameObject()));
                turned.PropertySetup();
                // Directions turn into degrees counter-clockwise from +x, with y up: +y gives 90
                // and -y gives 270, compared to three decimals.
                Assert.Equal(degrees, ((EditableProperty<FloatWrapper, float>)turned.Properties["rot"]).Value, 3);
            }

            GameObject sized = new GameObject(null, Vector2.Zero, Vector2.One, Color.White, new Collider(Vector2.Zero, Vector2.One), true);
            sized.PropertySetup();
            sized.Properties["wth"].ChangeValue(0f);
            // The earlier width of 0 must not stop the later 2 from reaching the collider.
            sized.Properties["wth"].ChangeValue(2f);
            Assert.Equal(2f, sized.Collider.LocalRect.Width);
        }

        [Fact]
        public void AListThatFitsDoesNotScrollAndThePickerReturnsTheClickedFile()
        {
            UIScrollView fits = new UIScrollView(0, 0, 100, 200, Color.White, true, false, true,
                new[] { new UIObject(ResourceManager.SinglePixelTexture, 0, 0, 80, 10, Color.White), new UIObject(ResourceManager.SinglePixelTexture, 0, 0, 80, 10, Color.White) });
            // Two 10-pixel items fit in a 200-pixel view, so there is nothing to scroll.
            Assert.Equal(0, typeof(UIScrollView).GetField("maxScroll", Private).GetValue(fits));

            string dir = Path.Combine(Path.GetTempPath(), "picker test");
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "Rooftop Run.lvl"), "");
                File.WriteAllText(Path.Combine(dir, "Rooftop.lvl"), "");
                string picked = null;
                // Names are shown without extension; the callback receives the file name with it.
                UIFilePicker picker = new UIFilePicker(0, 0, 400, 8, dir, name => picked = name, false, true, FilenameOptions.Name, "lvl");
                UIScrollView list = (UIScrollView)typeof(UIFilePicker).GetField("fileList", Private).GetValue(picker);
                // Rooftop is also the prefix of Rooftop Run, so picking it must not return the
                // longer name.
                Call(picker, "OnFilePick", list.Items.First(b => ((UITextButton)b).Text == "Rooftop"));
                Assert.Equal("Rooftop.lvl", picked);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ToggleFlagNamesTheFirstFreeFlagAndStopsAtNine()
        {
            Level level = new Level(10, 1);
            for (int x = 0; x < 10; x++)
                level.ToggleFlag(x, 0);
            // Nine names exist: the ninth cell, x = 8, gets JADE and the tenth gets none.
            Assert.Equal(new[] { "AQUA", "JADE", "" }, new[] { level.GetFlag(0, 0), level.GetFlag(8, 0), level.GetFlag(9, 0) });
            level.ToggleFlag(1, 0);
            level.ToggleFlag(9, 0);
            // Removing the flag at (1, 0) frees its name, BLUE, which the next toggle takes as the
            // first free one.
            Assert.Equal(new[] { "", "BLUE" }, new[] { level.GetFlag(1, 0), level.GetFlag(9, 0) });
        }

        [Fact]
        public void TextInputFiltersDropWhatTheirOptionsForbid()
        {
            Func<TextInputOptions[], string> fix = options => (string)typeof(UITextInputField).GetMethod("FixTypedText", Private)
                .Invoke(new UITextInputField(0, 0, 100, "", t => { }, options), new object[] { "Ab 1_-[|]!" });
            Assert.Equal("Ab1_-", fix(new[] { TextInputOptions.IgnoreSpaces, TextInputOptions.IgnoreSpecialExceptUnderscoreAndDash }));
            // The space survives here because this option keeps spaces along with underscore and
            // dash, while the digit and the brackets, bar and exclamation mark are dropped.
            Assert.Equal("ab _-", fix(new[] { TextInputOptions.IgnoreNumbers, TextInputOptions.IgnoreSpecialExceptUnderscoreDashAndSpace, TextInputOptions.LowercaseOnly }));
            Assert.Equal("AB1", fix(new[] { TextInputOptions.IgnoreSpaces, TextInputOptions.IgnoreAllSpecialCharacters, TextInputOptions.UppercaseOnly }));
            // Options that contradict each other are refused in the constructor with an
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new UITextInputField(0, 0, 100, "", t => { }, TextInputOptions.LowercaseOnly, TextInputOptions.UppercaseOnly));
        }
    }
}
