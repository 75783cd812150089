namespace Grappling_Game
{
    /// <summary>
    /// Demarcates an interface that indicates that an object can take damage.
    /// </summary>
    public interface IDestructible
    {
        /// <summary>
        /// The health of an Destructible object.
        /// </summary>
        int Health
        {
            // Read-only here; implementers change it through TakeDamage.
            get;
        }

        /// <summary>
        /// The length of time any destructible object can take to complete some animation or event
        /// </summary>
        int TimerLength
        {
            get;
        }

        /// <summary>
        /// The length of time that a destructible object is invincible after taking damage.
        /// </summary>
        int InvincibilityTimer
        {
            get;
            // Settable so outside code can give or clear invincibility frames.
            set;
        }

        /// <summary>
        /// Include a reference check on TimerLength if the object should not consider damage while invincible.
        /// </summary>
        /// <param name="damage">The amount of damage to take.</param>
        void TakeDamage(int damage);

        /// <summary>
        /// Destroys this object right...now...
        /// </summary>
        void Destroy();
    }
}
