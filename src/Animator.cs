using System.Collections.Generic;

namespace Grappling_Game
{
    /// <summary>
    /// Plays Animations from a sprite sheet, showing each frame for a set number of updates.
    /// </summary>
    public class Animator
    {
        private readonly SpriteSheet sheet;
        private readonly int updatesPerFrame;
        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        private Animation current;
        private int timer;

        public Animator(SpriteSheet sheet, int updatesPerFrame, Animation[] animations)
        {
            this.sheet = sheet;
            this.updatesPerFrame = updatesPerFrame;
            foreach (Animation animation in animations)
                this.animations.Add(animation.Name, animation);
        }

        /// <summary>
        /// The frame shown now; the sheet's first frame when nothing plays.
        /// </summary>
        public Sprite CurrentSprite
        {
            get
            {
                if (current == null)
                    return sheet[0];
                int index = timer / updatesPerFrame;
                index = current.Loops ? index % current.Frames.Length : System.Math.Min(index, current.Frames.Length - 1);
                return sheet[current.Frames[index]];
            }
        }

        /// <summary>
        /// Plays the animation; without reset, playing the one already running keeps its place.
        /// </summary>
        public void Play(string name, bool reset)
        {
            Animation next = animations[name];
            if (reset || next != current)
                timer = 0;
            current = next;
        }

        public void Stop()
        {
            current = null;
            timer = 0;
        }

        public void Update()
        {
            if (current != null)
                timer++;
        }
    }
}
