// Stand-in for the WIP DAV SOAP service (davservice-9.2, DAVServiceInterface) that the WIP content store calls,
// served by SoapServices at /soap/DAVService. Items (content bytes) and folders are kept in memory, addressed by
// their SBIP path; a folder path may carry a trailing "/". Every call must carry a WS-Security UsernameToken that
// the token service issued (SoapServices checks it). One-way operations are answered with 202 and no envelope.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Stubs.Wip
{
    internal sealed class DavSoapService
    {
        internal static readonly XNamespace Namespace = "http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2";
        private const string c_Request = "DAVServiceInterfaceRequest", c_Response = "DAVServiceInterfaceResponse";

        private readonly Dictionary<string, byte[]> m_Items = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        private readonly HashSet<string> m_Folders = new HashSet<string>(StringComparer.Ordinal);

        /// <summary>Runs the operation the body element names; returns the response element, or null for a one-way operation.</summary>
        internal XElement Call(XElement request)
        {
            string operation = request.Name.LocalName.EndsWith(c_Request, StringComparison.Ordinal)
                ? request.Name.LocalName.Substring(0, request.Name.LocalName.Length - c_Request.Length) : request.Name.LocalName;
            string path = Normalize((string)request.Element(Namespace + "objectPath"));
            string newName = (string)request.Element(Namespace + "newName");
            XElement content = request.Element(Namespace + "content");
            lock (this)
            {
                switch (operation)
                {
                    case "itemExists":
                        return Response(operation, new XElement(Namespace + "itemExists", m_Items.ContainsKey(path)));
                    case "folderExists":
                        return Response(operation, new XElement(Namespace + "folderExists", m_Folders.Contains(path)));
                    case "getItem":
                        return Response(operation, new XElement(Namespace + "content", Convert.ToBase64String(Item(path))));
                    case "createItem":
                        if (m_Items.ContainsKey(path))
                            throw new InvalidOperationException("Item already exists: " + path);
                        for (string folder = Parent(path); folder.Length > 0; folder = Parent(folder))
                            m_Folders.Add(folder);
                        m_Items[path] = Convert.FromBase64String((string)content);
                        return null;
                    case "updateItem":
                        Item(path);
                        m_Items[path] = Convert.FromBase64String((string)content);
                        return null;
                    case "renameItem":
                        byte[] data = Item(path);
                        string target = Parent(path) + "/" + newName;
                        if (m_Items.ContainsKey(target))
                            throw new InvalidOperationException("Item already exists: " + target);
                        m_Items.Remove(path);
                        m_Items[target] = data;
                        return null;
                    case "deleteItem":
                        Item(path);
                        m_Items.Remove(path);
                        return null;
                    case "renameFolder":
                        Folder(path);
                        string renamed = Parent(path) + "/" + newName;
                        if (m_Folders.Contains(renamed))
                            throw new InvalidOperationException("Folder already exists: " + renamed);
                        foreach (string folder in m_Folders.Where(f => Within(f, path)).ToList())
                        {
                            m_Folders.Remove(folder);
                            m_Folders.Add(renamed + folder.Substring(path.Length));
                        }
                        foreach (string item in m_Items.Keys.Where(i => Within(i, path)).ToList())
                        {
                            m_Items[renamed + item.Substring(path.Length)] = m_Items[item];
                            m_Items.Remove(item);
                        }
                        return null;
                    case "deleteFolder":
                        Folder(path);
                        m_Folders.RemoveWhere(f => Within(f, path));
                        foreach (string item in m_Items.Keys.Where(i => Within(i, path)).ToList())
                            m_Items.Remove(item);
                        return null;
                    default:
                        throw new NotSupportedException("Operation not supported: " + operation);
                }
            }
        }

        private byte[] Item(string path)
        {
            byte[] data;
            if (!m_Items.TryGetValue(path, out data))
                throw new InvalidOperationException("No item at " + path);
            return data;
        }

        private void Folder(string path)
        {
            if (!m_Folders.Contains(path))
                throw new InvalidOperationException("No folder at " + path);
        }

        private static XElement Response(string operation, XElement result)
        {
            return new XElement(Namespace + (operation + c_Response), result);
        }

        private static string Normalize(string path)
        {
            return path == null ? "" : "/" + path.Trim('/');
        }

        private static string Parent(string path)
        {
            return path.Substring(0, Math.Max(0, path.LastIndexOf('/')));
        }

        private static bool Within(string path, string folder)
        {
            return path == folder || path.StartsWith(folder + "/", StringComparison.Ordinal);
        }
    }
}
