/*
 * Holds a graph of elements joined by links grouped under named patterns, with reflection-based
 * undo and redo and XML round-tripping. Each mutating public method first builds a Command holding
 * the MethodInfo and arguments of its inverse, passes it to StackCommand, and then changes the
 * elements or patterns. Undo and Redo pop those commands and invoke them on this instance. Because
 * the inverse methods are mutators themselves, running one during Undo records its own inverse on
 * the redo stack, and during Redo on the undo stack, with m_Mode choosing which. Patterns hold
 * pattern-to-element links, while each Element keeps its own per-pattern lists of outgoing
 * element-to-element links.
 */
namespace GARRETRA.EC.Utilities {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;

    public class PatternGraph {
        /// <summary>
        /// The graph created by the named constructor starts with this pattern, and the link
        /// overloads that take no pattern argument use it.
        /// </summary>
        internal const string c_All = "*";
        private const string c_Version = "1";
        /// <summary>
        /// Pattern keys compare case-insensitively, so "Main" and "main" are one pattern, while
        /// element IDs in m_Elements compare exactly.
        /// </summary>
        private Dictionary<string, Pattern> m_Patterns = new Dictionary<string, Pattern>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, Element> m_Elements = new Dictionary<string, Element>();
        /// <summary>
        /// Both stacks hold inverse commands: the undo stack reverses past edits, and the redo
        /// stack reverses edits that were undone.
        /// </summary>
        private Stack<Command> m_UndoStack = new Stack<Command>();
        private Stack<Command> m_RedoStack = new Stack<Command>();
        private string m_Name;
        private string m_ID;
        /// <summary>
        /// The parameterless constructor leaves this at its default, Initialize, so no commands are
        /// recorded until FromXML or UndoEnabled sets another mode.
        /// </summary>
        private eTrackMode m_Mode;

        /// <summary>
        /// With no patterns at all, a graph built this way passes FromXML's check for an empty
        /// graph.
        /// </summary>
        public PatternGraph() { }

        /// <summary>
        /// The "*" pattern is added while m_Mode is still Initialize, so that addition is not
        /// recorded and cannot be undone.
        /// </summary>
        public PatternGraph(string name) {
            m_Name = name;
            m_ID = Util.GetUniqueKey(16, false);
            AddPattern(c_All, "ALL");
            m_Mode = eTrackMode.Normal;
        }

        public void AddPattern(string name, string label) {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Value cannot be null", "name");
            if (string.IsNullOrEmpty(label))
                throw new ArgumentException("Value cannot be null", "label");
            if (m_Patterns.ContainsKey(name))
                throw new ArgumentException("Pattern already exists", "name");

            // The inverse is stacked before the change. GetMethod by name alone works here because
            // the class has only one RemovePattern method.
            StackCommand(new Command(this.GetType().GetMethod("RemovePattern"), new object[] { name }));

            m_Patterns[name] = new Pattern(name, label);
        }

        public void RemovePattern(string name) {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Value cannot be null", "name");
            if (!m_Patterns.ContainsKey(name))
                throw new ArgumentException("Pattern not found.", "name");

            // Element-to-element links under the pattern are removed first, then
            // pattern-to-element links, each through RemoveLink so every removal stacks its own
            // AddLink command; ToList copies each list because RemoveLink changes it during the
            // loop.
            foreach (Element element in m_Elements.Values) {
                if (element.Links.ContainsKey(name))
                    foreach (Element to in element.Links[name].ToList())
                        RemoveLink(name, element, to);
            }
            foreach (Element element in m_Patterns[name].Links.ToList())
                RemoveLink(name, element);

            // Pushed last, so Undo pops it first and recreates the pattern before the AddLink
            // commands that check for it. For example, removing a pattern with two element links
            // and one pattern link stacks four commands: Undo(1) restores an empty pattern, and
            // Undo(4) restores it fully.
            StackCommand(new Command(this.GetType().GetMethod("AddPattern"), new object[] { name, m_Patterns[name].Label }));

            m_Patterns.Remove(name);
        }

        /// <summary>
        /// Links the pattern itself to an element and records the pattern on the element's side as
        /// well; RemoveLink(string, Element) reverses both halves.
        /// </summary>
        public void AddLink(string pattern, Element element) {
            if (!m_Patterns.ContainsKey(pattern))
                throw new ArgumentException("Pattern not found", "pattern");

            // The type array selects the two-argument overload among the three RemoveLink methods.
            MethodInfo mi = this.GetType().GetMethod("RemoveLink", new Type[] { typeof(string), typeof(Element) });
            Command command = new Command(mi, new object[] { pattern, element});
            StackCommand(command);

            m_Patterns[pattern].Links.Add(element);
            element.AddPattern(pattern);
        }

        /// <summary>
        /// Adds an element-to-element link stored on from under the given pattern; only the
        /// pattern's existence is checked.
        /// </summary>
        public void AddLink(string pattern, Element from, Element to) {
            if (!m_Patterns.ContainsKey(pattern))
                throw new ArgumentException("Pattern not found", "pattern");

            MethodInfo mi = this.GetType().GetMethod("RemoveLink", new Type[] { typeof(string), typeof(Element), typeof(Element) });
            Command command = new Command(mi, new object[] { pattern, from, to });
            StackCommand(command);

            from.AddLink(pattern, to);
        }

        /// <summary>
        /// Acts like the three-argument overload with the "*" pattern but skips the pattern check;
        /// its inverse is recorded as the three-argument RemoveLink.
        /// </summary>
        public void AddLink(Element from, Element to) {
            MethodInfo mi = this.GetType().GetMethod("RemoveLink", new Type[] { typeof(string), typeof(Element), typeof(Element) });
            Command command = new Command(mi, new object[] { PatternGraph.AllPatterns, from, to });
            StackCommand(command);

            from.AddLink(c_All, to);
        }

        /// <summary>
        /// Both checks run before anything is stacked, so a failed removal leaves the undo history
        /// unchanged.
        /// </summary>
        public void RemoveLink(string pattern, Element element) {
            if (!m_Patterns.ContainsKey(pattern))
                throw new ArgumentException("Pattern not found", "pattern");
            if (!m_Patterns[pattern].Links.Contains(element))
                throw new ArgumentException("Element not found", "element");

            MethodInfo mi = this.GetType().GetMethod("AddLink", new Type[] { typeof(string), typeof(Element) });
            Command command = new Command(mi, new object[] { pattern, element });
            StackCommand(command);

            m_Patterns[pattern].Links.Remove(element);
            element.RemovePattern(pattern);
        }

        public void RemoveLink(string pattern, Element from, Element to) {
            if (!m_Patterns.ContainsKey(pattern))
                throw new ArgumentException("Pattern not found", "pattern");

            MethodInfo mi = this.GetType().GetMethod("AddLink", new Type[] { typeof(string), typeof(Element), typeof(Element) });
            Command command = new Command(mi, new object[] { pattern, from, to });
            StackCommand(command);

            from.RemoveLink(pattern, to);
        }

        public void RemoveLink(Element from, Element to) {
            MethodInfo mi = this.GetType().GetMethod("AddLink", new Type[] { typeof(string), typeof(Element), typeof(Element) });
            Command command = new Command(mi, new object[] { c_All, from, to });
            StackCommand(command);

            from.RemoveLink(c_All, to);
        }

        /// <summary>
        /// Removes only the element's outgoing links under the pattern, one RemoveLink command
        /// each, so undoing them all needs a count equal to the number of links. The element stays
        /// in the graph's table and in any pattern-to-element links. The check reads the element's
        /// own link table, not the graph's patterns.
        /// </summary>
        public void RemoveElement(string pattern, Element element) {
            if (!element.Links.ContainsKey(pattern))
                throw new ArgumentException("Pattern not found", "pattern");

            foreach (Element e in element.Links[pattern].ToList())
                RemoveLink(pattern, element, e);
        }

        public string GetLabel(Element e) {
            return e.Label;
        }

        public void SetLabel(Element e, string label) {
            // SetLabel is its own inverse: the stacked command re-applies the current label, and
            // when Undo runs it, this method stacks the then-current label on the redo stack.
            Command c = new Command(this.GetType().GetMethod("SetLabel"), new object[] { e, e.Label });
            StackCommand(c);

            e.Label = label;
        }

        /// <summary>
        /// With tracking on, the caller gets a clone, so edits to the returned object leave the
        /// element's stored data unchanged and must go back through SetData. With tracking off, the
        /// stored object itself is returned.
        /// </summary>
        public IPatternGraphData GetData(Element e) {
            if (m_Mode == eTrackMode.Off)
                return e.Data;
            return e.Data.Clone();
        }

        public void SetData(Element e, IPatternGraphData data) {
            // The object currently held, not a copy, is stacked as the value to restore.
            Command c = new Command(this.GetType().GetMethod("SetData"), new object[] { e, e.Data });
            StackCommand(c);

            e.Data = data;
        }

        public Collection<Pattern> GetPatterns() {
            // ToList copies the values, so the returned collection is a snapshot that later graph
            // changes do not affect.
            return new Collection<Pattern>(m_Patterns.Values.ToList());
        }

        public Collection<Element> GetElements() {
            return new Collection<Element>(m_Elements.Values.ToList());
        }

        public Collection<Element> GetElements(string pattern) {
            if (!m_Patterns.ContainsKey(pattern))
                throw new ArgumentException("Pattern not found", "pattern");

            return Element.GetElements(pattern, m_Patterns[pattern]);
        }

        public Collection<Element> GetElements(string pattern, Element startElement) {
            if (!m_Patterns.ContainsKey(pattern))
                throw new ArgumentException("Pattern not found", "pattern");

            return Element.GetElements(pattern, startElement);
        }

        public Collection<Element> GetAdjacentElements(string pattern) {
            if (!m_Patterns.ContainsKey(pattern))
                throw new ArgumentException("Pattern not found", "pattern");

            // The pattern's own link list is wrapped rather than copied, so adding or removing
            // through the returned collection changes the pattern directly and stacks no undo
            // command.
            return new Collection<Element>(m_Patterns[pattern].Links);
        }

        public Collection<Element> GetAdjacentElements(string pattern, Element element) {
            if (!m_Patterns.ContainsKey(pattern))
                throw new ArgumentException("Pattern not found", "pattern");

            return Element.GetAdjacentElements(pattern, element);
        }

        /// <summary>
        /// Returns null for an unknown ID instead of throwing.
        /// </summary>
        public Element FindElement(string id) {
            if (m_Elements.ContainsKey(id))
                return m_Elements[id];
            return null;
        }

        /// <summary>
        /// Builds elements until one has an ID not already used, passing the same data object to
        /// each attempt. Creating an element stacks no command, so Undo never removes an element.
        /// </summary>
        public Element NewElement(string label, IPatternGraphData data) {
            string id;
            Element e;

            do {
                e = new Element(label, data);
                id = e.ID;
            } while (m_Elements.ContainsKey(id));

            m_Elements[id] = e;

            return e;
        }

        /// <summary>
        /// Setting m_Mode to Undo makes each inverse method stack its own inverse on the redo stack
        /// while it runs. The loop stops after count commands or when the stack empties, so a count
        /// of zero or less does nothing. An error thrown by a command reaches the caller wrapped in
        /// TargetInvocationException.
        /// </summary>
        public void Undo(int count) {
            if (m_Mode == eTrackMode.Off)
                throw new InvalidOperationException("Undo is not enabled");

            m_Mode = eTrackMode.Undo;

            for (int i = 0; i < count && m_UndoStack.Count > 0; ++i) {
                Command c = m_UndoStack.Pop();
                c.MI.Invoke(this, c.Args);
            }

            m_Mode = eTrackMode.Normal;
        }

        /// <summary>
        /// Mirrors Undo: in Redo mode the replayed commands stack their inverses on the undo stack
        /// without clearing the redo stack, so further redos stay available.
        /// </summary>
        public void Redo(int count) {
            if (m_Mode == eTrackMode.Off)
                throw new InvalidOperationException("Redo is not enabled");

            m_Mode = eTrackMode.Redo;

            for (int i = 0; i < count && m_RedoStack.Count > 0; ++i) {
                Command c = m_RedoStack.Pop();
                c.MI.Invoke(this, c.Args);
            }

            m_Mode = eTrackMode.Normal;
        }

        /// <summary>
        /// In Normal mode a fresh edit clears the redo stack first, so after two undos, a SetLabel
        /// call drops both redo entries. Initialize and Off record nothing.
        /// </summary>
        private void StackCommand(Command cmd) {
            switch (m_Mode) {
                case eTrackMode.Undo:
                    m_RedoStack.Push(cmd);
                    break;
                case eTrackMode.Normal:
                    m_RedoStack.Clear();
                    m_UndoStack.Push(cmd);
                    break;
                case eTrackMode.Redo:
                    m_UndoStack.Push(cmd);
                    break;
                case eTrackMode.Initialize:
                case eTrackMode.Off:
                default:
                    break;
            }
        }

        public void FromXML(string xml) {
            // A graph from the named constructor holds only "*" and can still be loaded into; any
            // further pattern counts as existing content. The loaded patterns then replace the
            // dictionary outright, "*" included.
            if (m_Patterns.Count > 1)
                throw new InvalidOperationException("Attempt to deserialize into an existing PatternGraph.");

            XDocument xd = XDocument.Load(new System.IO.StringReader(xml));

            m_Name = (string)xd.Element("PatternGraph").Attribute("name");
            m_ID = (string)xd.Element("PatternGraph").Attribute("id");
            string version = (string)xd.Element("PatternGraph").Attribute("version");
            // Only the major part of the version is compared. For example, "1.7" gives 1 and
            // loads, while "2.0" gives 2, which exceeds this class's major version of 1, and is
            // refused.
            string[] s = version.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            int xmlMajorVersion = Convert.ToInt32(s[0], System.Globalization.CultureInfo.InvariantCulture);
            s = c_Version.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (xmlMajorVersion > Convert.ToInt32(s[0], System.Globalization.CultureInfo.InvariantCulture))
                throw new InvalidOperationException("XML contains an unsupported PatternGraph version.");

            try {
                IEnumerable<Pattern> patternList = from el in xd.Descendants("Pattern")
                                                   select new Pattern((string)el.Attribute("name"), (string)el.Attribute("label"));
                // Patterns and elements are rebuilt from every Pattern and Element node in the
                // document, and elements start with null data. A duplicate pattern name (compared
                // ignoring case) or a duplicate element ID makes ToDictionary throw, and the catch
                // turns that into ArgumentException.
                m_Patterns = patternList.ToDictionary(k => k.Name, StringComparer.OrdinalIgnoreCase);

                IEnumerable<Element> elementList = from el in xd.Descendants("Element")
                                                   select new Element((string)el.Attribute("label"), null, (string)el.Attribute("id"));
                m_Elements = elementList.ToDictionary(k => k.ID);

                foreach (XElement el in xd.Descendants("ElementData").Descendants("Data")) {
                    // Each Data node names an assembly and a type. The type is looked up ignoring
                    // case, created through its public parameterless constructor, filled from the
                    // node's first child, and attached to the element with the matching id.
                    Assembly a = Assembly.Load(el.Attribute("dll").Value);
                    Type t = a.GetType(el.Attribute("class").Value, true, true);
                    IPatternGraphData i = t.InvokeMember(t.Name,
                                                         BindingFlags.CreateInstance
                                                         | BindingFlags.Instance
                                                         | BindingFlags.Public,
                                                         null,
                                                         null,
                                                         null,
                                                         System.Globalization.CultureInfo.InvariantCulture) as IPatternGraphData;
                    i.FromXML(el.FirstNode.ToString());
                    m_Elements[el.Attribute("id").Value].Data = i;
                }

                // Links go through the public AddLink overloads, so they are stacked as edits when
                // m_Mode is Normal and skipped when it is Initialize or Off. A Link with a from
                // attribute is element-to-element; one without it is pattern-to-element.
                foreach (XElement el in xd.Descendants("Link")) {
                    if (el.Attribute("from") != null)
                        AddLink((string)el.Attribute("pattern"), m_Elements[el.Attribute("from").Value], m_Elements[(string)el.Attribute("to")]);
                    else
                        AddLink((string)el.Attribute("pattern"), m_Elements[el.Attribute("to").Value]);
                }

                // After a load into a graph from the parameterless constructor, this turns
                // tracking on; a mode of Off is kept.
                if (m_Mode != eTrackMode.Off)
                    m_Mode = eTrackMode.Normal;
            }
            catch (Exception e) {
                // Any failure inside the try, such as a missing assembly or an unknown element id,
                // surfaces as ArgumentException with the original as its inner exception.
                throw new ArgumentException("XML contains an invalid or corrupted PatternGraph.", "xml", e);
            }
        }

        public string ToXML() {
            // Create the xml containers: elements for node labels; links for connectivity; elementdata for data objects
            XElement xElements = new XElement("Elements");
            XElement xLinks = new XElement("Links");
            XElement xData = new XElement("ElementData");

            // Create the XML doc
            XDocument xd = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                         new XElement("PatternGraph",
                                                      new XAttribute("name", m_Name),
                                                      new XAttribute("id", m_ID),
                                                      new XAttribute("version", c_Version),
                                                      new XElement("Patterns", 
                                                                   from Pattern pattern in m_Patterns.Values
                                                                    select new XElement("Pattern",
                                                                                        new XAttribute("name", pattern.Name),
                                                                                        new XAttribute("label", pattern.Label)))));

            // Marks elements already queued so each one is written once, even when several links
            // reach it.
            Dictionary<string, bool> elementsSeen = new Dictionary<string, bool>();
            Queue<Element> elements = new Queue<Element>();

            // Add every link, and add every element connected to a link to the queue
            foreach (Pattern pattern in m_Patterns.Values) {
                // Writes each pattern-to-element link, which has no from attribute, and queues its
                // target the first time it is seen.
                foreach (Element element in pattern.Links) {
                    // Links added in this fashion are pattern to element links
                    xLinks.Add(new XElement("Link",
                                            new XAttribute("pattern", pattern.Name),
                                            new XAttribute("to", element.ID)));
                    if (!elementsSeen.ContainsKey(element.ID))
                        elements.Enqueue(element);
                    elementsSeen[element.ID] = true;
                }
            }

            // Queues every element not reached through a pattern, so elements with no links are
            // still written.
            foreach (Element element in m_Elements.Values) {
                if (!elementsSeen.ContainsKey(element.ID)) {
                    elementsSeen[element.ID] = true;
                    elements.Enqueue(element);
                }
            }

            // For each element in the queue, add the element to the xml
            // and add every link and every element connected to that element to the xml and queue
            Element e;
            // Breadth-first pass: each dequeued element writes its node, its data XML and its
            // outgoing links, and queues link targets not yet seen. The previous loop already
            // queued every element in the table, so this only adds link targets missing from it.
            while (elements.Count > 0) {
                e = elements.Dequeue();
                xElements.Add(new XElement("Element",
                                           new XAttribute("label", e.Label),
                                           new XAttribute("id", e.ID)));
                // For reloading, FromXML expects this node to be a Data element with dll, class
                // and id attributes whose first child holds the object's own XML.
                xData.Add(XElement.Parse(e.DataXML));
                foreach (KeyValuePair<string, List<Element>> el in e.Links) {
                    foreach (Element l in el.Value) {
                        // Links added in this fashion are element to element links
                        xLinks.Add(new XElement("Link",
                                                new XAttribute("pattern", el.Key),
                                                new XAttribute("from", e.ID),
                                                new XAttribute("to", l.ID)));
                        if (!elementsSeen.ContainsKey(l.ID)) {
                            elementsSeen[l.ID] = true;
                            elements.Enqueue(l);
                        }
                    }
                }
            }
            // The containers go after the Patterns node; FromXML finds each part by name, so it
            // does not depend on this order.
            xd.Element("PatternGraph").Add(xElements);
            xd.Element("PatternGraph").Add(xLinks);
            xd.Element("PatternGraph").Add(xData);
            return xd.ToString();
        }

        public string Name { get { return m_Name; } }
        public string ID { get { return m_ID; } }
        public int NodeCount { get { return m_Elements.Count; } }
        /// <summary>
        /// Every stacked command counts separately, so one RemovePattern can add several to
        /// UndoCount.
        /// </summary>
        public int UndoCount { get { return m_UndoStack.Count(); } }
        public int RedoCount { get { return m_RedoStack.Count(); } }
        /// <summary>
        /// Turning tracking on always sets Normal and turning it off sets Off; neither clears the
        /// existing stacks.
        /// </summary>
        public bool UndoEnabled { get { return m_Mode != eTrackMode.Off; } set { m_Mode = value ? eTrackMode.Normal : eTrackMode.Off; } }
        public static string Version { get { return c_Version; } }
        public static string AllPatterns { get { return c_All; } }

        /// <summary>
        /// StackCommand reads this mode to choose which stack, if any, gets each new inverse
        /// command.
        /// </summary>
        private enum eTrackMode {
            Initialize,
            Normal,
            Off,
            Redo,
            Undo,
        }
    }
}
