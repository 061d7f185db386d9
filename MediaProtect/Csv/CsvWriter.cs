using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MediaProtect.Csv
{
    /// <summary>
    /// Writes rows as comma separated values
    /// </summary>
    public class CsvWriter
    {
        private readonly string _delimiter;
        private readonly string _stringIndicator;
        private readonly List<object[]> _rows = new List<object[]>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvWriter"/> class.
        /// </summary>
        /// <param name="delimiter">The text between two cells</param>
        /// <param name="stringIndicator">The text around a text cell</param>
        public CsvWriter(string delimiter, string stringIndicator)
        {
            _delimiter = delimiter;
            _stringIndicator = stringIndicator;
            Columns = new List<string>();
        }

        /// <summary>
        /// Gets the column names
        /// </summary>
        public List<string> Columns { get; private set; }

        /// <summary>
        /// Adds a row, its cells in the order of the columns
        /// </summary>
        public void Add(object[] row)
        {
            _rows.Add(row);
        }

        /// <summary>
        /// Gets the text: a header line of the columns, then a line per row
        /// </summary>
        public string Parse()
        {
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(_delimiter, Columns.Select(Cell)));
            foreach (var row in _rows)
            {
                csv.AppendLine(string.Join(_delimiter, row.Select(Cell)));
            }
            return csv.ToString();
        }

        /// <summary>
        /// Text cells are wrapped in the string indicator, which is doubled inside them
        /// </summary>
        private string Cell(object value)
        {
            if (value is string text)
            {
                return _stringIndicator + text.Replace(_stringIndicator, _stringIndicator + _stringIndicator) + _stringIndicator;
            }
            return string.Format("{0}", value);
        }
    }
}
