namespace Grappling_Game
{
    public class StringWrapper : IParser<string>
    {
        public string Value { get; set; }

        public StringWrapper(string val)
        {
            Value = val;
        }

        /// <summary>
        /// Turns back the '_' that Utility.RemoveSpaces writes for each space.
        /// </summary>
        public bool TryParse(string value, out string result)
        {
            result = value?.Replace('_', ' ');
            return value != null;
        }

        public string Cast(object o)
        {
            return (string)o;
        }
    }
}
