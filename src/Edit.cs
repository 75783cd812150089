using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A block of cells to write into a level.
    /// </summary>
    public class Edit
    {
        public Rectangle Bounds { get; set; }
        public int Layers { get; set; }
        public int Fore(int column, int row) { return -1; }
        public int Mid(int column, int row) { return -1; }
        public int Obj(int column, int row) { return -1; }
        public string Complex(int column, int row) { return ""; }
        public bool Flag(int column, int row) { return false; }
    }
}
