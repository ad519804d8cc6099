/*
 * Checks the config format from both ends. A PLANET tree built in code is written with ToString,
 * then read back through Scanner and Parser, and compared both value by value and as text.
 * Malformed text must throw a FormatException whose message names the failing line.
 */
using System;
using System.Collections.Generic;
using ConfigParser;
using Xunit;

public class ConfigParserTests
{
    /// <summary>
    /// Wraps the scanned text in a parser; the parsed root holds the top-level nodes, so callers
    /// look PLANET up by name.
    /// </summary>
    static NodeDefinition Parse(string text)
    {
        return new Parser(new Scanner(text)).Parse();
    }

    [Fact]
    public void ParseOfToStringGivesBackNamesValuesAndChildrenInOrder()
    {
        NodeDefinition planet = new NodeDefinition("PLANET");
        planet.AddValue("size", "42");
        planet.AddValue("title", "red  dust world");
        // A repeated key stays in the text, and GetValue returns the first one, 42.
        planet.AddValue("size", "7");
        for (int i = 0; i < 3; ++i)
        {
            NodeDefinition vert = new NodeDefinition("GAMEVERT");
            vert.AddValue("idx", i.ToString());
            vert.AddNode(new NodeDefinition("BRUSH"));
            planet.AddNode(vert);
        }
        planet.AddNode(new NodeDefinition("MOON"));
        string text = planet.ToString();
        Assert.StartsWith("PLANET\n{\n\tsize = 42\n", text);
        Assert.Contains("\n\t\tidx = 0\n\t\tBRUSH\n\t\t{\n\t\t}\n", text);

        List<NodeDefinition> planets = Parse(text).GetNodesByNodeName("PLANET");
        Assert.Single(planets);
        NodeDefinition loaded = planets[0];
        Assert.Equal("42", loaded.GetValue("size"));
        Assert.Equal("red  dust world", loaded.GetValue("title"));
        Assert.False(loaded.HasValue("idx"));
        List<NodeDefinition> verts = loaded.GetNodesByNodeName("GAMEVERT");
        Assert.Equal(3, verts.Count);
        for (int i = 0; i < 3; ++i)
        {
            Assert.Equal(i.ToString(), verts[i].GetValue("idx"));
            Assert.Single(verts[i].GetNodesByNodeName("BRUSH"));
        }
        // Writing the parsed node again must give identical text, so the format is stable under
        // repeated load and save.
        Assert.Equal(text, loaded.ToString());
    }

    [Theory]
    [InlineData("PLANET\n{\n\tsize = 1\n", "line 2:")]
    [InlineData("PLANET\n{\n}\n}\n", "line 4:")]
    [InlineData("PLANET\n{\n\n\tsize 1\n}\n", "line 4:")]
    public void MalformedTextThrowsNamingTheLine(string text, string line)
    {
        FormatException e = Assert.Throws<FormatException>(() => Parse(text));
        Assert.Contains(line, e.Message);
    }
}
