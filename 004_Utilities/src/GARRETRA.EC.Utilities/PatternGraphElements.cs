/*
 * Models a directed graph where each Pattern is a named entry holding its first elements and each
 * Element keeps a separate list of outgoing links for every pattern name, so one set of elements
 * can carry several overlapping graphs. The internal link methods build those per-pattern lists.
 * The static GetElements overloads walk them breadth-first, starting either from a pattern's entry
 * links or from one element, and follow only the links stored under the given pattern name.
 * DataXML wraps the element's own serialized data with its ID and the data's assembly and class
 * names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities
{
    /// <summary>
    /// Data carried by a PatternGraph element.
    /// </summary>
    public interface IPatternGraphData
    {
        IPatternGraphData Clone();
        void FromXML(string xml);
        string ToXML();
    }

    /// <summary>
    /// A named entry point of a PatternGraph, linked to its first elements.
    /// </summary>
    public class Pattern
    {
        public Pattern(string name, string label)
        {
            Name = name;
            Label = label;
            Links = new List<Element>();
        }

        public string Name { get; private set; }
        public string Label { get; private set; }
        public List<Element> Links { get; private set; }
    }

    /// <summary>
    /// A node of a PatternGraph; its links to other elements are kept per pattern name.
    /// </summary>
    public class Element
    {
        public Element(string label, IPatternGraphData data, string id = null)
        {
            Label = label;
            Data = data;
            // A caller-given id is kept as is; otherwise a random 16-character key of letters and
            // digits is generated, and neither is checked against other elements.
            ID = id ?? Util.GetUniqueKey(16);
            // Pattern names match case-insensitively, so links added under "Flow" and "flow" land
            // in the same list.
            Links = new Dictionary<string, List<Element>>(System.StringComparer.OrdinalIgnoreCase);
        }

        public string ID { get; private set; }
        public string Label { get; set; }
        public IPatternGraphData Data { get; set; }
        public Dictionary<string, List<Element>> Links { get; private set; }

        /// <summary>The data as a Data element naming its class and assembly.</summary>
        public string DataXML
        {
            get
            {
                if (Data == null)
                    return new XElement("NoData", new XAttribute("id", ID)).ToString();
                // The data's XML is parsed and embedded as a child, so ToXML must return a single
                // well-formed element or XElement.Parse throws.
                return new XElement("Data", new XAttribute("id", ID),
                                    new XAttribute("dll", Data.GetType().Assembly.GetName().Name),
                                    new XAttribute("class", Data.GetType().FullName),
                                    XElement.Parse(Data.ToXML())).ToString();
            }
        }

        internal void AddPattern(string pattern)
        {
            if (!Links.ContainsKey(pattern))
                Links[pattern] = new List<Element>();
        }

        internal void RemovePattern(string pattern)
        {
            // An entry is removed only when its list is empty, so an element that still has links
            // under that name keeps them.
            if (Links.ContainsKey(pattern) && Links[pattern].Count == 0)
                Links.Remove(pattern);
        }

        internal void AddLink(string pattern, Element to)
        {
            AddPattern(pattern);
            Links[pattern].Add(to);
        }

        internal void RemoveLink(string pattern, Element to)
        {
            if (Links.ContainsKey(pattern))
                Links[pattern].Remove(to);
        }

        /// <summary>The elements reached from the pattern's links by following the pattern.</summary>
        public static Collection<Element> GetElements(string pattern, Pattern start)
        {
            return Walk(pattern, start.Links);
        }

        /// <summary>The start element and the elements reached from it by following the pattern.</summary>
        public static Collection<Element> GetElements(string pattern, Element start)
        {
            return Walk(pattern, new[] { start });
        }

        public static Collection<Element> GetAdjacentElements(string pattern, Element element)
        {
            // Returns a copy of the list, so changing the collection leaves the element's links
            // alone; an unknown pattern gives an empty collection.
            return new Collection<Element>(element.Links.ContainsKey(pattern) ? element.Links[pattern].ToList() : new List<Element>());
        }

        /// <summary>
        /// Breadth-first: the start elements come first, then their neighbours level by level, and
        /// the seen list stops cycles and keeps each element once in first-visit order. Example:
        /// with links A→B, B→A and A→C under one pattern, starting at A gives A, B, C.
        /// </summary>
        private static Collection<Element> Walk(string pattern, IEnumerable<Element> starts)
        {
            var seen = new List<Element>();
            var queue = new Queue<Element>(starts);
            while (queue.Count > 0)
            {
                Element e = queue.Dequeue();
                if (seen.Contains(e))
                    continue;
                seen.Add(e);
                foreach (Element next in GetAdjacentElements(pattern, e))
                    queue.Enqueue(next);
            }
            return new Collection<Element>(seen);
        }
    }
}
