using Microsoft.Xna.Framework.Media;

namespace Grappling_Game
{
    /// <summary>
    /// A looping music track whose volume follows MasterVolume. It plays through MediaPlayer, so
    /// SoundEffect.MasterVolume (the mute of the sound effects) leaves it alone.
    /// </summary>
    public class MusicTrack
    {
        /// <summary>
        /// The volume of every track, from 0 to 1.
        /// </summary>
        public static float MasterVolume { get; set; } = 1f;

        private readonly Song song;

        public bool IsPlaying { get { return MediaPlayer.Queue.ActiveSong == song && MediaPlayer.State == MediaState.Playing; } }

        public MusicTrack(Song song)
        {
            this.song = song;
        }

        public void Play()
        {
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = MasterVolume;
            MediaPlayer.Play(song);
        }

        public void Stop()
        {
            MediaPlayer.Stop();
        }

        /// <summary>
        /// Applies a changed MasterVolume to the playing track.
        /// </summary>
        public void Update()
        {
            if (MediaPlayer.Volume != MasterVolume)
                MediaPlayer.Volume = MasterVolume;
        }
    }
}
