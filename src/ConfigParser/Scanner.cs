namespace ConfigParser
{
    /// <summary>
    /// Splits the text into trimmed lines, passing over blank ones.
    /// </summary>
    public class Scanner
    {
        private readonly string[] lines;
        private int index;

        public Scanner(string text)
        {
            lines = text.Split('\n');
        }

        /// <summary>
        /// Gives the next non-blank line, trimmed, and its 1-based number; false at the end.
        /// </summary>
        internal bool Next(out string line, out int number)
        {
            while (index < lines.Length)
            {
                line = lines[index++].Trim();
                number = index;
                if (line.Length > 0) return true;
            }
            line = null;
            number = 0;
            return false;
        }
    }
}
