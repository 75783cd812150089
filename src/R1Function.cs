namespace Grappling_Game
{
    /// <summary>
    /// YET ANOTHER LITERAL MAPPING FOR CONVENIENT EFFICIENCY
    /// </summary>
    public enum R1Function
    {
        Constant,
        Linear,
        /// <summary>
        /// Cos is listed on its own as well.
        /// </summary>
        Sin, //can also be used for Cos with an incremented ScaleX value
        Cos,
        Tan,
    }
}
