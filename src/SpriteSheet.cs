using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// A texture cut into a grid of equal cells, indexed [row, column]. Frame n counts the cells
    /// row by row.
    /// </summary>
    public class SpriteSheet
    {
        private readonly Sprite[,] sprites;

        public int Rows { get { return sprites.GetLength(0); } }
        public int Columns { get { return sprites.GetLength(1); } }

        public SpriteSheet(Texture2D texture, int rows, int columns)
        {
            sprites = new Sprite[rows, columns];
            int width = texture.Width / columns, height = texture.Height / rows;
            for (int row = 0; row < rows; row++)
                for (int column = 0; column < columns; column++)
                    sprites[row, column] = new Sprite(texture, new Rectangle(column * width, row * height, width, height));
        }

        public Sprite this[int row, int column]
        {
            get { return sprites[row, column]; }
        }

        public Sprite this[int frame]
        {
            get { return sprites[frame / Columns, frame % Columns]; }
        }
    }
}
