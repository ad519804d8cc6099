using System;

namespace ConfigParser
{
    /// <summary>
    /// Reads nodes and values from a Scanner. Malformed text throws a FormatException naming the line.
    /// </summary>
    public class Parser
    {
        private readonly Scanner scanner;

        public Parser(Scanner scanner)
        {
            this.scanner = scanner;
        }

        /// <summary>
        /// Returns an unnamed root node whose children are the top-level nodes of the text.
        /// </summary>
        public NodeDefinition Parse()
        {
            NodeDefinition root = new NodeDefinition("");
            ParseBody(root, 0);
            return root;
        }

        /// <summary>
        /// Reads values and child nodes into node up to its closing brace. An openLine of 0 marks
        /// the top level, which ends with the text instead.
        /// </summary>
        private void ParseBody(NodeDefinition node, int openLine)
        {
            string line;
            int number;
            while (scanner.Next(out line, out number))
            {
                if (line == "}")
                {
                    if (openLine == 0) throw Error(number, "'}' without a matching '{'");
                    return;
                }
                if (line == "{") throw Error(number, "'{' without a node name");

                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    node.AddValue(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                    continue;
                }

                // Anything else is a node name, followed by '{' on the same line or the next one.
                string name = line.EndsWith("{") ? line.Substring(0, line.Length - 1).TrimEnd() : line;
                int braceLine = number;
                string brace;
                if (name == line && !(scanner.Next(out brace, out braceLine) && brace == "{"))
                {
                    throw Error(number, "expected a node name followed by '{', or 'key = value'");
                }
                NodeDefinition child = new NodeDefinition(name);
                ParseBody(child, braceLine);
                node.AddNode(child);
            }
            if (openLine != 0) throw Error(openLine, "'{' is never closed");
        }

        private static FormatException Error(int line, string message)
        {
            return new FormatException(String.Format("line {0}: {1}", line, message));
        }
    }
}
