namespace Grappling_Game
{
    /// <summary>
    /// A named run of sprite sheet frames, played once or looped.
    /// </summary>
    public class Animation
    {
        public string Name { get; }
        public bool Loops { get; }
        public int[] Frames { get; }

        public Animation(string name, bool loops, int[] frames)
        {
            Name = name;
            Loops = loops;
            Frames = frames;
        }
    }
}
