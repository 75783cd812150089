namespace Grappling_Game
{
    /// <summary>
    /// A level's best time in seconds and whether it was ever finished without damage.
    /// </summary>
    public class Scores
    {
        public double Time { get; set; }
        public bool NoDamage { get; set; }

        public Scores(double time, bool noDamage)
        {
            Time = time;
            NoDamage = noDamage;
        }

        /// <summary>
        /// "seconds;noDamage", the two last fields of a line of the score file.
        /// </summary>
        public override string ToString()
        {
            return Time + ";" + NoDamage;
        }
    }
}
