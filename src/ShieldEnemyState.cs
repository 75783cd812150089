namespace Grappling_Game
{
    /// <summary>
    /// All options for the state of a ShieldEnemy
    /// </summary>
    public enum ShieldEnemyState
    {
        /// <summary>
        /// The default state of the ShieldEnemy. Tracks the player, but nothing much will happen as it cannot see the player.
        /// </summary>
        Standard,

        /// <summary>
        /// The ShieldEnemy is trying to see the player, if it can see the player, enter Braced mode
        /// </summary>
        Alert,

        /// <summary>
        /// The ShieldEnemy is trying to see see the player while moving, if it can see the player, enter alert mode, if
        /// the player gets far enough away, return to Standard mode
        /// </summary>
        Turning,

        /// <summary>
		/// The ShieldEnemy will track the player and stop the player from moving closer.
		/// </summary>
        Braced
    }
}
