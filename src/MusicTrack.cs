using Microsoft.Xna.Framework.Audio;

namespace Grappling_Game
{
    /// <summary>
    /// A looping music track whose volume follows MasterVolume.
    /// </summary>
    public class MusicTrack
    {
        /// <summary>
        /// The volume of every track, from 0 to 1.
        /// </summary>
        public static float MasterVolume { get; set; } = 1f;

        private readonly SoundEffectInstance instance;

        public bool IsPlaying { get { return instance.State == SoundState.Playing; } }

        public MusicTrack(SoundEffect sound)
        {
            instance = sound.CreateInstance();
            instance.IsLooped = true;
        }

        public void Play()
        {
            instance.Volume = MasterVolume;
            instance.Play();
        }

        public void Stop()
        {
            instance.Stop();
        }

        /// <summary>
        /// Applies a changed MasterVolume to the playing track.
        /// </summary>
        public void Update()
        {
            if (instance.Volume != MasterVolume)
                instance.Volume = MasterVolume;
        }
    }
}
