namespace MediaProtect
{
    /// <summary>
    /// The defaults of the .csv export of the log
    /// </summary>
    public static class CsvExport
    {
        /// <summary>
        /// The default column delimiter
        /// </summary>
        public const string DefaultDelimiter = ",";

        /// <summary>
        /// The default string indicator
        /// </summary>
        public const string DefaultStringIndicator = "\"";
    }
}
