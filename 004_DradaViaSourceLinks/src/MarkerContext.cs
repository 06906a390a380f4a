using System;
using System.Text;

namespace DradaVia.SourceLinks
{
    /// <summary>
    /// Plain data carrier passed to each plugin call; all fields are public and settable, with Line
    /// and Column zero based.
    /// </summary>
    public class MarkerContext
    {
        /// <summary>
        /// The marker portion.
        /// </summary>
        public string MarkerText;
        /// <summary>
        /// The keyword portion.
        /// </summary>
        public string KeywordText;
        /// <summary>
        /// The value portion.
        /// </summary>
        public string ValueText;
        /// <summary>
        /// The Line of text that was clicked on.
        /// </summary>
        public string LineText;
        /// <summary>
        /// The file the marker was clicked on.
        /// </summary>
        public string FileName;
        /// <summary>
        /// The zero based line number the marker was on.
        /// </summary>
        public int Line;
        /// <summary>
        /// The zero based column number of the start of the marker.
        /// </summary>
        public int Column;

        /// <summary>
        /// Multi-line dump of every field, one per line, text fields quoted so leading or trailing
        /// spaces stay visible.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            // Fields are not checked for null; a null field renders as an empty value after its
            // label.
            sb.AppendLine(String.Format("FileName: {0}", FileName));
            sb.AppendLine(String.Format("Line: {0}", Line));
            sb.AppendLine(String.Format("Column: {0}", Column));
            sb.AppendLine(String.Format("LineText: '{0}'", LineText));
            sb.AppendLine(String.Format("MarkerText: '{0}'", MarkerText));
            sb.AppendLine(String.Format("KeywordText: '{0}'", KeywordText));
            sb.AppendLine(String.Format("ValueText: '{0}'", ValueText));

            return sb.ToString();
        }
    }
}
