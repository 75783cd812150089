using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Grappling_Game
{
    // A LevelSequence (probably better named as Playlist) consisting of an ordered list of levels stored in a folder...
    public class LevelSequence
    {
        /*   [TITLE FORMAT]
         *    
         *   Playlist names [Title] are stored
         *   in folders. These folders can be
         *   found at:
         *   
         *   Content/Levels/Playlists/[Title]/
         *   
         *   Inside this folder holds the contents
         *   of the playlist: each level (which has
         *   the .lvl extension), and an Order.txt
         *   file, which stores a list of levels
         *   in order for the game to reference.
         *   
         *************************************/

        private string title;
        private List<string> levels;

        public string Title
        {
            get { return title; }
        }

        public List<string> Levels
        {
            get { return levels; }
        }

        public string FirstLevel
        {
            // Throws when the list is empty, for example when Order.txt has no lines.
            get { return levels[0]; }
        }

        public string LastLevel
        {
            get { return levels[levels.Count - 1]; }
        }

        public LevelSequence(string title, List<string> levels)
        {
            this.title = title;
            this.levels = levels;
        }

        public LevelSequence(string title)
        {
            if (!Directory.Exists("Content/Levels/Playlists/" + title))
            {
                throw new ArgumentException("That playlist does not exist.");
            }
            this.title = title;
            // Reads Order.txt, so the folder must hold one, or FileStream throws even though the
            // directory check passed.
            SetOrder();
        }

        // Goes to the next level in the playlist upon completing the level
        // (or if the player initiates "next level" through the pause menu).
        public void NextLevel()
        {
            // Stops one short of the end so levels[i + 1] stays in range; the last level, or a
            // level not in the list, falls through to the playlist select.
            for (int i = 0; i < levels.Count - 1; i++)
            {
                if (Game1.instance.CurrentLevel == levels[i])
                {
                    Game1.instance.NextLevel(levels[i + 1], LevelLocation.Playlist);
                    return;
                }
            }
            // If going to the next level of the playlist
            // fails because the player was playing off
            // of a shuffled playlist version,
            // then just retrieve the main playlist order.
            SetOrder();

            // Set the game to reload the playlist level select
            // to account for outstanding scores that may have
            // changed the level / playlist lists.
            Game1.instance.NextLevel("playlist-level-select", LevelLocation.Normal);
        }

        // Shuffles the levels in the playlist.
        public void Shuffle()
        {
            for (int i = 0; i < levels.Count; i++)
            {
                // Predefine indices
                int j = rng.Next(i, levels.Count);
                string tmp = levels[j];
                levels[j] = levels[i];
                levels[i] = tmp;
            }
        }

        // Retrieves the level names in the Order.txt file.
        public void SetOrder()
        {
            // The list is replaced, not cleared, so any caller still holding the old Levels list
            // keeps the old order.
            levels = new List<string>();
            StreamReader reader = new StreamReader(new FileStream("Content/Levels/Playlists/" + title + "/Order.txt", FileMode.Open));
            string next;
            while ((next = reader.ReadLine()) != null)
            {
                levels.Add(next);
            }
            reader.Close();
        }

        // Saves the playlist to make it an editable and playable entity.
        public void Save()
        {
            // If a directory for the same playlist exists,
            // then delete it.
            if (Directory.Exists("Content/Levels/Playlists/" + title))
            {
                // Deleting first moves the old playlist's levels back to Custom Levels, which is
                // where the loop below expects to find each .lvl file.
                Delete(title);
            }
            Directory.CreateDirectory("Content/Levels/Playlists/" + title);

            StreamWriter writer = new StreamWriter(new FileStream("Content/Levels/Playlists/" + title + "/Order.txt", FileMode.Create));
            try
            {
                foreach (string level in levels)
                {
                    writer.WriteLine(level);
                    // Each listed level must exist as a .lvl in Custom Levels; File.Move throws
                    // otherwise, and Order.txt is left with only the lines written so far.
                    File.Move("Content/Levels/Custom Levels/" + level + ".lvl", "Content/Levels/Playlists/" + title + "/" + level + ".lvl");
                }
            }
            finally
            {
                writer.Close();
            }
        }

        // Deletes the playlist's ordering: essentially un-lists its directory and Order.txt file,
        // returns the levels to the main custom levels folder, deletes the playlist directory.
        public static void Delete(string title)
        {
            if (!Directory.Exists("Content/Levels/Playlists/" + title))
            {
                throw new ArgumentException("That directory does not exist.");
            }
            foreach (string level in Directory.GetFiles("Content/Levels/Playlists/" + title))
            {
                // The path is built with OSInfo.FilepathDelimiter to match what GetFiles returns,
                // so Order.txt is recognised and left in place.
                if (!level.Equals("Content/Levels/Playlists/" + title + OSInfo.FilepathDelimiter + "Order.txt"))
                {
                    File.Move(level, "Content/Levels/Custom Levels/" + level.Substring(level.LastIndexOf(OSInfo.FilepathDelimiter) + 1));
                }
            }
            File.Delete("Content/Levels/Playlists/" + title + "/Order.txt");
            // Directory.Delete without recursion throws unless every other file has been moved out
            // and Order.txt removed first.
            Directory.Delete("Content/Levels/Playlists/" + title);
        }

        private static Random rng = new Random();
    }
}
