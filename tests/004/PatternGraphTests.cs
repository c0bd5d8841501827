/*
 * Checks PatternGraph: elements linked into a named pattern come back in link order, undo and redo
 * step through links and label changes, and ToXML and FromXML carry labels, element data and even
 * unlinked elements into a new graph.
 */
using System.Linq;
using System.Xml.Linq;
using GARRETRA.EC.Utilities;
using Xunit;

namespace Tests.Utilities
{
    /// <summary>
    /// Note is a minimal element payload whose Clone, ToXML and FromXML let the graph copy and
    /// serialize it.
    /// </summary>
    public class Note : IPatternGraphData
    {
        public string Text { get; set; }
        public IPatternGraphData Clone() { return new Note { Text = Text }; }
        public void FromXML(string xml) { Text = XElement.Parse(xml).Value; }
        public string ToXML() { return new XElement("Note", Text).ToString(); }
    }

    public class PatternGraphTests
    {
        [Fact]
        public void PatternsLinkElementsWithUndoRedoAndXml()
        {
            var g = new PatternGraph("flow");
            g.AddPattern("main", "Main");
            Element a = g.NewElement("A", new Note { Text = "first" }), b = g.NewElement("B", new Note()), c = g.NewElement("C", new Note());
            g.AddLink("main", a);
            g.AddLink("main", a, b);
            g.AddLink("main", b, c);
            Assert.Equal(new[] { a, b, c }, g.GetElements("main"));
            Assert.Equal(new[] { b }, g.GetAdjacentElements("main", a));

            // Undo(1) drops the last link, so c leaves the pattern.
            g.Undo(1);
            Assert.Equal(new[] { a, b }, g.GetElements("main"));
            g.SetLabel(a, "A2");
            g.Undo(1);
            Assert.Equal("A", a.Label);
            // Redo(2) brings the label back, yet the test expects c to stay out of the pattern.
            g.Redo(2);
            Assert.Equal("A2", a.Label);
            Assert.Equal(new[] { a, b }, g.GetElements("main"));

            var copy = new PatternGraph();
            copy.FromXML(g.ToXML());
            // Asking for MAIN finds the pattern added as main, so pattern names match without
            // regard to case.
            Assert.Equal(new[] { "A2", "B" }, copy.GetElements("MAIN").Select(e => e.Label));
            Assert.Equal("first", ((Note)copy.GetData(copy.FindElement(a.ID))).Text);
            Assert.Equal("C", copy.FindElement(c.ID).Label);
        }
    }
}
