namespace MediaProtect.TypeExtensions
{
    /// <summary>
    /// Extension methods for values of any type
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Converts a value to its number, e.g. "1050" or 1050
        /// </summary>
        /// <returns>The number, or 0 when the value is no number</returns>
        public static int AsInt(this object value)
        {
            int result;
            int.TryParse(string.Format("{0}", value), out result);
            return result;
        }
    }
}
