// Stand-in for the metadata server's repository: objects and their associations kept as XML.
// File form: <Repository Id="A0000001.XXXXXXXX" Name="Foundation"> then one element per object
// (<Class Id="XXXXXXXX.YYYYYYYY" attr="..."><Association><Class ObjRef="..."/></Association></Class>);
// an object may also be written inline inside an association. Writes are saved back to the file. All connections of
// the process that name one file share one repository (Open), so each sees the others' changes and no save loses them.
// Queries answer from what is held: XMLSelect searches (evaluated as XPath over each object and
// the objects it is associated with) and templates (attributes and associations to return per class).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SASOMI
{
    internal sealed class Repository
    {
        // Request flags the client sends: use the templates, use the XMLSelect search, return the object's metadata.
        private const int c_Template = 4, c_XmlSelect = 128, c_GetMetadata = 256;
        private static readonly string[][] s_Inverses = {
            new[] { "ParentTree", "SubTrees" }, new[] { "Trees", "Members" }, new[] { "SoftwareComponents", "SoftwareTrees" },
            new[] { "AssociatedIdentity", "Logins" }, new[] { "UsingComponents", "UsedByComponents" },
            new[] { "SourceConnections", "Source" }, new[] { "UsingPackages", "UsedByPackages" } };
        private static readonly string[] s_Single = { "ParentTree", "AssociatedIdentity", "Domain" };

        private static readonly Dictionary<string, Repository> s_Open = new Dictionary<string, Repository>();

        private readonly string m_Path;
        private readonly XElement m_Root;
        private readonly Dictionary<string, XElement> m_Objects = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The process's repository for the file at path, loaded by the first connection that names it.</summary>
        internal static Repository Open(string path)
        {
            path = System.IO.Path.GetFullPath(path);
            lock (s_Open)
            {
                Repository repository;
                if (!s_Open.TryGetValue(path, out repository))
                    s_Open[path] = repository = new Repository(path);
                return repository;
            }
        }

        private Repository(string path)
        {
            m_Path = path;
            XElement file = XElement.Load(path);
            m_Root = new XElement("Repository", file.Attributes());
            foreach (XElement e in file.Elements())
                Load(e);
        }

        internal string Id { get { return Attr(m_Root, "Id"); } }
        internal string Name { get { return Attr(m_Root, "Name"); } }
        internal int Count { get { return m_Objects.Count; } }

        #region Queries

        /// <summary>
        /// Only the OMI_TEMPLATE, OMI_XMLSELECT and OMI_GET_METADATA bits are read. Other OMI flags
        /// change nothing here, for example OMI_ALL, which makes the server return every attribute
        /// and association.
        /// </summary>
        internal XElement GetMetadataObjects(string type, int flags, string options)
        {
            XElement opts = XElement.Parse("<Options>" + options + "</Options>");
            var templates = (flags & c_Template) != 0 ? Templates(opts) : new Dictionary<string, XElement>();
            IEnumerable<XElement> found = m_Root.Elements().Where(o => Is(o.Name.LocalName, type));
            XAttribute search = opts.Descendants().Where(e => Is(e.Name.LocalName, "XMLSelect"))
                .SelectMany(e => e.Attributes()).FirstOrDefault(a => Is(a.Name.LocalName, "search"));
            if (search != null && (flags & c_XmlSelect) != 0)
                found = Select(found.ToList(), search.Value);
            return new XElement("Objects", found.Select(o => (flags & c_GetMetadata) != 0
                ? Expand(o, null, templates, new HashSet<string>())
                : new XElement(o.Name, new XAttribute("Id", IdOf(o)), new XAttribute("Name", Attr(o, "Name") ?? ""))).ToList());
        }

        /// <summary>
        /// Without a template, all of the object's attributes come back here. The server returns
        /// only the attributes that the input element lists unless OMI_ALL is set.
        /// </summary>
        internal XElement GetMetadata(XElement input, int flags, string options)
        {
            XElement o = Get(IdOf(input));
            var templates = (flags & c_Template) != 0 ? Templates(XElement.Parse("<Options>" + options + "</Options>")) : new Dictionary<string, XElement>();
            return Expand(o, input.Elements().Select(e => e.Name.LocalName), templates, new HashSet<string>());
        }

        internal XElement DoRequest(XElement request, string personId)
        {
            switch (request.Name.LocalName)
            {
                case "GetMetadataObjects":
                    XElement options = request.Element("Options");
                    XElement objects = GetMetadataObjects((string)request.Element("Type"), (int)request.Element("Flags"),
                        options == null ? "" : String.Concat(options.Nodes()));
                    request.Elements("Objects").Remove();
                    request.Add(objects);
                    return request;
                case "GetUserFolders":
                case "AddUserFolders":
                    XElement person = personId == null ? null : Get(personId);
                    if (person == null)
                        throw new COMException("The user has no person in metadata");
                    bool add = request.Name.LocalName == "AddUserFolders";
                    string folderName = Attr(request.Elements().First(), "FolderName");
                    XElement home = FindTree(Attr(person, "Name"));
                    if (home == null && add)
                        home = NewTree(Attr(person, "Name"), FindTree("User Folders"));
                    XElement folder = home == null ? null : Refs(home, "SubTrees").Select(Get).FirstOrDefault(t => Is(Attr(t, "Name"), folderName));
                    if (folder == null && add)
                        folder = NewTree(folderName, home);
                    if (folder == null)
                        throw new COMException("User folder not found");
                    if (add)
                        Save();
                    return new XElement(request.Name, new XElement("Tree", new XAttribute("Id", IdOf(folder)), new XAttribute("Name", Attr(folder, "Name"))));
                // Other requests throw here. The server's DoRequest also takes the IOMI methods
                // themselves, such as GetMetadata or UpdateMetadata, written as XML.
                default:
                    throw new COMException("Request not supported: " + request.Name.LocalName);
            }
        }

        internal bool IsAuthorized(string id, string permission, string personId)
        {
            var identities = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (personId != null)
            {
                identities.Add(personId);
                identities.UnionWith(Refs(Get(personId), "IdentityGroups"));
            }
            for (XElement o = Get(id); o != null; )
            {
                bool grant = false, deny = false;
                foreach (XElement ace in Refs(o, "AccessControls").Select(Get))
                {
                    if (!Refs(ace, "Identities").Any(identities.Contains))
                        continue;
                    foreach (XElement p in Refs(ace, "Permissions").Select(Get).Where(p => Is(Attr(p, "Name"), permission)))
                    {
                        deny |= Is(Attr(p, "Type"), "Deny");
                        grant |= !Is(Attr(p, "Type"), "Deny");
                    }
                }
                if (deny || grant)
                    return !deny;
                string parent = Refs(o, Is(o.Name.LocalName, "Tree") ? "ParentTree" : "Trees").FirstOrDefault();
                o = parent == null ? null : Get(parent);
            }
            return true;
        }

        internal XElement FindLogin(string userid)
        {
            return m_Root.Elements().FirstOrDefault(o => Is(o.Name.LocalName, "Login") && Is(Attr(o, "UserID"), userid));
        }

        internal string PersonOf(XElement login)
        {
            return login == null ? null : Refs(login, "AssociatedIdentity").FirstOrDefault();
        }

        /// <summary>The metadata server answers at the host:port of its own server definition (any, if none is held).</summary>
        internal bool Serves(string host, int port)
        {
            var connections = m_Root.Elements().Where(o => Is(o.Name.LocalName, "LogicalServer") && Is(Attr(o, "ClassIdentifier"), MetadataServer.ClassIdentifier))
                .SelectMany(o => Refs(o, "UsingComponents")).SelectMany(c => Refs(Get(c), "SourceConnections")).Select(Get).ToList();
            return connections.Count == 0 || connections.Any(c => Is(Attr(c, "HostName"), host) && Attr(c, "Port") == port.ToString(CultureInfo.InvariantCulture));
        }

        private IEnumerable<XElement> Select(List<XElement> candidates, string search)
        {
            string xpath = Regex.Replace(search, @"(@\w+)\s*=:\s*('[^']*'|""[^""]*"")", "contains($1,$2)");
            xpath = Regex.Replace(xpath, @"(@\w+)\s+contains\s+('[^']*'|""[^""]*"")", "contains($1,$2)", RegexOptions.IgnoreCase).Trim();
            if (xpath.StartsWith("@", StringComparison.Ordinal) || xpath.StartsWith("contains(", StringComparison.Ordinal))
                xpath = "*[" + xpath + "]";
            // Each candidate with the attributes of the objects it is associated with.
            var view = new XElement("Objects", candidates.Select(o => new XElement(o.Name, o.Attributes(),
                o.Elements().Select(a => new XElement(a.Name, a.Elements().Select(r => Get(IdOf(r))).Select(t => new XElement(t.Name, t.Attributes())))))));
            var ids = new HashSet<string>(view.XPathSelectElements(xpath).Select(IdOf), StringComparer.OrdinalIgnoreCase);
            return candidates.Where(o => ids.Contains(IdOf(o)));
        }

        private static Dictionary<string, XElement> Templates(XElement options)
        {
            var templates = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
            XElement list = options.Descendants().FirstOrDefault(e => Is(e.Name.LocalName, "Templates"));
            foreach (XElement t in list == null ? Enumerable.Empty<XElement>() : list.Elements())
            {
                XElement merged;
                if (!templates.TryGetValue(t.Name.LocalName, out merged))
                    templates[t.Name.LocalName] = merged = new XElement(t.Name);
                foreach (XAttribute a in t.Attributes().Where(a => merged.Attribute(a.Name) == null))
                    merged.Add(new XAttribute(a.Name, ""));
                foreach (XElement e in t.Elements().Where(e => merged.Element(e.Name) == null))
                    merged.Add(new XElement(e.Name));
            }
            return templates;
        }

        /// <summary>The object with the attributes and associations its template asks for, associated objects expanded in turn.</summary>
        private XElement Expand(XElement o, IEnumerable<string> associations, Dictionary<string, XElement> templates, HashSet<string> path)
        {
            string id = IdOf(o);
            XElement template;
            templates.TryGetValue(o.Name.LocalName, out template);
            var result = new XElement(o.Name, new XAttribute("Id", id));
            var names = template == null ? o.Attributes().Select(a => a.Name.LocalName) : template.Attributes().Select(a => a.Name.LocalName);
            foreach (string name in names.Concat(new[] { "Name" }).Where(n => !IsKey(n)).Distinct(StringComparer.OrdinalIgnoreCase))
                result.SetAttributeValue(name, Attr(o, name) ?? "");
            path.Add(id);
            var assocs = (template == null ? Enumerable.Empty<string>() : template.Elements().Select(e => e.Name.LocalName))
                .Concat(associations ?? Enumerable.Empty<string>()).Distinct(StringComparer.OrdinalIgnoreCase);
            foreach (string name in assocs)
            {
                var refs = Refs(o, name);
                if (refs.Count > 0)
                    result.Add(new XElement(name, refs.Select(r => path.Contains(r)
                        ? new XElement(Get(r).Name, new XAttribute("Id", r))
                        : Expand(Get(r), null, templates, path)).ToList()));
            }
            path.Remove(id);
            return result;
        }

        private XElement FindTree(string name)
        {
            return m_Root.Elements().FirstOrDefault(o => Is(o.Name.LocalName, "Tree") && Is(Attr(o, "Name"), name));
        }

        private XElement NewTree(string name, XElement parent)
        {
            XElement tree = New("Tree", Id.Substring(Id.IndexOf('.') + 1));
            string now = DateTime.Now.ToString("ddMMMyyyy:HH:mm:ss", CultureInfo.InvariantCulture);
            tree.Add(new XAttribute("Name", name), new XAttribute("TreeType", "BIP Folder"), new XAttribute("PublicType", "Folder"),
                new XAttribute("UsageVersion", "1000000"), new XAttribute("MetadataCreated", now), new XAttribute("MetadataUpdated", now));
            if (parent != null)
                Link(tree, "ParentTree", parent);
            return tree;
        }

        #endregion

        #region Writes

        /// <summary>AddMetadata (update = false) or UpdateMetadata (update = true) of one object.</summary>
        internal XElement Write(XElement input, string reposId, bool update)
        {
            string repos = String.IsNullOrEmpty(reposId) ? Id : reposId;
            XElement o = WriteObject(input, repos.Substring(repos.IndexOf('.') + 1), update, true);
            Save();
            // Only the top object's class and Id come back here. The server's AddMetadata returns
            // the input XML with the Ids of the objects it wrote filled in.
            return new XElement(o.Name, new XAttribute("Id", IdOf(o)));
        }

        private XElement WriteObject(XElement input, string repos8, bool update, bool top)
        {
            string id = IdOf(input);
            // A symbolic Id such as "$name" is looked up here as an existing object and throws.
            // The server accepts such Ids in AddMetadata to link objects created in the same
            // request.
            XElement o = id == null ? New(input.Name.LocalName, repos8) : Get(id);
            if (id != null && !top)
                return o;
            string now = DateTime.Now.ToString("ddMMMyyyy:HH:mm:ss", CultureInfo.InvariantCulture);
            if (id == null)
                o.SetAttributeValue("MetadataCreated", now);
            o.SetAttributeValue("MetadataUpdated", now);
            foreach (XAttribute a in input.Attributes().Where(a => !IsKey(a.Name.LocalName)))
                SetAttr(o, a.Name.LocalName, a.Value);
            foreach (XElement assoc in input.Elements())
            {
                string name = assoc.Name.LocalName, function = Attr(assoc, "Function") ?? "Merge";
                var targets = assoc.Elements().Select(t => WriteObject(t, repos8, update, false)).ToList();
                if (Is(function, "Replace"))
                    foreach (string r in Refs(o, name))
                        Unlink(o, name, Get(r));
                foreach (XElement t in targets)
                {
                    if (Is(function, "Remove"))
                        Unlink(o, name, t);
                    else
                        Link(o, name, t);
                }
            }
            return o;
        }

        internal void Delete(string id)
        {
            XElement o = Get(id);
            o.Remove();
            m_Objects.Remove(id);
            m_Root.Elements().Elements().Elements().Where(r => Is(IdOf(r), id)).Remove();
            Save();
        }

        private void Save()
        {
            m_Root.Save(m_Path);
        }

        #endregion

        #region Objects and associations

        private XElement Load(XElement e)
        {
            string id = IdOf(e);
            XElement o;
            if (id == null || !m_Objects.TryGetValue(id, out o))
            {
                o = id == null ? New(e.Name.LocalName, Id.Substring(Id.IndexOf('.') + 1)) : new XElement(e.Name, new XAttribute("Id", id));
                m_Objects[IdOf(o)] = o;
                m_Root.Add(o);
            }
            foreach (XAttribute a in e.Attributes().Where(a => !IsKey(a.Name.LocalName)))
                SetAttr(o, a.Name.LocalName, a.Value);
            foreach (XElement assoc in e.Elements())
                foreach (XElement t in assoc.Elements())
                    Link(o, assoc.Name.LocalName, Load(t));
            return o;
        }

        private XElement New(string className, string repos8)
        {
            string id;
            for (int n = m_Objects.Count; m_Objects.ContainsKey(id = repos8 + "." + n.ToString("X8", CultureInfo.InvariantCulture)); n++)
            {
            }
            XElement o = new XElement(className, new XAttribute("Id", id));
            m_Objects[id] = o;
            m_Root.Add(o);
            return o;
        }

        private XElement Get(string id)
        {
            XElement o;
            if (id == null || !m_Objects.TryGetValue(id, out o))
                throw new COMException("Object not found: " + id, unchecked((int)0x80004005));
            return o;
        }

        private static List<string> Refs(XElement o, string association)
        {
            XElement a = o.Elements().FirstOrDefault(e => Is(e.Name.LocalName, association));
            return a == null ? new List<string>() : a.Elements().Select(IdOf).ToList();
        }

        private void Link(XElement o, string association, XElement target)
        {
            if (s_Single.Any(s => Is(s, association)))
                foreach (string r in Refs(o, association).Where(r => !Is(r, IdOf(target))))
                    Unlink(o, association, Get(r));
            AddRef(o, association, target);
            string inverse = Inverse(association);
            if (inverse != null)
            {
                if (s_Single.Any(s => Is(s, inverse)))
                    foreach (string r in Refs(target, inverse).Where(r => !Is(r, IdOf(o))))
                        Unlink(target, inverse, Get(r));
                AddRef(target, inverse, o);
            }
        }

        private static void AddRef(XElement o, string association, XElement target)
        {
            XElement a = o.Elements().FirstOrDefault(e => Is(e.Name.LocalName, association));
            if (a == null)
                o.Add(a = new XElement(association));
            if (!a.Elements().Any(r => Is(IdOf(r), IdOf(target))))
                a.Add(new XElement(target.Name, new XAttribute("ObjRef", IdOf(target))));
        }

        private static void Unlink(XElement o, string association, XElement target)
        {
            o.Elements().Where(e => Is(e.Name.LocalName, association)).Elements().Where(r => Is(IdOf(r), IdOf(target))).Remove();
            string inverse = Inverse(association);
            if (inverse != null)
                target.Elements().Where(e => Is(e.Name.LocalName, inverse)).Elements().Where(r => Is(IdOf(r), IdOf(o))).Remove();
        }

        private static string Inverse(string association)
        {
            foreach (string[] pair in s_Inverses)
            {
                if (Is(pair[0], association))
                    return pair[1];
                if (Is(pair[1], association))
                    return pair[0];
            }
            return null;
        }

        #endregion

        #region Helpers

        internal static string IdOf(XElement e)
        {
            return Attr(e, "ObjRef") ?? Attr(e, "Id");
        }

        private static bool IsKey(string name)
        {
            return Is(name, "Id") || Is(name, "ObjRef");
        }

        private static string Attr(XElement e, string name)
        {
            XAttribute a = e.Attributes().FirstOrDefault(x => Is(x.Name.LocalName, name));
            return a == null ? null : a.Value;
        }

        private static void SetAttr(XElement e, string name, string value)
        {
            XAttribute a = e.Attributes().FirstOrDefault(x => Is(x.Name.LocalName, name));
            if (a == null)
                e.Add(new XAttribute(name, value));
            else
                a.Value = value;
        }

        private static bool Is(string a, string b)
        {
            return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
