/*
 * Seven text input filter options, numbered in order from zero, not bit flags that combine.
 */
namespace Grappling_Game
{
    public enum TextInputOptions
    {
        IgnoreNumbers,
        IgnoreSpaces,
        IgnoreAllSpecialCharacters, // _ -
        IgnoreSpecialExceptUnderscoreAndDash, // -
        IgnoreSpecialExceptUnderscoreDashAndSpace,
        LowercaseOnly,
        UppercaseOnly,
    }
}
