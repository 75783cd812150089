/*
 * Holds a tile-based level as parallel grids (foreground tiles, midground tiles, object spawn ids,
 * per-cell object strings and flag names), reads and writes them in a text .lvl format, and turns
 * them into world objects. Grid rows run from the top of the file, so cell [i, j] sits at world
 * position (j, Height - 1 - i). Load or the size constructor fills the grids. Once the level is in
 * a world, GenerateColliders merges solid tiles into rectangle colliders and SpawnGameObjects
 * creates objects from the spawn grid; Reset repeats both after emptying the world. Editor calls
 * (ApplyEdit, ToggleFlag, the chunk getters) read or change the grids and keep spawnedGameObjects
 * in step for objects built from strings, while the Add...GrapplePoints methods place rows of
 * level-selection points instead of reading the grids.
 */
using System.Collections.Generic;
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
  /// <summary>
  /// A GameObject that owns the level grids; its own Draw renders the background and tiles, while
  /// colliders and spawned objects are separate world objects it tracks.
  /// </summary>
  public class Level : GameObject
  {
    // Level layout
    int[,] foregroundTiles;
    /// <summary>
    /// Every grid is sized [Height, Width] and indexed [row, column], row 0 being the top line of
    /// the file; -1 marks an empty cell in the int grids.
    /// </summary>
    int[,] midgroundTiles;
    /// <summary>
    /// Each cell holds an index into ResourceManager.GameObjects, or -1; when the matching cell in
    /// complexObjectStrings is non-empty the object is built by World.Complexify instead of cloned.
    /// </summary>
    int[,] gameObjectSpawnPoints;
    string[,] complexObjectStrings;

    /// <summary>
    /// Four-letter flag name per cell, or an empty string; Load reads exactly four characters after
    /// the 'f' prefix, so names must keep that length.
    /// </summary>
    string[,] flags;
    /// <summary>
    /// flagStrings and flagColors are parallel lists: the flag at index k is drawn in the colour at
    /// index k, e.g. GOLD at index 6 uses Color.Gold.
    /// </summary>
    public static List<string> flagStrings = new List<string>() { "AQUA", "BLUE", "COCO", "DRAB", "EBON", "FERN", "GOLD", "IRIS", "JADE"};
    public static List<Color> flagColors = new List<Color>()
    {
      Color.Aqua,
      Color.DarkBlue,
      Color.Sienna,
      Color.Olive,
      Color.Black,
      Color.SpringGreen,
      Color.Gold,
      Color.MediumOrchid,
      Color.MediumSeaGreen
    };
    /// <summary>
    /// Names of flags currently placed; ToggleFlag hands out the first name in flagStrings that is
    /// not listed here.
    /// </summary>
    public List<string> usedFlags;

    // Custom data relating to the level
    public int BackgroundID { get; private set; }

    // Location type of level, so that the parent World class doesn't need to know how to locate the appropriate level
    public LevelLocation Location { get; set; }

    // Level distinctiveness data
    public string LevelID { get; private set; }

    // Dimensions of the level
    public int Width { get { return foregroundTiles.GetLength(1); } }
    /// <summary>
    /// Width and Height come from foregroundTiles, so that grid must be allocated before either is
    /// read.
    /// </summary>
    public int Height { get { return foregroundTiles.GetLength(0); } }
    public Vector2 Dimensions { get { return new Vector2(Width, Height); } }

    // Collection of level colliders
    List<GameObject> colliders;

    /// <summary>
    /// Objects this level put into the world (spawned objects and grapple points), kept so Reset
    /// and RemoveObjectAt can take them out again.
    /// </summary>
    List<GameObject> spawnedGameObjects;

    /// <summary>
    /// Location is set before Load because Load picks the folder from it, and both lists are
    /// created first because Load checks spawnedGameObjects.
    /// </summary>
    public Level(string levelID, LevelLocation location = LevelLocation.Normal)
    {
      Location = location;

      colliders = new List<GameObject>();
      spawnedGameObjects = new List<GameObject>();

      Load(levelID);
    }

    /// <summary>
    /// Creates an empty level of the given size; Location is Custom so Save and FileExists use the
    /// custom-level folder.
    /// </summary>
    public Level(int width, int height)
    {
      Location = LevelLocation.Custom;

      Size = new Vector2(width, height);

      LevelID = "Untitled";

      colliders = new List<GameObject>();

      foregroundTiles = new int[height, width];
      midgroundTiles = new int[height, width];
      gameObjectSpawnPoints = new int[height, width];
      complexObjectStrings = new string[height, width];
      flags = new string[height, width];

      spawnedGameObjects = new List<GameObject>();

      usedFlags = new List<string>();

      // Cells start at -1 and empty strings so drawing, colliders and Save treat them as empty; a
      // new int grid would otherwise be all 0, which is a valid tile index.
      for (int i = 0; i < Height; ++i)
      {
        for (int j = 0; j < Width; ++j)
        {
          foregroundTiles[i, j] = -1;
          midgroundTiles[i, j] = -1;
          gameObjectSpawnPoints[i, j] = -1;
          complexObjectStrings[i, j] = "";
          flags[i, j] = "";
        }
      }
    }

    /// <summary>
    /// Only empties the two tracking lists; objects already in the world are not removed here.
    /// </summary>
    public override void Start()
    {
      colliders.Clear();
      spawnedGameObjects.Clear();
    }

    /// <summary>
    /// Resets the level to its default state
    /// </summary>
    public void Reset(bool respawnPlayerAtCheckpoint = false)
    {
      // The respawn point is captured before the world is emptied below, and applied at the end to
      // whichever Player is found after respawning.
      Vector2 checkpointPosition = ParentWorld.FindObjectOfType<Player>(true).RespawnPoint;

      foreach (GameObject glob in spawnedGameObjects)
        ParentWorld.Remove(glob);

      ParentWorld.ClearGameObjects();

      // The level adds itself back after the world is emptied, because GenerateColliders needs
      // ParentWorld and the colliders and objects are added next.
      ParentWorld.Add(this);

      GenerateColliders();

      // Passing false respawns every object, not only string-built ones, and also rebuilds spike
      // colliders.
      SpawnGameObjects(false);

      if (respawnPlayerAtCheckpoint)
        ParentWorld.FindObjectOfType<Player>(false).Position = checkpointPosition;
    }

    /// <summary>
    /// Spawns all gameobjects listed in the level file
    /// </summary>
    public void SpawnGameObjects(bool complexOnly = false, bool reset = false)
    {
      // With reset, tracking starts from a fresh list instead of appending to the old one.
      if (reset)
        spawnedGameObjects = new List<GameObject>();

      // Instantiate any gameobjects specified by the level file
      for (int i = 0; i < gameObjectSpawnPoints.GetLength(0); ++i)
      {
        for (int j = 0; j < gameObjectSpawnPoints.GetLength(1); ++j)
        {
          // Cells at -1 are skipped; with complexOnly only cells that have an object string are
          // spawned.
          if (gameObjectSpawnPoints[i, j] != -1 && (!complexOnly || complexObjectStrings[i, j] != ""))
          {
            GameObject glob;

            if (complexObjectStrings[i, j] != "")
              glob = World.Complexify(gameObjectSpawnPoints[i, j], complexObjectStrings[i, j]);
            else
              glob = (GameObject)ResourceManager.GameObjects[gameObjectSpawnPoints[i, j]].Clone();

            // Row i maps to world y = rows - 1 - i, so in a 20-row level the top row i = 0 lands
            // at y = 19, and column j gives x = j.
            glob.Position = new Vector2(j, midgroundTiles.GetLength(0) - 1 - i);
            ParentWorld.Add(glob);

            spawnedGameObjects.Add(glob);
          }
        }
      }

      // Spike colliders are built only on a full spawn, not when just string-built objects are
      // recreated.
      if (!complexOnly)
        Spike.GenerateColliders(this);
    }

    /// <summary>
    /// Lays out the level-select row at y = 9: Main Menu at x 13, Custom Levels at x 18, then one
    /// point per entry of Game1.instance.Levels every 5 units from x 23, so the third level (i = 2)
    /// sits at x 33.
    /// </summary>
    public void AddLevelGrapplePoints()
    {
      // Add the Main Menu and Custom Level grapple points
      GameObject grapplePoint = new LevelGrapplePoint(new Vector2(13, 9), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), "Main Menu", LevelGrappleTypes.MainMenu);
      ParentWorld.Add(grapplePoint);

      spawnedGameObjects.Add(grapplePoint);

      grapplePoint = new LevelGrapplePoint(new Vector2(18, 9), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), "Custom Levels", LevelGrappleTypes.CustomLevelSelect);
      ParentWorld.Add(grapplePoint);

      spawnedGameObjects.Add(grapplePoint);

      // Add grapple points for each level
      string[] levels = Game1.instance.Levels;
      for (int i = 0; i < levels.Length; ++i)
      {
        string timeScore = null;
        bool noDamage = false;
        if (Game1.instance.LevelScores.ContainsKey(levels[i]))
        {
          // The stored time in seconds is shown as minutes:seconds.hundredths, e.g. 83.456 becomes
          // 01:23.45; a level with no score gets a null time and noDamage false.
          timeScore = string.Format("{0:mm\\:ss\\.ff}", TimeSpan.FromSeconds(Game1.instance.LevelScores[levels[i]].Time));
          noDamage = Game1.instance.LevelScores[levels[i]].NoDamage;
        }

        grapplePoint = new LevelGrapplePoint(new Vector2(23 + 5 * i, 9), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), levels[i], LevelGrappleTypes.Normal, timeScore, noDamage);
        ParentWorld.Add(grapplePoint);

        spawnedGameObjects.Add(grapplePoint);
      }
    }

    /// <summary>
    /// Lays out a row at y = 6: Main Menu at x 4, Standard Levels at x 9, then playlists and after
    /// them custom levels, every 5 units from x 14.
    /// </summary>
    public void AddCustomLevelGrapplePoints()
    {
      // Add the Main Menu and Standard Level grapple points
      GameObject grapplePoint = new LevelGrapplePoint(new Vector2(4, 6), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), "Main Menu", LevelGrappleTypes.MainMenu);
      ParentWorld.Add(grapplePoint);

      spawnedGameObjects.Add(grapplePoint);

      grapplePoint = new LevelGrapplePoint(new Vector2(9, 6), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), "Standard Levels", LevelGrappleTypes.LevelSelect);
      ParentWorld.Add(grapplePoint);

      spawnedGameObjects.Add(grapplePoint);
      
      // Add grappling points for each of the playlists
      int curPointX = 14;

      // Each directory path is cut after the last path delimiter, leaving only the folder name,
      // which becomes the point's label.
      string[] playlists = Directory.GetDirectories("Content/Levels/Playlists");
      for (int i = 0; i < playlists.Length; ++i)
        playlists[i] = playlists[i].Substring(playlists[i].LastIndexOf(OSInfo.FilepathDelimiter) + 1);

      foreach (string playlist in playlists)
      {
        grapplePoint = new LevelGrapplePoint(new Vector2(curPointX, 6), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), playlist, LevelGrappleTypes.Playlist);
        ParentWorld.Add(grapplePoint);

        spawnedGameObjects.Add(grapplePoint);

        curPointX += 5;

        // The cap is shared: positions 14, 19, ..., 59 give room for ten points, and reaching x 64
        // returns from the whole method, so when playlists fill them no custom levels are added.
        if (curPointX >= 64)
          return;
      }

      // Add grappling points for each custom level
      string[] customLevels = Game1.instance.CustomLevels;
      // Custom levels continue from the x where the playlists stopped.
      foreach (string customLevel in customLevels)
      {
        string timeScore = null;
        bool noDamage = false;
        if (Game1.instance.LevelScores.ContainsKey(customLevel))
        {
          timeScore = string.Format("{0:mm\\:ss\\.ff}", TimeSpan.FromSeconds(Game1.instance.LevelScores[customLevel].Time));
          noDamage = Game1.instance.LevelScores[customLevel].NoDamage;
        }

        grapplePoint = new LevelGrapplePoint(new Vector2(curPointX, 6), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), customLevel, LevelGrappleTypes.Custom, timeScore, noDamage);
        ParentWorld.Add(grapplePoint);

        spawnedGameObjects.Add(grapplePoint);

        curPointX += 5;

        if (curPointX >= 64)
          return;
      }
    }

    /// <summary>
    /// Lays out a row at y = 6: Main Menu, Custom Levels and Shuffle at x 3, 8 and 13, then at most
    /// ten playlist levels at x 18 + 5i, the tenth at x 63.
    /// </summary>
    public void AddPlaylistGrapplePoints()
    {
      // Main Menu
      GameObject grapplePoint = new LevelGrapplePoint(new Vector2(3, 6), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), "Main Menu", LevelGrappleTypes.MainMenu);
      ParentWorld.Add(grapplePoint);

      spawnedGameObjects.Add(grapplePoint);

      // Custom Levels
      grapplePoint = new LevelGrapplePoint(new Vector2(8, 6), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), "Custom Levels", LevelGrappleTypes.CustomLevelSelect);
      ParentWorld.Add(grapplePoint);

      spawnedGameObjects.Add(grapplePoint);

      // Shuffle
      grapplePoint = new LevelGrapplePoint(new Vector2(13, 6), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), "Shuffle", LevelGrappleTypes.Shuffle);
      ParentWorld.Add(grapplePoint);

      spawnedGameObjects.Add(grapplePoint);

      // Playlist levels
      List<string> levels = Game1.instance.Playlist.Levels;
      for (int i = 0; i < levels.Count && i < 10; ++i)
      {
        string timeScore = null;
        bool noDamage = false;
        if (Game1.instance.LevelScores.ContainsKey(levels[i]))
        {
          timeScore = string.Format("{0:mm\\:ss\\.ff}", TimeSpan.FromSeconds(Game1.instance.LevelScores[levels[i]].Time));
          noDamage = Game1.instance.LevelScores[levels[i]].NoDamage;
        }

        grapplePoint = new LevelGrapplePoint(new Vector2(18 + i * 5, 6), ResourceManager.GrapplePointSpriteSheet[0, 0], new Vector2(0.5f), levels[i], LevelGrappleTypes.PlaylistLevel, timeScore, noDamage);
        ParentWorld.Add(grapplePoint);

        spawnedGameObjects.Add(grapplePoint);
      }
    }

    /// <summary>
    /// Generates collider objects for surface tiles in the level
    /// </summary>
    public void GenerateColliders()
    {
      // Colliders are added to ParentWorld at the end, so the level must already belong to one.
      if (ParentWorld == null)
        throw new InvalidOperationException("Can't generate collider objects if the level does not have a parent world!");

      // Remove any preexisting colliders
      if (colliders.Count > 0)
      {
        // Earlier colliders are destroyed first so repeated calls don't stack copies.
        foreach (GameObject collider in colliders)
          collider.Destroy();
        colliders.Clear();
      }

      // usedTiles marks tiles already covered by a rectangle; yMin, xMin, yMax and xMax bound the
      // rectangle being built, with yMin == -1 meaning none is open.
      bool[,] usedTiles = new bool[Height, Width];
      int yMin, xMin, yMax, xMax;
      yMin = xMin = yMax = xMax = -1;

      // For every position in the level...
      for (int i = 0; i < Height; ++i)
      {
        for (int j = 0; j < Width; ++j)
        {
          // If there's a foreground tile and it hasn't been used...
          if (foregroundTiles[i, j] != -1 && !usedTiles[i, j])
          {
            // Generate the collider
            if (yMin == -1)
            {
              // A new rectangle starts at the first free solid tile in reading order, grows right
              // along its row, then grows down one row at a time.
              yMin = yMax = i;
              xMin = xMax = j;
              usedTiles[i, j] = true;

              // Rightward growth stops at the level edge, at an empty tile, or at a tile already
              // taken by an earlier rectangle.
              while (xMax + 1 < Width && foregroundTiles[yMax, xMax + 1] != -1 && !usedTiles[yMax, xMax + 1])
              {
                ++xMax;
                usedTiles[yMax, xMax] = true;
              }

              bool rowUsable = true;
              // A lower row is added only if every column from xMin to xMax is solid in it, so
              // each rectangle stays fully filled.
              while (rowUsable && yMax != Height - 1)
              {
                rowUsable = true;
                for (int a = xMin; a <= xMax; ++a)
                {
                  if (foregroundTiles[yMax + 1, a] == -1)
                  {
                    rowUsable = false;
                    break;
                  }
                }

                if (rowUsable)
                {
                  ++yMax;
                  for (int a = xMin; a <= xMax; ++a)
                    usedTiles[yMax, a] = true;
                }
              }
            }
            else
            {
              // If this is the first tile in the row, save the current collider as a gameobject in the colliders list and set values for the new collider 
              if (j == 0)
              {
                // The world position is the bottom-left corner, x = xMin and y = Height - 1 -
                // yMax. A rectangle touching the top row gains 50 units upward; one touching the
                // bottom is moved down 50 and gains 50. In a 10-row level, rows 8 to 9 and columns
                // 2 to 4 give position (2, -50) and size (3, 52), covering y -50 to 2, which
                // includes the tiles at y 0 and 1.
                if (yMin == 0)
                  colliders.Add(new GameObject(null, new Vector2(xMin, Height - 1 - yMax), Vector2.One, Color.White, new Collider(Vector2.Zero, new Vector2(xMax - xMin + 1, yMax - yMin + 51)), true));
                else if (yMax == Height - 1)
                  colliders.Add(new GameObject(null, new Vector2(xMin, Height - 1 - yMax - 50), Vector2.One, Color.White, new Collider(Vector2.Zero, new Vector2(xMax - xMin + 1, yMax - yMin + 51)), true));
                else
                  colliders.Add(new GameObject(null, new Vector2(xMin, Height - 1 - yMax), Vector2.One, Color.White, new Collider(Vector2.Zero, new Vector2(xMax - xMin + 1, yMax - yMin + 1)), true));
                // This one-tile rectangle is neither grown nor marked used; following solid tiles
                // in the row widen it one column at a time through the else branch below.
                yMin = i;
                xMin = j;
                yMax = i;
                xMax = j;
              }
              else
                ++xMax;
            }
          }
          else if (yMin != -1)
          {
            // We need to have empty boundaries for our colliders to make them not collide with one another, so we adjust the size of the collider based on whether it's on the edge or not
            if (yMin == 0)
              colliders.Add(new GameObject(null, new Vector2(xMin, Height - 1 - yMax), Vector2.One, Color.White, new Collider(Vector2.Zero, new Vector2(xMax - xMin + 1, yMax - yMin + 51)), true));
            else if (yMax == Height - 1)
              colliders.Add(new GameObject(null, new Vector2(xMin, Height - 1 - yMax - 50), Vector2.One, Color.White, new Collider(Vector2.Zero, new Vector2(xMax - xMin + 1, yMax - yMin + 51)), true));
            else
              colliders.Add(new GameObject(null, new Vector2(xMin, Height - 1 - yMax), Vector2.One, Color.White, new Collider(Vector2.Zero, new Vector2(xMax - xMin + 1, yMax - yMin + 1)), true));

            // Setting all four bounds to -1 closes the rectangle; an empty tile and a tile already
            // covered both reach this branch, so the cell right after a freshly grown rectangle
            // usually closes it.
            yMin = -1;
            xMin = -1;
            yMax = -1;
            xMax = -1;
          }
        }
      }

      // Add the last collider if it needs to be added
      if (yMin != -1)
      {
        // Closes a rectangle still open after the last cell, with the same 50-unit extension at
        // the top and bottom rows.
        if (yMin == 0)
          colliders.Add(new GameObject(null, new Vector2(xMin, Height - 1 - yMin), Vector2.One, Color.White, new Collider(Vector2.Zero, new Vector2(xMax - xMin + 1, yMax - yMin + 51)), true));
        else if (yMax == Height - 1)
          colliders.Add(new GameObject(null, new Vector2(xMin, Height - 1 - yMin - 50), Vector2.One, Color.White, new Collider(Vector2.Zero, new Vector2(xMax - xMin + 1, yMax - yMin + 51)), true));
        else
          colliders.Add(new GameObject(null, new Vector2(xMin, Height - 1 - yMin), Vector2.One, Color.White, new Collider(Vector2.Zero, new Vector2(xMax - xMin + 1, yMax - yMin + 1)), true));
      }

      // Create colliders for the edges of the level
      colliders.Add(new GameObject(null, new Vector2(-1, -25), new Vector2(1, Height + 50), Color.White, new Collider(new FloatRect(0, 0, 1, Height + 50), ColliderTag.Surface, false), true));
      // The edge walls at x -1 and x Width are one unit wide, start at y -25 and are Height + 50
      // tall, so they reach 25 units past both the bottom and the top of the level.
      colliders.Add(new GameObject(null, new Vector2(Width, -25), new Vector2(1, Height + 50), Color.White, new Collider(new FloatRect(0, 0, 1, Height + 50), ColliderTag.Surface, false), true));

      foreach (GameObject collider in colliders)
        ParentWorld.Add(collider);

      // The level object itself is marked static once its colliders exist.
      IsStatic = true;
    }

    /// <summary>
    /// Loads level from a file
    /// </summary>
    /// <param name="levelID">The ID of the level to load</param>
    public void Load(string levelID)
    {
      // Existence is checked first: Normal levels live in Content/Levels, Custom ones in its
      // Custom Levels folder, Playlist ones in a folder named after the current playlist's title;
      // any other Location makes Load return with nothing changed.
      switch (Location)
      {
        case LevelLocation.Normal:
          if (!File.Exists("Content/Levels/" + levelID + ".lvl"))
            throw new ArgumentException("That level file doesn't exist!");
          break;
        case LevelLocation.Custom:
          if (!File.Exists("Content/Levels/Custom Levels/" + levelID + ".lvl"))
            throw new ArgumentException("That level file doesn't exist!");
          break;
        case LevelLocation.Playlist:
          if (!File.Exists("Content/Levels/Playlists/" + Game1.instance.Playlist.Title + "/" + levelID + ".lvl"))
            throw new ArgumentException("That level file doesn't exist!");
          break;
        default:
          return;
      }

      StreamReader reader;
      switch (Location)
      {
        case LevelLocation.Normal:
          reader = new StreamReader(new FileStream("Content/Levels/" + levelID + ".lvl", FileMode.Open));
          break;
        case LevelLocation.Custom:
          reader = new StreamReader(new FileStream("Content/Levels/Custom Levels/" + levelID + ".lvl", FileMode.Open));
          break;
        case LevelLocation.Playlist:
          reader = new StreamReader(new FileStream("Content/Levels/Playlists/" + Game1.instance.Playlist.Title + "/" + levelID + ".lvl", FileMode.Open));
          break;
        default:
          return;
      }

      // Read level dimensions and create level grids
      string[] dims = reader.ReadLine().Split(' ');
      // The first line holds width then height, e.g. "40 20" gives 20 rows of 40 cells.
      int width = int.Parse(dims[0]);
      int height = int.Parse(dims[1]);

      Size = new Vector2(width, height);

      foregroundTiles = new int[height, width];
      midgroundTiles = new int[height, width];
      gameObjectSpawnPoints = new int[height, width];
      complexObjectStrings = new string[height, width];
      flags = new string[height, width];

      usedFlags = new List<string>();

      // When reloading a level whose objects are already in a world, the world is emptied and the
      // level re-added, dropping every object it held, and the tracking list is replaced.
      if (spawnedGameObjects != null && spawnedGameObjects.Count > 0 && ParentWorld != null)
      {
        ParentWorld.ClearGameObjects();
        ParentWorld.Add(this);

        spawnedGameObjects = new List<GameObject>();
      }

      // Cells are cleared first so any token below that isn't recognised leaves its cell empty.
      for (int i = 0; i < Height; ++i)
      {
        for (int j = 0; j < Width; ++j)
        {
          foregroundTiles[i, j] = -1;
          midgroundTiles[i, j] = -1;
          gameObjectSpawnPoints[i, j] = -1;
          complexObjectStrings[i, j] = "";
          flags[i, j] = "";
        }
      }

      // Read foreground and object spawn point data
      for (int i = 0; i < height; ++i)
      {
        // Each of the next height lines has width space-separated tokens; tokens starting with
        // neither 't' nor 'o', such as the "0" Save writes for empty cells, leave the cell at -1.
        string[] dataLine = reader.ReadLine().Split(' ');
        for (int j = 0; j < width; ++j)
        {
          // A flag token is 'f', the four-letter name and one separator character before the
          // cell's own token, e.g. "fGOLD|t3" sets flag GOLD and leaves "t3" for the switch below.
          if (dataLine[j][0] == 'f')
          {
            flags[i, j] = dataLine[j].Substring(1, 4);
            usedFlags.Add(flags[i, j]);
            dataLine[j] = dataLine[j].Substring(6);
          }

          switch (dataLine[j][0])
          {
            // Foreground tile
            case 't':
              foregroundTiles[i, j] = int.Parse(dataLine[j].Substring(1));
              break;
            // GameObject spawn point
            case 'o':
              // Search for our delimiter
              int delim = dataLine[j].IndexOf('|');
              if (delim > 0)
              {
                // "o12|abc" gives spawn id 12 and object string "abc"; everything after the bar is
                // kept whole, and "o12|" gives an empty string.
                gameObjectSpawnPoints[i, j] = int.Parse(dataLine[j].Substring(1, delim - 1));

                complexObjectStrings[i, j] = dataLine[j].Substring(delim + 1);
              }
              else
              {
                // Without a bar, e.g. "o12", only the id is read and the object string stays
                // empty.
                gameObjectSpawnPoints[i, j] = int.Parse((dataLine[j].Substring(1, dataLine[j].Length - 1)));
              }

              break;
          }
        }
      }

      // Read midground data
      for (int i = 0; i < height; ++i)
      {
        // Midground lines follow the foreground block, one per row; only 't' tokens set a tile.
        string[] dataLine = reader.ReadLine().Split(' ');
        for (int j = 0; j < width; ++j)
        {
          if (dataLine[j][0] == 't')
            midgroundTiles[i, j] = int.Parse(dataLine[j].Substring(1));
        }
      }

      // Read other misc. data
      BackgroundID = int.Parse(reader.ReadLine());

      // LevelID changes only once the whole file has been read.
      LevelID = levelID;

      reader.Close();
    }

    /// <summary>
    /// Saves the level to file
    /// </summary>
    /// <param name="levelID">The name to save the level as</param>
    public void Save(string levelID)
    {
      // Always writes to the Custom Levels folder whatever Location is, replacing any file of that
      // name, in the layout Load reads.
      StreamWriter writer = new StreamWriter(new FileStream("Content/Levels/Custom Levels/" + levelID + ".lvl", FileMode.Create));

      int width = Width;
      int height = Height;

      // Write dimensions to the level file
      writer.WriteLine(width.ToString() + " " + height.ToString());

      // Save foreground and GameObject Spawn tiles
      for (int i = 0; i < height; ++i)
      {
        for (int j = 0; j < width; ++j)
        {
          // The flag goes first as 'f', its name and '|', which Load strips by skipping six
          // characters.
          if (flags[i, j] != "")
            writer.Write("f" + flags[i, j] + "|");

          // Check for GameObject spawnpoint
          if (foregroundTiles[i, j] == -1)
          {
            // A cell with a foreground tile is written as only its tile token, so a spawn id on
            // that cell is not saved; an empty cell is written as "0", and an object always
            // includes the bar, even with an empty string.
            if (gameObjectSpawnPoints[i, j] == -1)
              writer.Write(0);
            else
              writer.Write("o" + gameObjectSpawnPoints[i, j] + "|" + complexObjectStrings[i, j]);
          }
          else
            writer.Write("t" + foregroundTiles[i, j]);

          // Tokens are separated by single spaces with no trailing space, matching Load's Split('
          // ').
          if (j < width - 1)
            writer.Write(" ");
        }

        writer.WriteLine();
      }

      // Save midground tiles
      for (int i = 0; i < height; ++i)
      {
        for (int j = 0; j < width; ++j)
        {
          if (midgroundTiles[i, j] == -1)
            writer.Write(0);
          else
            writer.Write("t" + midgroundTiles[i, j]);

          if (j < width - 1)
	          writer.Write(" ");
        }
        writer.WriteLine();
      }

      // Save misc. data
      writer.WriteLine(BackgroundID);

      // Closing the writer flushes the file; LevelID is then updated to the name just saved.
      writer.Close();

      LevelID = levelID;
    }

    /// <summary>
    /// Deletes only from the custom-level folder and does nothing when the file is missing.
    /// </summary>
    public static void Delete(string levelName)
    {
      if (File.Exists("Content/Levels/Custom Levels/" + levelName + ".lvl"))
      File.Delete("Content/Levels/Custom Levels/" + levelName + ".lvl");
    }

    /// <summary>
    /// Bounds are in grid cells with Y counted in rows from the top; nothing is clamped, so a block
    /// reaching past the grid throws IndexOutOfRangeException. The copy is indexed [row, column].
    /// </summary>
    public int[,] GetForegroundChunk(Rectangle bounds)
    {
      int[,] chunk = new int[bounds.Height, bounds.Width];

      for (int i = 0; i < bounds.Height; ++i)
        for (int j = 0; j < bounds.Width; ++j)
          chunk[i, j] = foregroundTiles[i + bounds.Y, j + bounds.X];

      return chunk;
    }

    public int[,] GetMidgroundChunk(Rectangle bounds)
    {
      int[,] chunk = new int[bounds.Height, bounds.Width];

      for (int i = 0; i < bounds.Height; ++i)
        for (int j = 0; j < bounds.Width; ++j)
          chunk[i, j] = midgroundTiles[i + bounds.Y, j + bounds.X];

      return chunk;
    }

    public int[,] GetSpawnValueChunk(Rectangle bounds)
    {
      int[,] chunk = new int[bounds.Height, bounds.Width];

      for (int i = 0; i < bounds.Height; ++i)
        for (int j = 0; j < bounds.Width; ++j)
          chunk[i, j] = gameObjectSpawnPoints[i + bounds.Y, j + bounds.X];

      return chunk;
    }

    /// <summary>
    /// With removeObjects, each cell holding an object string also has its live object taken out
    /// through RemoveObjectAt, converting the row back to world y; the grid strings themselves are
    /// kept.
    /// </summary>
    public string[,] GetComplexObjectChunk(Rectangle bounds, bool removeObjects = false)
    {
      string[,] chunk = new string[bounds.Height, bounds.Width];

      for (int i = 0; i < bounds.Height; ++i)
        for (int j = 0; j < bounds.Width; ++j)
        {
          chunk[i, j] = complexObjectStrings[i + bounds.Y, j + bounds.X];

          if (removeObjects && complexObjectStrings[i + bounds.Y, j + bounds.X] != "")
            RemoveObjectAt(new Vector2(j + bounds.X, Height - 1 - (i + bounds.Y)));
        }

      return chunk;
    }

    /// <summary>
    /// Reports only whether each cell has a flag, not which one.
    /// </summary>
    public bool[,] GetFlagChunk(Rectangle bounds)
    {
      bool[,] chunk = new bool[bounds.Height, bounds.Width];

      for (int i = 0; i < bounds.Height; ++i)
        for (int j = 0; j < bounds.Width; ++j)
          chunk[i, j] = flags[i + bounds.Y, j + bounds.X] != "";

      return chunk;
    }

    /// <summary>
    /// x and y are grid column and row (row 0 at the top), not world positions; the same holds for
    /// the getters below.
    /// </summary>
    public int GetForegroundTile(int x, int y)
    {
      return foregroundTiles[y, x];
    }

    public int GetMidgroundTile(int x, int y)
    {
      return midgroundTiles[y, x];
    }

    public int GetSpawnValue(int x, int y)
    {
      return gameObjectSpawnPoints[y, x];
    }

    public string GetComplexString(int x, int y)
    {
      return complexObjectStrings[y, x];
    }

    public string GetFlag(int x, int y)
    {
      return flags[y, x];
    }

    /// <summary>
    /// Copies an edit onto the grid at edit.Bounds; cells that fall past the level's Size are
    /// skipped.
    /// </summary>
    public void ApplyEdit(Edit edit)
    {
      for (int i = 0; i < edit.Bounds.Height; ++i)
      {
        for (int j = 0; j < edit.Bounds.Width; ++j)
        {
          if (i + edit.Bounds.Y < Size.Y && j + edit.Bounds.X < Size.X)
          {
            // Flags are only added, never cleared: a marked cell with no flag gets the next free
            // name from ToggleFlag, not a name taken from the edit.
            if (edit.Flag(j, i) && flags[i + edit.Bounds.Y, j + edit.Bounds.X] == "")
              ToggleFlag(j + edit.Bounds.X, i + edit.Bounds.Y);
            
            // Layers works as a bit mask: 4 selects foreground, 2 midground and 1 objects, e.g.
            // Layers 5 writes foreground and objects and leaves midground alone.
            if (edit.Layers >= 4)
              foregroundTiles[i + edit.Bounds.Y, j + edit.Bounds.X] = edit.Fore(j, i);
            
            if ((edit.Layers % 4) >= 2)
              midgroundTiles[i + edit.Bounds.Y, j + edit.Bounds.X] = edit.Mid(j, i);
            
            if (edit.Layers % 2 == 1)
            {
              // A string-built object already on the cell is taken out first so replacing it
              // doesn't leave the old one in the world.
              if (complexObjectStrings[i + edit.Bounds.Y, j + edit.Bounds.X] != "")
              {
                RemoveObjectAt(new Vector2(j + edit.Bounds.X, Height - 1 - (i + edit.Bounds.Y)));
              }

              gameObjectSpawnPoints[i + edit.Bounds.Y, j + edit.Bounds.X] = edit.Obj(j, i);
              complexObjectStrings[i + edit.Bounds.Y, j + edit.Bounds.X] = edit.Complex(j, i);

              // Only objects with a string are spawned at once; plain spawn ids are just stored
              // and appear the next time SpawnGameObjects runs.
              if (edit.Complex(j, i) != "")
              {
                GameObject newObj = World.Complexify(edit.Obj(j, i), edit.Complex(j, i));
                newObj.Position = new Vector2(j + edit.Bounds.X, Height - 1 - (i + edit.Bounds.Y));
                ParentWorld.Add(newObj);
                spawnedGameObjects.Add(newObj);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Removes the first tracked object whose position equals position exactly and returns true, or
    /// returns false if none matches; an object that has moved off its spawn cell won't match.
    /// </summary>
    public bool RemoveObjectAt(Vector2 position)
    {
      for (int i = 0; i < spawnedGameObjects.Count; ++i)
      {
        if (spawnedGameObjects[i].Position == position)
        {
          ParentWorld.Remove(spawnedGameObjects[i]);
          spawnedGameObjects.Remove(spawnedGameObjects[i]);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// A cell with a flag loses it and the name is freed; otherwise it gets the first name in
    /// flagStrings not in usedFlags, e.g. with AQUA and BLUE taken the cell gets COCO. When all
    /// nine are taken the cell stays unflagged.
    /// </summary>
    public void ToggleFlag(int x, int y)
    {
      if (flags[y, x] != "")
      {
        usedFlags.Remove(flags[y, x]);
        flags[y, x] = "";

        return;
      }

      foreach (string flag in flagStrings)
      {
        if (!usedFlags.Contains(flag))
        {
          flags[y, x] = flag;
          usedFlags.Add(flag);
          return;
        }
      }
    }

    /// <summary>
    /// Returns false and leaves BackgroundID unchanged unless the id indexes
    /// ResourceManager.Backgrounds.
    /// </summary>
    public bool ChangeBackground(int newBackgroundID)
    {
      if (newBackgroundID < 0 || newBackgroundID >= ResourceManager.Backgrounds.Count)
        return false;

      BackgroundID = newBackgroundID;

      return true;
    }

    /// <summary>
    /// Uses the same folder rules as Load; any other Location reports false.
    /// </summary>
    public bool FileExists(string levelID)
    {
      switch (Location)
      {
        case LevelLocation.Normal: return File.Exists("Content/Levels/" + levelID + ".lvl");
        case LevelLocation.Custom: return File.Exists("Content/Levels/Custom Levels/" + levelID + ".lvl");
        case LevelLocation.Playlist: return File.Exists("Content/Levels/Playlists/" + Game1.instance.Playlist.Title + "/" + levelID + ".lvl");
        default: return false;
      }
    }

    /// <summary>
    /// The background is stretched over the whole viewport; tiles are drawn only for cells whose
    /// world position lies in DrawingRect, with midground tinted light grey beneath the white
    /// foreground.
    /// </summary>
    public override void Draw(SpriteBatch sb)
    {
      ParentWorld.DrawSprite(sb, Space.Viewport, ResourceManager.Backgrounds[BackgroundID], Vector2.Zero, new Vector2(ParentWorld.ViewportWidth, ParentWorld.ViewportHeight), Color.LightGray, SpriteEffects.None, Layers.Background);

      for (int i = 0; i < Height; ++i)
      {
        for (int j = 0; j < Width; ++j)
        {
          if (ParentWorld.DrawingRect.Contains(new Vector2(j, Height - 1 - i)))
          {
            // Draw midground tiles
            if (midgroundTiles[i, j] != -1)
              ParentWorld.DrawSprite(sb, Space.World, ResourceManager.MidgroundTiles[midgroundTiles[i, j]], new Vector2(j, Height - 1 - i), Vector2.One, Color.LightGray, SpriteEffects.None, Layers.Midground);

            // Draw foreground tiles
            if (foregroundTiles[i, j] != -1)
              ParentWorld.DrawSprite(sb, Space.World, ResourceManager.ForegroundTiles[foregroundTiles[i, j]], new Vector2(j, Height - 1 - i), Vector2.One, Color.White, SpriteEffects.None, Layers.Foreground);
          }
        }
      }
    }

    /// <summary>
    /// Draws the same as Draw(sb), optionally adding flag overlays.
    /// </summary>
    public void Draw(SpriteBatch sb, bool drawFlags)
    {
      ParentWorld.DrawSprite(sb, Space.Viewport, ResourceManager.Backgrounds[BackgroundID], Vector2.Zero, new Vector2(ParentWorld.ViewportWidth, ParentWorld.ViewportHeight), Color.LightGray, SpriteEffects.None, Layers.Background);

      for (int i = 0; i < Height; ++i)
      {
        for (int j = 0; j < Width; ++j)
        {
          if (ParentWorld.DrawingRect.Contains(new Vector2(j, Height - 1 - i)))
          {
            // Draw midground tiles
            if (midgroundTiles[i, j] != -1)
              ParentWorld.DrawSprite(sb, Space.World, ResourceManager.MidgroundTiles[midgroundTiles[i, j]], new Vector2(j, Height - 1 - i), Vector2.One, Color.LightGray, SpriteEffects.None, Layers.Midground);

            // Draw foreground tiles
            if (foregroundTiles[i, j] != -1)
            {
              ParentWorld.DrawSprite(sb, Space.World, ResourceManager.ForegroundTiles[foregroundTiles[i, j]], new Vector2(j, Height - 1 - i), Vector2.One, Color.White, SpriteEffects.None, Layers.Foreground);
            }

            if (drawFlags && flags[i, j] != "")
            {
              // The flag name maps to its colour by index in flagStrings, and multiplying by 0.5f
              // makes the fill half-transparent over the tiles.
              ParentWorld.DrawRectFilled(sb, Space.World, new FloatRect(new Vector2(j, Height - 1 - i), Vector2.One), flagColors[flagStrings.IndexOf(flags[i, j])] * 0.5f, Layers.Foreground2);
            }
          }
        }
      }
    }
  }
}
