namespace MediaProtect.Core.TypeExtensions
{
    using System.Text;

    using global::Umbraco.Core;
    /// <summary>
    ///  Extension methods which are operating in the context of the StringBuilder class
    /// </summary>
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Extension method which converts a string to a comma seperated string so we can do the following:
        ///  string1.AddCommaSeperatedString(string2);
        /// </summary>
        /// <param name="sb">The current string</param>
        /// <param name="value">The value which should be added</param>
        public static void AddCommaSeperatedString(this StringBuilder sb, string value)
        {
            AddCommaSeperatedString(sb, value, ",");
        }

        /// <summary>
        /// Extension method which converts a string to a comma seperated string so we can do the following:
        ///  string1.AddCommaSeperatedString(string2, ",");
        /// </summary>
        /// <param name="sb">The current string</param>
        /// <param name="value">The value which should be added</param>
        /// <param name="delimiter">The delimiter for splitting this string</param>
        public static void AddCommaSeperatedString(this StringBuilder sb, string value, string delimiter)
        {
            if (sb != null)
            {
                // A delimiter goes only between items, so the text never starts with one.
                // Appending an empty value still adds a delimiter, so "a" followed by "" gives
                // "a,".
                if (sb.Length > 0)
                {
                    sb.Append(delimiter);
                }

                sb.Append(value);
            }
        }
    }
}
