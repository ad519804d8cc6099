using System;
using System.Collections.Generic;
using System.Text;

namespace ConfigParser
{
    /// <summary>
    /// A named node holding key/value pairs and child nodes, each kept in the order added.
    /// </summary>
    public class NodeDefinition
    {
        private readonly string name;
        private readonly List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
        private readonly List<NodeDefinition> nodes = new List<NodeDefinition>();

        public NodeDefinition(string name)
        {
            this.name = name;
        }

        public void AddValue(string key, string value)
        {
            values.Add(new KeyValuePair<string, string>(key, value));
        }

        public void AddNode(NodeDefinition node)
        {
            nodes.Add(node);
        }

        public bool HasValue(string key)
        {
            return values.Exists(pair => pair.Key == key);
        }

        /// <summary>
        /// The first value stored under key, or null if there is none.
        /// </summary>
        public string GetValue(string key)
        {
            foreach (KeyValuePair<string, string> pair in values)
            {
                if (pair.Key == key) return pair.Value;
            }
            return null;
        }

        /// <summary>
        /// The direct children with the given name, in order.
        /// </summary>
        public List<NodeDefinition> GetNodesByNodeName(string name)
        {
            return nodes.FindAll(node => String.Equals(node.name, name));
        }

        /// <summary>
        /// The node as text that Parser reads back: name, "{", values, child nodes, "}".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, "");
            return sb.ToString();
        }

        private void Write(StringBuilder sb, string indent)
        {
            sb.Append(indent).Append(name).Append('\n');
            sb.Append(indent).Append("{\n");
            foreach (KeyValuePair<string, string> pair in values)
            {
                sb.Append(indent).Append('\t').Append(pair.Key).Append(" = ").Append(pair.Value).Append('\n');
            }
            foreach (NodeDefinition node in nodes)
            {
                node.Write(sb, indent + "\t");
            }
            sb.Append(indent).Append("}\n");
        }
    }
}
