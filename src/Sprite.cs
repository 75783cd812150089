using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// A texture, or a region of a sprite sheet's texture.
    /// </summary>
    public class Sprite
    {
        public Texture2D Texture { get; }
        /// <summary>
        /// The region of the texture to draw; null draws the whole texture.
        /// </summary>
        public Rectangle? SourceRect { get; }

        public Sprite(Texture2D texture, Rectangle? sourceRect = null)
        {
            Texture = texture;
            SourceRect = sourceRect;
        }

        public static implicit operator Sprite(Texture2D texture)
        {
            return texture == null ? null : new Sprite(texture);
        }
    }
}
