/*
 * Exposes a project's proxies to scripts and COM clients as ordered, zero-based lists with one
 * index check shared by every list. ElementCollection holds the proxies and does the lookup, and
 * each COM-visible subclass only casts the item to its own interface. Items go in through
 * AddElement, or through Results.Update after a run, and are read back through the indexers, Count
 * and enumeration. RemoveAll empties a list so it can be filled again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using po = GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    /// <summary>
    /// The base of the scripting collections: the proxies in the order they were added, reached by a
    /// zero-based index (any integral or numeric value); another index is refused with EG_E_INVALIDINDEX.
    /// </summary>
    [ComVisible(false)]
    public abstract class ElementCollection : IEnumerable
    {
        /// <summary>
        /// Insertion order is kept, so an index is the position at which the proxy was added,
        /// shifted down by any earlier removal through Items.
        /// </summary>
        private readonly List<object> _items = new List<object>();
        /// <summary>
        /// The owner of the list, which may be null. It is only stored here and handed on to new
        /// proxies, as Results.Update does.
        /// </summary>
        private readonly object _parent;

        internal ElementCollection(object parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Proxies built by a subclass get this owner as their parent, not the collection itself.
        /// </summary>
        internal object Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Exposed as the live list, so internal callers can replace an entry in place and keep its
        /// index.
        /// </summary>
        internal List<object> Items
        {
            get { return _items; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Enumerates the live list, so adding or replacing items while a script is looping makes
        /// List&lt;T&gt; throw on the next step.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// AddElement accepts any object, but the typed indexer casts it later, so the caller must
        /// add items that implement that subclass's interface.
        /// </summary>
        internal void AddElement(object item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Only the list is cleared. The owner stays, and the proxies themselves are left
        /// untouched.
        /// </summary>
        internal void RemoveAll()
        {
            _items.Clear();
        }

        /// <summary>
        /// Resolves the index in two steps: first a conversion to int, then a bounds check. Either
        /// step fails with the same EG_E_INVALIDINDEX code, so a caller cannot tell a bad type from
        /// a bad range.
        /// </summary>
        internal object GetItem(object index)
        {
            int i;
            try
            {
                // Numeric strings parse with the invariant culture, so "2" gives 2 whatever the
                // user's locale. Doubles round to the nearest even integer, so 1.5 and 2.5 both
                // give 2. A null index converts to 0.
                i = Convert.ToInt32(index, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Any conversion failure is reported as an invalid index, whether the input is an
                // unparsable string, a non-convertible object or a value beyond the int range.
                throw new ScriptingException(SASEGReturnCodes.EG_E_INVALIDINDEX);
            }
            // With 3 items, indexes 0 to 2 are accepted and -1 or 3 are refused. On an empty list
            // every index is refused, including the 0 that a null index becomes.
            if (i < 0 || i >= _items.Count)
            {
                throw new ScriptingException(SASEGReturnCodes.EG_E_INVALIDINDEX);
            }
            return _items[i];
        }
    }

    /// <summary>
    /// ClassInterfaceType.None means COM clients reach these lists only through the ISASEG
    /// interface each one implements.
    /// </summary>
    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C001"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class Tasks : ElementCollection, ISASEGTasks
    {
        internal Tasks(object parent) : base(parent)
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if an item that does not implement ISASEGTask was
        /// added.
        /// </summary>
        public ISASEGTask this[object lIndex]
        {
            get { return (ISASEGTask)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C002"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class Notes : ElementCollection, ISASEGNotes
    {
        internal Notes(object parent) : base(parent)
        {
        }

        public ISASEGNote this[object lIndex]
        {
            get { return (ISASEGNote)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C003"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class Results : ElementCollection, ISASEGResults
    {
        internal Results(object parent) : base(parent)
        {
        }

        public ISASEGResult this[object lIndex]
        {
            get { return (ISASEGResult)GetItem(lIndex); }
        }

        /// <summary>Replaces the proxy of result (or adds one) after a run.</summary>
        internal void Update(po.ODSResult result)
        {
            // The new proxy is built and initialised before the search, so a replacement always
            // gets a fresh proxy instead of a refreshed old one.
            Result proxy = new Result(Parent, result);
            proxy.Init(result.Project);
            // A linear search for the proxy already wrapping this same result element, so each
            // result has at most one entry.
            for (int i = 0; i < Items.Count; i++)
            {
                // Every item in a Results list must be a Result; any other object makes this cast
                // throw.
                if (((Result)Items[i]).Element == result)
                {
                    // Replacing the entry in place keeps the result at the index scripts already
                    // use.
                    Items[i] = proxy;
                    return;
                }
            }
            // A result with no proxy yet is appended, so it takes the next index, Count - 1 after
            // the add.
            AddElement(proxy);
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C004"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class OutputDatasets : ElementCollection, ISASEGOutputDatasets
    {
        internal OutputDatasets(object parent) : base(parent)
        {
        }

        public ISASEGOutputData this[object lIndex]
        {
            get { return (ISASEGOutputData)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C005"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class PublishActions : ElementCollection, ISASEGPublishActions
    {
        internal PublishActions(object parent) : base(parent)
        {
        }

        public ISASEGPublishAction this[object lIndex]
        {
            get { return (ISASEGPublishAction)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C006"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class ProjectItems : ElementCollection, ISASEGProjectItems
    {
        internal ProjectItems(object parent) : base(parent)
        {
        }

        /// <summary>
        /// Items here are returned as plain objects because a project can hold proxies of different
        /// kinds. Callers must check the item's type themselves.
        /// </summary>
        public object this[object lIndex]
        {
            get { return GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C007"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class DataCollection : ElementCollection, ISASEGDataCollection
    {
        internal DataCollection(object parent) : base(parent)
        {
        }

        public ISASEGData this[object lIndex]
        {
            get { return (ISASEGData)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C008"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class InformationMapCollection : ElementCollection, ISASEGInformationMapCollection
    {
        internal InformationMapCollection(object parent) : base(parent)
        {
        }

        public ISASEGInformationMap this[object lIndex]
        {
            get { return (ISASEGInformationMap)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C009"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class QueryCollection : ElementCollection, ISASEGQueryCollection
    {
        internal QueryCollection(object parent) : base(parent)
        {
        }

        public ISASEGQuery this[object lIndex]
        {
            get { return (ISASEGQuery)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C00A"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class ContainerCollection : ElementCollection, ISASEGContainerCollection
    {
        internal ContainerCollection(object parent) : base(parent)
        {
        }

        public ISASEGContainer this[object lIndex]
        {
            get { return (ISASEGContainer)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C00B"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class StoredProcessCollection : ElementCollection, ISASEGStoredProcessCollection
    {
        internal StoredProcessCollection(object parent) : base(parent)
        {
        }

        public ISASEGStoredProcess this[object lIndex]
        {
            get { return (ISASEGStoredProcess)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C00C"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class DocumentBuilderCollection : ElementCollection, ISASEGDocumentBuilderCollection
    {
        internal DocumentBuilderCollection(object parent) : base(parent)
        {
        }

        public ISASEGDocumentBuilder this[object lIndex]
        {
            get { return (ISASEGDocumentBuilder)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C00D"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class CubeCollection : ElementCollection, ISASEGCubeCollection
    {
        internal CubeCollection(object parent) : base(parent)
        {
        }

        public ISASEGCube this[object lIndex]
        {
            get { return (ISASEGCube)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C00E"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class CubeSliceCollection : ElementCollection, ISASEGCubeSliceCollection
    {
        internal CubeSliceCollection(object parent) : base(parent)
        {
        }

        public ISASEGCubeSlice this[object lIndex]
        {
            get { return (ISASEGCubeSlice)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C00F"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class CubeDetailCollection : ElementCollection, ISASEGCubeDetailCollection
    {
        internal CubeDetailCollection(object parent) : base(parent)
        {
        }

        public ISASEGCubeDetail this[object lIndex]
        {
            get { return (ISASEGCubeDetail)GetItem(lIndex); }
        }
    }

    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C010"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class StoredProcessParameterList : ElementCollection, ISASEGStoredProcessParameterList
    {
        internal StoredProcessParameterList(object parent) : base(parent)
        {
        }

        /// <summary>
        /// As in the other lists, an item that does not implement the interface fails the cast
        /// rather than coming back as null.
        /// </summary>
        public ISASEGStoredProcessParameter this[object lIndex]
        {
            get { return (ISASEGStoredProcessParameter)GetItem(lIndex); }
        }
    }
}
