using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    //Class to contain all of the layer information and allow accessing/setting each layer.
    public static class Layers
    {
        //Each layer's main value.  Higher values are drawn closer to the foreground (they are drawn last).
        private const float background = 0.0f;
        /// <summary>
        /// Each Add field grows by 0.000001 on every read of its property, so later draws in the
        /// same layer sort above earlier ones.
        /// </summary>
        private static float backgroundAdd = 0.0f;
        private const float backgroundParallax = 0.1f;
        private static float backgroundParallaxAdd = 0.0f;
        private const float midground = 0.2f;
        private static float midgroundAdd = 0.0f;
        private const float foreground = 0.3f;
        private static float foregroundAdd = 0.0f;
        private const float foreground2 = 0.4f;
        private static float foreground2Add = 0.0f;
        private const float effects = 0.5f;
        private static float effectsAdd = 0.0f;
        private const float debug = 0.6f;
        private static float debugAdd = 0.0f;
        private const float ui = 0.7f;
        private static float uiAdd = 0.0f;
        private const float uiText = 0.8f;
        private static float uiTextAdd = 0.0f;
        private const float debug2 = 0.9f;
        private static float debug2Add = 0.0f;

        //The properties for the Layer class.
        public static float Background { get { return background + (backgroundAdd += 0.000001f); } }
        /// <summary>
        /// After 100000 reads, for example, the offset reaches about 0.1 and climbs into the next
        /// layer's base value, so ResetLayers must run before that.
        /// </summary>
        public static float BackgroundParallax { get { return backgroundParallax + (backgroundParallaxAdd += 0.000001f); } }
        public static float Midground { get { return midground + (midgroundAdd += 0.000001f); } }
        public static float Foreground { get { return foreground + (foregroundAdd += 0.000001f); } }
        public static float Foreground2 { get { return foreground2 + (foreground2Add += 0.000001f); } }
        public static float Effects { get { return effects + (effectsAdd += 0.000001f); } }
        public static float Debug { get { return debug + (debugAdd += 0.000001f); } }
        public static float UI { get { return ui + (uiAdd += 0.000001f); } }
        public static float UIText { get { return uiText + (uiTextAdd += 0.000001f); } }
        public static float Debug2 { get { return debug2 + (debug2Add += 0.000001f); } }

        //The function to reset the added onto portion of each layer (starting each other off with less inaccuracies).
        //Should be called at the start of the world when the GUI is drawn.
        public static void ResetLayers()
        {
            // Resetting also keeps the offsets small, where float additions of 0.000001 lose less
            // precision.
            backgroundAdd = 0.0f;
            backgroundParallaxAdd = 0.0f;
            midgroundAdd = 0.0f;
            foregroundAdd = 0.0f;
            foreground2Add = 0.0f;
            effectsAdd = 0.0f;
            debugAdd = 0.0f;
            uiAdd = 0.0f;
            uiTextAdd = 0.0f;
            debug2Add = 0.0f;
        }
    }
}
