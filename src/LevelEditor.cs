using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Grappling_Game
{
    /// <summary>
    /// The level editor: paints a level's tiles, object spawns and flags with the mouse, copies
    /// regions, edits objects' properties, and saves, opens and deletes custom levels and
    /// playlists. The level is never stepped here; Test plays it in a World of its own.
    /// </summary>
    public class LevelEditor : World
    {
        private const int RowHeight = 30;

        private static readonly string[] LayerNames = { "Foreground", "Midground", "Objects", "Flags" };
        // The Edit.Layers bit of each painting layer.
        private static readonly int[] LayerBits = { 4, 2, 1 };

        public Level Level { get; private set; }

        private LevelEditorState state;
        private SelectionType selectionType;
        // The painting layer: an index into LayerNames.
        private int layer;
        // The tile or object index painted on each of the first three layers.
        private readonly int[] brushes = new int[3];
        private bool painting, erasing;
        // The cell painted last in a drag.
        private Point lastCell;
        private Point selectionStart, selectionEnd;
        private Edit clipboard;
        // Set when Test hands the level to Game1, and cleared once the editor runs again.
        private bool testing;

        private readonly UIPane toolbar;
        private readonly UIText helpText;
        private readonly UIText statusText;
        private readonly UIText messageText;
        private int messageTimer;

        // The open popup, and the one put aside while a file picker opened from it is shown.
        private UIPane popup;
        private UIPane returnPopup;
        // A popup button's work, run on the next frame, once every field has reported its text.
        private Action pendingAction;
        // The popup form being built.
        private List<UIObject> form;
        private int formX, formY, formWidth, formRows;

        private UINumberInputField widthField, heightField;
        private UITextInputField nameField, titleField;
        private UIText playlistText;
        private List<string> playlistLevels;

        // The object whose properties the popup edits, its cell, and the field of each property.
        private GameObject editedObject;
        private Point editedCell;
        private List<KeyValuePair<EditableProperty, UIObject>> propertyFields;

        /// <summary>
        /// Opens the editor on an empty level and asks for the size of a new one.
        /// </summary>
        public LevelEditor(Game1 game, int unitSize, PhysicsManager physics) : this(game, unitSize, physics, new Level(32, 18))
        {
            OpenNewLevelPopup();
        }

        public LevelEditor(Game1 game, int unitSize, PhysicsManager physics, Level level) : base(game, unitSize, physics, new Vector2(16, 9), 0.25f)
        {
            SpriteFont font = ResourceManager.EditorUIFont;
            DrawWorldGrid = true;

            toolbar = new UIPane(0, 0, ViewportWidth, 44, new Color(20, 30, 45), new UIObject[] {
                    new UITextButton("New", b => OpenNewLevelPopup(), 0, 0, true),
                    new UITextButton("Open", b => OpenFilePicker("Open a custom level", OnOpenPicked, false), 0, 0, true),
                    new UITextButton("Save", b => OpenSavePopup(), 0, 0, true),
                    new UITextButton("Delete Level", b => OpenFilePicker("Delete a custom level", OnDeletePicked, false), 0, 0, true),
                    new UITextButton("New Playlist", b => OpenPlaylistPopup(), 0, 0, true),
                    new UITextButton("Delete Playlist", b => OpenDeletePlaylistPopup(), 0, 0, true),
                    new UITextButton("Background", OnBackgroundClicked, 0, 0, true),
                    new UITextButton("Test", OnTestClicked, 0, 0, true),
                    new UITextButton("Main Menu", b => Leave(() => game.OnMainMenuClicked(b)), 0, 0, true)
                }, null, PaddingLevel.Small);
            Add(toolbar);

            Add(new UIText("H: Show/Hide help", font, 10, 52, Color.White, new Shadow(1, Color.Black)));
            helpText = new UIText("1 / 2 / 3 / 4: Paint foreground tiles / midground tiles / objects / flags\n" +
                "Q / E or mouse wheel: Previous / next tile or object\n" +
                "Left click or drag: Paint (on flags: toggle a flag)\n" +
                "Right click or drag: Erase\n" +
                "Ctrl + click an object: Edit its properties\n" +
                "W A S D, arrow keys or middle drag: Pan\n" +
                "Shift + drag: Select a region\n" +
                "Ctrl + C / X / V: Copy / cut the region, paste it at the mouse\n" +
                "Escape: Clear the selection, close a popup\n" +
                "Test: Play the level (Escape returns here)", font, 10, 52 + font.LineSpacing, Color.White, new Shadow(1, Color.Black));
            Add(helpText);
            statusText = new UIText("", font, 10, ViewportHeight - font.LineSpacing - 8, Color.White, new Shadow(1, Color.Black));
            Add(statusText);
            messageText = new UIText("", font, 10, ViewportHeight - font.LineSpacing * 2 - 12, Color.Yellow, new Shadow(1, Color.Black));
            messageText.IsActive = false;
            Add(messageText);

            SetLevel(level);
            Focus = level.Dimensions / 2;
        }

        #region Level
        /// <summary>
        /// Makes the level the one edited, with only its complex objects spawned (the rest are
        /// drawn from their prototypes).
        /// </summary>
        private void SetLevel(Level level)
        {
            ClearGameObjects();
            Level = level;
            Add(level);
            // The editor draws the level itself, with its flags, so the world's own pass skips it.
            level.IsActive = false;
            level.SpawnGameObjects(true);
            selectionType = SelectionType.None;
        }

        private bool InLevel(Point cell)
        {
            return cell.X >= 0 && cell.Y >= 0 && cell.X < Level.Width && cell.Y < Level.Height;
        }

        /// <summary>
        /// Paints the brush of the current layer on the cell, or erases that layer there. An
        /// object is not painted over another, so its properties are kept until it is erased.
        /// </summary>
        private void Paint(Point cell, bool erase)
        {
            if (layer == 2 && !erase && ResourceManager.GameObjects.Count == 0)
                return;

            int value = erase ? -1 : brushes[layer];
            int current = layer == 0 ? Level.GetForegroundTile(cell.X, cell.Y) : layer == 1 ? Level.GetMidgroundTile(cell.X, cell.Y) : Level.GetSpawnValue(cell.X, cell.Y);
            if (current == value || (layer == 2 && !erase && current != -1))
                return;

            Level.ApplyEdit(new Edit(new Rectangle(cell.X, cell.Y, 1, 1), LayerBits[layer], value, value, value, ""));
        }

        private Rectangle Selection
        {
            get
            {
                return new Rectangle(Math.Min(selectionStart.X, selectionEnd.X), Math.Min(selectionStart.Y, selectionEnd.Y),
                    Math.Abs(selectionStart.X - selectionEnd.X) + 1, Math.Abs(selectionStart.Y - selectionEnd.Y) + 1);
            }
        }

        /// <summary>
        /// Copies the selected region to the clipboard; a cut then empties it, its flags and
        /// spawned objects included.
        /// </summary>
        private void Copy(bool cut)
        {
            if (selectionType != SelectionType.Region)
            {
                ShowMessage("Select a region first (Shift + drag)");
                return;
            }

            Rectangle bounds = Selection;
            clipboard = new Edit(bounds, 7, Level.GetForegroundChunk(bounds), Level.GetMidgroundChunk(bounds), Level.GetSpawnValueChunk(bounds),
                Level.GetComplexObjectChunk(bounds, cut), Level.GetFlagChunk(bounds));

            if (cut)
            {
                for (int y = bounds.Top; y < bounds.Bottom; y++)
                    for (int x = bounds.Left; x < bounds.Right; x++)
                        if (Level.GetFlag(x, y) != "")
                            Level.ToggleFlag(x, y);
                Level.ApplyEdit(new Edit(bounds, 7, -1, -1, -1, ""));
            }
            ShowMessage((cut ? "Cut " : "Copied ") + bounds.Width + " x " + bounds.Height + " cells");
        }

        /// <summary>
        /// Pastes the clipboard with its top-left corner on the cell; the part past the level's
        /// edges is left out. The pasted region becomes the selection.
        /// </summary>
        private void Paste(Point cell)
        {
            if (clipboard == null)
            {
                ShowMessage("Copy a region first (Ctrl + C)");
                return;
            }

            clipboard.Bounds = new Rectangle(cell, clipboard.Bounds.Size);
            Level.ApplyEdit(clipboard);

            selectionStart = cell;
            selectionEnd = new Point(Math.Min(clipboard.Bounds.Right, Level.Width) - 1, Math.Min(clipboard.Bounds.Bottom, Level.Height) - 1);
            selectionType = SelectionType.Region;
        }
        #endregion

        #region Loop
        public override void Update()
        {
            // Back from a test: the test world took the level, so it is set up here again.
            if (testing)
            {
                testing = false;
                SetLevel(Level);
                state = LevelEditorState.Default;
            }

            if (messageTimer > 0 && --messageTimer == 0)
                messageText.IsActive = false;

            switch (state)
            {
                // The transitions last until the left button is up, so the click that opened or
                // closed a popup is not passed on.
                case LevelEditorState.OpenPopup:
                case LevelEditorState.FilePickerToPopup:
                    if (!InputManager.GetMouseButton(MouseButtons.Left))
                        state = LevelEditorState.Popup;
                    break;
                case LevelEditorState.PopupToFilePicker:
                    if (!InputManager.GetMouseButton(MouseButtons.Left))
                        state = LevelEditorState.OpenFilePicker;
                    break;
                case LevelEditorState.ClosePopup:
                    if (!InputManager.GetMouseButton(MouseButtons.Left))
                        state = LevelEditorState.Default;
                    break;
                case LevelEditorState.Popup:
                case LevelEditorState.OpenFilePicker:
                    if (pendingAction != null)
                        RunPendingAction();
                    else
                    {
                        popup.Update();
                        if (InputManager.GetKeyDown(Keys.Escape))
                            CancelPopup();
                    }
                    break;
                case LevelEditorState.Closing:
                    RunPendingAction();
                    break;
                default:
                    toolbar.Update();
                    // A toolbar button may have opened a popup.
                    if (state == LevelEditorState.Default || state == LevelEditorState.Moving || state == LevelEditorState.Selecting)
                        EditLevel();
                    break;
            }

            Point cell = MouseCell();
            statusText.Text = LayerNames[layer] + ": " + BrushName() + "    Cell " + cell.X + ", " + cell.Y + "    Level '" + Level.LevelID + "' " +
                Level.Width + " x " + Level.Height + "    Background " + Level.BackgroundID;
        }

        private Point MouseCell()
        {
            Vector2 point = ViewportToWorldPoint(InputManager.GetMousePosition());
            return new Point((int)Math.Floor(point.X), Level.Height - 1 - (int)Math.Floor(point.Y));
        }

        private string BrushName()
        {
            if (layer == 3)
                return "Flag";
            if (layer < 2)
                return "Tile " + brushes[layer];
            if (ResourceManager.GameObjects.Count == 0)
                return "none";
            return brushes[2] + " " + ResourceManager.GameObjects[brushes[2]].GetType().Name;
        }

        /// <summary>
        /// The keys and clicks of the editing state, as the help text lists them.
        /// </summary>
        private void EditLevel()
        {
            Point cell = MouseCell();
            bool onLevel = InLevel(cell) && !toolbar.IsMouseOver();
            bool ctrl = InputManager.IsControlKeyPressed() || InputManager.GetKey(Keys.LeftControl) || InputManager.GetKey(Keys.RightControl);

            if (InputManager.GetKeyDown(Keys.H))
                helpText.IsActive = !helpText.IsActive;

            Keys[] layerKeys = { Keys.D1, Keys.D2, Keys.D3, Keys.D4 };
            for (int i = 0; i < layerKeys.Length; i++)
                if (InputManager.GetKeyDown(layerKeys[i]))
                    layer = i;

            int step = (InputManager.GetKeyDown(Keys.E) ? 1 : 0) - (InputManager.GetKeyDown(Keys.Q) ? 1 : 0) - Math.Sign(InputManager.GetMouseScroll());
            int[] brushCounts = { ResourceManager.ForegroundTiles.Count, ResourceManager.MidgroundTiles.Count, ResourceManager.GameObjects.Count };
            if (step != 0 && layer < 3 && brushCounts[layer] > 0)
                brushes[layer] = (brushes[layer] + step + brushCounts[layer]) % brushCounts[layer];

            // Panning, by keys or by dragging with the middle button
            Vector2 pan = Vector2.Zero;
            if (InputManager.GetKey(Keys.A) || InputManager.GetKey(Keys.Left)) pan.X--;
            if (InputManager.GetKey(Keys.D) || InputManager.GetKey(Keys.Right)) pan.X++;
            if (InputManager.GetKey(Keys.W) || InputManager.GetKey(Keys.Up)) pan.Y++;
            if (InputManager.GetKey(Keys.S) || InputManager.GetKey(Keys.Down)) pan.Y--;
            Focus += pan * PanSpeed;
            if (InputManager.GetMouseButtonDown(MouseButtons.Middle))
                state = LevelEditorState.Moving;
            if (state == LevelEditorState.Moving)
            {
                Vector2 move = InputManager.GetMouseMove();
                Focus += new Vector2(-move.X, move.Y) / UnitSize;
                if (!InputManager.GetMouseButton(MouseButtons.Middle))
                    state = LevelEditorState.Default;
            }
            Focus = Vector2.Clamp(Focus, Vector2.Zero, Level.Dimensions);

            if (state == LevelEditorState.Selecting)
            {
                selectionEnd = new Point(MathHelper.Clamp(cell.X, 0, Level.Width - 1), MathHelper.Clamp(cell.Y, 0, Level.Height - 1));
                if (!InputManager.GetMouseButton(MouseButtons.Left))
                    state = LevelEditorState.Default;
                return;
            }

            if (onLevel && InputManager.GetMouseButtonDown(MouseButtons.Left))
            {
                if (InputManager.IsShiftPressed())
                {
                    selectionStart = selectionEnd = cell;
                    selectionType = SelectionType.Region;
                    state = LevelEditorState.Selecting;
                    return;
                }
                if (ctrl)
                {
                    OpenPropertiesPopup(cell);
                    return;
                }
                painting = true;
                lastCell = cell;
                if (layer == 3)
                {
                    int flagCount = Level.usedFlags.Count;
                    Level.ToggleFlag(cell.X, cell.Y);
                    if (Level.GetFlag(cell.X, cell.Y) == "" && Level.usedFlags.Count == flagCount)
                        ShowMessage("All " + Level.flagStrings.Count + " flags are in use");
                }
            }
            if (onLevel && InputManager.GetMouseButtonDown(MouseButtons.Right))
            {
                erasing = true;
                lastCell = cell;
                if (layer == 3 && Level.GetFlag(cell.X, cell.Y) != "")
                    Level.ToggleFlag(cell.X, cell.Y);
            }
            painting &= InputManager.GetMouseButton(MouseButtons.Left);
            erasing &= InputManager.GetMouseButton(MouseButtons.Right);
            if ((painting || erasing) && layer < 3 && !toolbar.IsMouseOver())
            {
                // A quick drag skips cells between frames, so the cells on the line from the last
                // one are painted too.
                int steps = Math.Max(1, Math.Max(Math.Abs(cell.X - lastCell.X), Math.Abs(cell.Y - lastCell.Y)));
                for (int i = 1; i <= steps; i++)
                {
                    Point next = new Point(lastCell.X + (cell.X - lastCell.X) * i / steps, lastCell.Y + (cell.Y - lastCell.Y) * i / steps);
                    if (InLevel(next))
                        Paint(next, erasing);
                }
                lastCell = cell;
            }

            if (ctrl && InputManager.GetKeyDown(Keys.C))
                Copy(false);
            else if (ctrl && InputManager.GetKeyDown(Keys.X))
                Copy(true);
            else if (ctrl && InputManager.GetKeyDown(Keys.V) && onLevel)
                Paste(cell);

            if (InputManager.GetKeyDown(Keys.Escape))
                selectionType = SelectionType.None;
        }

        private void RunPendingAction()
        {
            Action action = pendingAction;
            pendingAction = null;
            action();
        }

        private void ShowMessage(string message)
        {
            messageText.Text = message;
            messageText.IsActive = true;
            // About three seconds, as test mode's messages
            messageTimer = 3 * 60;
        }

        /// <summary>
        /// Draws the level with its flags, the objects that are not spawned here (as their
        /// prototypes' sprites), the level's edges, the cell under the mouse and the selection.
        /// </summary>
        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);
            Level.Draw(sb, true);

            FloatRect view = DrawingRect;
            for (int row = 0; row < Level.Height; row++)
            {
                for (int column = 0; column < Level.Width; column++)
                {
                    int spawn = Level.GetSpawnValue(column, row);
                    Vector2 position = new Vector2(column, Level.Height - 1 - row);
                    if (spawn == -1 || !view.Contains(position))
                        continue;
                    // Edited objects are spawned and draw themselves; they are outlined.
                    if (Level.GetComplexString(column, row) != "")
                        DrawRect(sb, Space.World, position, Vector2.One, ViewportToWorldScale(2f), Color.Yellow * 0.7f, Layers.Foreground2);
                    else
                        DrawPrototype(sb, spawn, position, 1f);
                }
            }

            float thickness = ViewportToWorldScale(2f);
            DrawRect(sb, Space.World, Vector2.Zero, Level.Dimensions, thickness, Color.White, Layers.Debug);

            Point cell = MouseCell();
            if ((state == LevelEditorState.Default || state == LevelEditorState.Moving) && InLevel(cell))
            {
                Vector2 position = new Vector2(cell.X, Level.Height - 1 - cell.Y);
                if (layer == 0)
                    DrawSprite(sb, Space.World, ResourceManager.ForegroundTiles[brushes[0]], position, Vector2.One, Color.White * 0.5f, SpriteEffects.None, Layers.Foreground2);
                else if (layer == 1)
                    DrawSprite(sb, Space.World, ResourceManager.MidgroundTiles[brushes[1]], position, Vector2.One, Color.White * 0.5f, SpriteEffects.None, Layers.Foreground2);
                else if (layer == 2 && ResourceManager.GameObjects.Count > 0)
                    DrawPrototype(sb, brushes[2], position, 0.5f);
                DrawRect(sb, Space.World, position, Vector2.One, thickness, Color.White, Layers.Debug);
            }

            if (selectionType == SelectionType.Region)
            {
                Rectangle bounds = Selection;
                DrawRect(sb, Space.World, new Vector2(bounds.X, Level.Height - bounds.Bottom), new Vector2(bounds.Width, bounds.Height), thickness, Color.Orange, Layers.Debug);
            }
            else if (selectionType == SelectionType.Object)
                DrawRect(sb, Space.World, new Vector2(editedCell.X, Level.Height - 1 - editedCell.Y), Vector2.One, thickness, Color.Orange, Layers.Debug);
        }

        private void DrawPrototype(SpriteBatch sb, int index, Vector2 position, float alpha)
        {
            GameObject prototype = ResourceManager.GameObjects[index];
            if (prototype.Texture != null)
                DrawSprite(sb, Space.World, prototype.Texture, position, prototype.Size, prototype.ColorTint * alpha, SpriteEffects.None, Layers.Foreground);
            else
                DrawRectFilled(sb, Space.World, position, Vector2.One, Color.Magenta * 0.6f * alpha, Layers.Foreground);
        }
        #endregion

        #region Toolbar
        private void OnBackgroundClicked(UIButton button)
        {
            Level.ChangeBackground((Level.BackgroundID + 1) % ResourceManager.Backgrounds.Count);
            ShowMessage("Background " + Level.BackgroundID);
        }

        /// <summary>
        /// Hands the level to Game1 to play; a player must be placed first.
        /// </summary>
        private void OnTestClicked(UIButton button)
        {
            int playerIndex = ResourceManager.GameObjects.FindIndex(o => o is Player);
            bool placed = false;
            for (int row = 0; row < Level.Height; row++)
                for (int column = 0; column < Level.Width; column++)
                    placed |= playerIndex != -1 && Level.GetSpawnValue(column, row) == playerIndex;
            if (!placed)
            {
                ShowMessage("Place a player (object " + playerIndex + ") before testing");
                return;
            }

            Leave(() =>
            {
                // The test world draws and updates the level itself.
                Level.IsActive = true;
                testing = true;
                game.TestLevel();
            });
        }

        /// <summary>
        /// Leaves the editor on the next frame, out of the toolbar's update.
        /// </summary>
        private void Leave(Action leave)
        {
            pendingAction = leave;
            state = LevelEditorState.Closing;
        }
        #endregion

        #region Popups
        /// <summary>
        /// Starts a popup form centred on the screen, with room for the given number of rows
        /// between its title and its buttons.
        /// </summary>
        private void BeginForm(string title, int width, int rows)
        {
            formWidth = width;
            formX = (ViewportWidth - width) / 2;
            formY = (ViewportHeight - (rows + 2) * RowHeight) / 2;
            formRows = 1;
            form = new List<UIObject> { new UIText(title, ResourceManager.EditorUIFont, formX + 10, formY + 8, Color.White) };
        }

        /// <summary>
        /// Adds a labelled row (of the given height in rows) and returns its y; fields start at
        /// formX + 160.
        /// </summary>
        private int AddRow(string label, int rows = 1)
        {
            int y = formY + 6 + formRows * RowHeight;
            formRows += rows;
            if (label != null)
                form.Add(new UIText(label, ResourceManager.EditorUIFont, formX + 10, y + 2, Color.White));
            return y;
        }

        /// <summary>
        /// Lays the buttons out on the form's last row and opens the form in place of any open
        /// popup.
        /// </summary>
        private void ShowForm(LevelEditorState transition, params UITextButton[] buttons)
        {
            int x = formX + 10;
            int y = AddRow(null);
            foreach (UITextButton button in buttons)
            {
                button.Position = new Vector2(x, y);
                x += (int)button.Size.X + 10;
                form.Add(button);
            }

            if (popup != null)
                Remove(popup);
            popup = new UIPane(formX, formY, formWidth, formRows * RowHeight + 12, new Color(30, 40, 60) * 0.95f, form.ToArray(), null, PaddingLevel.None, false, false);
            Add(popup);
            state = transition;
        }

        /// <summary>
        /// A popup button whose work runs on the next frame.
        /// </summary>
        private UITextButton Button(string text, Action action)
        {
            return new UITextButton(text, b => pendingAction = action, 0, 0, true);
        }

        private void ClosePopup()
        {
            if (popup != null)
                Remove(popup);
            popup = null;
            returnPopup = null;
            editedObject = null;
            if (selectionType == SelectionType.Object)
                selectionType = SelectionType.None;
            state = LevelEditorState.ClosePopup;
        }

        /// <summary>
        /// Escape or Cancel: a file picker opened from a popup goes back to it, any other popup
        /// closes.
        /// </summary>
        private void CancelPopup()
        {
            if (returnPopup != null)
                BackToPopup(null);
            else
                ClosePopup();
        }

        private void Confirm(string question, Action onYes)
        {
            BeginForm(question, Math.Max(300, (int)ResourceManager.EditorUIFont.MeasureString(question).X + 20), 0);
            ShowForm(LevelEditorState.OpenPopup, Button("Yes", onYes), Button("No", ClosePopup));
        }

        private void OpenNewLevelPopup()
        {
            BeginForm("New level (5 to 256 cells a side)", 360, 2);
            widthField = new UINumberInputField(formX + 160, AddRow("Width"), 180, Level.Width, v => { }, false, 5, 256);
            form.Add(widthField);
            heightField = new UINumberInputField(formX + 160, AddRow("Height"), 180, Level.Height, v => { }, false, 5, 256);
            form.Add(heightField);
            ShowForm(LevelEditorState.OpenPopup, Button("Create", () =>
            {
                ClosePopup();
                SetLevel(new Level((int)widthField.Value, (int)heightField.Value));
                Focus = Level.Dimensions / 2;
            }), Button("Cancel", ClosePopup));
        }

        private void OpenSavePopup()
        {
            BeginForm("Save level", 420, 1);
            nameField = new UITextInputField(formX + 160, AddRow("Name"), 240, Level.LevelID, t => { }, 40, TextInputOptions.IgnoreSpecialExceptUnderscoreDashAndSpace);
            form.Add(nameField);
            ShowForm(LevelEditorState.OpenPopup, Button("Save", () =>
            {
                string name = nameField.Text.Trim();
                if (name == "")
                    ShowMessage("Type a name to save the level under");
                else if (Level.FileExists(name))
                    Confirm("'" + name + "' exists. Overwrite it?", () => SaveLevel(name));
                else
                    SaveLevel(name);
            }), Button("Cancel", ClosePopup));
        }

        private void SaveLevel(string name)
        {
            ClosePopup();
            Level.Save(name);
            ShowMessage("Saved '" + name + "'");
        }

        /// <summary>
        /// Lists the custom levels; from a popup (fromPopup), that popup is put aside until a level
        /// is picked or the picker is cancelled.
        /// </summary>
        private void OpenFilePicker(string title, OnFileSelected onPicked, bool fromPopup)
        {
            if (game.CustomLevels.Length == 0)
            {
                ShowMessage("There are no custom levels yet");
                return;
            }

            BeginForm(title, 420, 8);
            form.Add(new UIFilePicker(formX + 10, AddRow(null, 8), 400, 8, "Content/Levels/Custom Levels", onPicked, false, true, FilenameOptions.NameWithoutExtension, "lvl"));
            if (fromPopup)
            {
                Remove(popup);
                returnPopup = popup;
                popup = null;
            }
            ShowForm(fromPopup ? LevelEditorState.PopupToFilePicker : LevelEditorState.OpenPopup, Button("Cancel", CancelPopup));
        }

        private void OnOpenPicked(string name)
        {
            pendingAction = () =>
            {
                ClosePopup();
                SetLevel(new Level(name, LevelLocation.Custom));
                Focus = Level.Dimensions / 2;
                ShowMessage("Opened '" + name + "'");
            };
        }

        private void OnDeletePicked(string name)
        {
            pendingAction = () => Confirm("Delete the custom level '" + name + "'?", () =>
            {
                ClosePopup();
                Level.Delete(name);
                ShowMessage("Deleted '" + name + "'");
            });
        }

        private void OpenPlaylistPopup()
        {
            playlistLevels = new List<string>();
            BeginForm("New playlist", 560, 2);
            titleField = new UITextInputField(formX + 160, AddRow("Title"), 380, "Playlist title", t => { }, 40, TextInputOptions.IgnoreSpecialExceptUnderscoreDashAndSpace);
            form.Add(titleField);
            playlistText = new UIText("(add levels in the order to play them)", ResourceManager.EditorUIFont, formX + 160, AddRow("Levels") + 2, Color.White);
            form.Add(playlistText);
            ShowForm(LevelEditorState.OpenPopup, Button("Add Level", () => OpenFilePicker("Add a level to the playlist", name => pendingAction = () => BackToPopup(name), true)),
                Button("Save", () =>
                {
                    string title = titleField.Text.Trim();
                    if (title == "")
                        ShowMessage("Type a title for the playlist");
                    else if (playlistLevels.Count == 0)
                        ShowMessage("Add a level to the playlist");
                    else if (Directory.Exists("Content/Levels/Playlists/" + title))
                        Confirm("The playlist '" + title + "' exists. Replace it?", () => SavePlaylist(title, playlistLevels));
                    else
                        SavePlaylist(title, playlistLevels);
                }), Button("Cancel", ClosePopup));
        }

        /// <summary>
        /// Closes the file picker and shows the playlist popup again, with the picked level (if
        /// any, and not already listed) added.
        /// </summary>
        private void BackToPopup(string pickedLevel)
        {
            Remove(popup);
            popup = returnPopup;
            returnPopup = null;
            Add(popup);
            state = LevelEditorState.FilePickerToPopup;
            if (pickedLevel != null && !playlistLevels.Contains(pickedLevel))
            {
                playlistLevels.Add(pickedLevel);
                playlistText.Text = string.Join(", ", playlistLevels);
            }
        }

        /// <summary>
        /// Saves the playlist, which moves its levels out of the custom levels into its folder.
        /// </summary>
        private void SavePlaylist(string title, List<string> levels)
        {
            ClosePopup();
            new LevelSequence(title, levels).Save();
            ShowMessage("Saved the playlist '" + title + "'");
        }

        private void OpenDeletePlaylistPopup()
        {
            string[] playlists = Directory.GetDirectories("Content/Levels/Playlists").Select(Path.GetFileName).ToArray();
            if (playlists.Length == 0)
            {
                ShowMessage("There are no playlists");
                return;
            }

            BeginForm("Delete a playlist (its levels return to the custom levels)", 480, 8);
            UIObject[] items = Utility.OrderAlphabetically(playlists, false).Select(title =>
            {
                UITextButton button = new UITextButton(title, b => pendingAction = () => Confirm("Delete the playlist '" + title + "'?", () =>
                {
                    ClosePopup();
                    LevelSequence.Delete(title);
                    ShowMessage("Deleted the playlist '" + title + "'");
                }), 0, 0, true);
                button.Size = new Vector2(450, button.Size.Y);
                return (UIObject)button;
            }).ToArray();
            form.Add(new UIScrollView(formX + 10, AddRow(null, 8), 460, 8 * RowHeight - 10, Color.LightGray, true, false, true, items));
            ShowForm(LevelEditorState.OpenPopup, Button("Cancel", ClosePopup));
        }

        /// <summary>
        /// Opens a popup with a field for each property the object in the cell lets the player
        /// edit: a number field, the MovementState list, or a text field read by the property's
        /// wrapper. The values are written on Done as the cell's complex string.
        /// </summary>
        private void OpenPropertiesPopup(Point cell)
        {
            int index = Level.GetSpawnValue(cell.X, cell.Y);
            if (index == -1 || !ResourceManager.GameObjects[index].Editable)
            {
                ShowMessage(index == -1 ? "There is no object there" : "That object has no properties to edit");
                return;
            }

            GameObject prototype = ResourceManager.GameObjects[index];
            editedObject = (GameObject)prototype.Clone();
            editedObject.AccessibleIDs = prototype.AccessibleIDs;
            editedObject.ComplexSetup(Level.GetComplexString(cell.X, cell.Y));
            editedCell = cell;
            selectionType = SelectionType.Object;

            // The move state list opens below its field, so it comes last, above room for the list.
            List<EditableProperty> properties = editedObject.AccessibleIDs.Select(id => editedObject.Properties[id]).OrderBy(p => p.PropertyType == typeof(MovementState)).ToList();
            bool hasList = properties.Any(p => p.PropertyType == typeof(MovementState));
            BeginForm("Properties of " + prototype.GetType().Name + " at " + cell.X + ", " + cell.Y + " (empty text keeps a value)", 520, properties.Count + (hasList ? 5 : 0));
            propertyFields = new List<KeyValuePair<EditableProperty, UIObject>>();
            foreach (EditableProperty property in properties)
            {
                string saved = property.ToString();
                object value;
                property.TryParse(saved.Substring(saved.IndexOf('|') + 1), out value);

                int y = AddRow(property.Name);
                UIObject field;
                if (property.PropertyType == typeof(float) || property.PropertyType == typeof(int))
                    field = new UINumberInputField(formX + 160, y, 340, Convert.ToSingle(value), v => { }, property.PropertyType == typeof(float));
                else if (property.PropertyType == typeof(MovementState))
                    field = new UIPopupField<MovementState>(formX + 160, y, 340, PopupFieldOptionPositioning.BelowLeftAligned, 5, (MovementState)value, v => { });
                else
                    field = new UITextInputField(formX + 160, y, 340, value.ToString(), t => { }, 60);
                form.Add(field);
                propertyFields.Add(new KeyValuePair<EditableProperty, UIObject>(property, field));
            }
            if (hasList)
                AddRow(null, 5);
            ShowForm(LevelEditorState.OpenPopup, Button("Done", ApplyProperties), Button("Cancel", ClosePopup));
        }

        /// <summary>
        /// Gives the edited object each field's value, then writes its save string into the cell,
        /// which spawns it again. Values the property refuses (out of its range, or unreadable)
        /// are named in a message and left as they were.
        /// </summary>
        private void ApplyProperties()
        {
            List<string> refused = new List<string>();
            foreach (KeyValuePair<EditableProperty, UIObject> pair in propertyFields)
            {
                EditableProperty property = pair.Key;
                object value = null;
                if (pair.Value is UINumberInputField)
                {
                    float number = ((UINumberInputField)pair.Value).Value;
                    value = property.PropertyType == typeof(int) ? (object)(int)number : number;
                }
                else if (pair.Value is UIPopupField<MovementState>)
                    value = ((UIPopupField<MovementState>)pair.Value).SelectedValue;
                // '[' and '|' would split the save string, so they are dropped.
                else if (((UITextInputField)pair.Value).Text != "" && !property.TryParse(((UITextInputField)pair.Value).Text.Replace("[", "").Replace("|", ""), out value))
                {
                    refused.Add(property.Name);
                    continue;
                }

                string wanted = "[" + property.ID + "|" + Utility.RemoveSpaces(value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture));
                if (value == null || property.ToString() == wanted)
                    continue;
                property.ChangeValue(value);
                if (property.ToString() != wanted)
                    refused.Add(property.Name);
            }

            int index = Level.GetSpawnValue(editedCell.X, editedCell.Y);
            Level.ApplyEdit(new Edit(new Rectangle(editedCell.X, editedCell.Y, 1, 1), LayerBits[2], -1, -1, index, editedObject.ToString()));
            ClosePopup();
            if (refused.Count > 0)
                ShowMessage("Not changed (out of range or unreadable): " + string.Join(", ", refused));
        }
        #endregion
    }
}
