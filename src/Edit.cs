using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// A block of cells to write into a level with Level.ApplyEdit. Bounds places it (X is the
    /// column, Y the row counted from the top), Layers picks what it writes (4 foreground, 2
    /// midground, 1 objects), and the readers give each cell's values by column and row inside
    /// the block.
    /// </summary>
    public class Edit
    {
        // Indexed [row, column], as the chunks Level gives.
        private readonly int[,] fore;
        private readonly int[,] mid;
        private readonly int[,] obj;
        private readonly string[,] complex;
        private readonly bool[,] flags;

        public Rectangle Bounds { get; set; }
        public int Layers { get; }

        /// <summary>
        /// A block made from a level's chunks, as a copied region.
        /// </summary>
        public Edit(Rectangle bounds, int layers, int[,] fore, int[,] mid, int[,] obj, string[,] complex, bool[,] flags)
        {
            Bounds = bounds;
            Layers = layers;
            this.fore = fore;
            this.mid = mid;
            this.obj = obj;
            this.complex = complex;
            this.flags = flags;
        }

        /// <summary>
        /// A block whose cells all hold the same values and no flag, as a brush or an eraser
        /// (-1 and "" empty a cell).
        /// </summary>
        public Edit(Rectangle bounds, int layers, int fore, int mid, int obj, string complex)
            : this(bounds, layers, Fill(bounds, fore), Fill(bounds, mid), Fill(bounds, obj), Fill(bounds, complex), Fill(bounds, false))
        {
        }

        private static T[,] Fill<T>(Rectangle bounds, T value)
        {
            T[,] cells = new T[bounds.Height, bounds.Width];
            for (int i = 0; i < bounds.Height; ++i)
                for (int j = 0; j < bounds.Width; ++j)
                    cells[i, j] = value;
            return cells;
        }

        public int Fore(int column, int row) { return fore[row, column]; }
        public int Mid(int column, int row) { return mid[row, column]; }
        public int Obj(int column, int row) { return obj[row, column]; }
        public string Complex(int column, int row) { return complex[row, column]; }
        public bool Flag(int column, int row) { return flags[row, column]; }
    }
}
