namespace Grappling_Game
{
    /// <summary>
    /// Provides a thorough type-safe method to extend UI objects and have them manage their own parsing and return types.
    /// Must be implemented explicitly by its implementing class(es).
    /// </summary>
    /// <typeparam name="P">The type to go from and to. Must be consistent across methods.</typeparam>
    public interface IParser<P>
    {
        /// <summary>
        /// The value of this object, after parsing has been applied.
        /// </summary>
        P Value
        {
            get;
            // Implemented explicitly, so reach it through an IParser<P> reference.
            set;
        }

        /// <summary>
        /// Converts a string slice into an object (if possible);
        /// </summary>
        /// <param name="value">The string to get the P object from.</param>
        /// <param name="result">The P object. Null if TryParse returns false.</param>
        /// <returns>Whether the conversion was successful.</returns>
        bool TryParse(string value, out P result);

        /// <summary>
        /// Converts some object into a P object (if possible)
        /// </summary>
        /// <param name="o">Must be of type P</param>
        /// <returns></returns>
        P Cast(object o);
    }
}
