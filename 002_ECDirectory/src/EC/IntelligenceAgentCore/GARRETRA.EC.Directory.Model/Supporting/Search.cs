using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace GARRETRA.EC.Directory.Model
{
  public class SearchResultsReadyEventArgs : EventArgs
  {            
    /// <summary>
    /// Leaves Results null and SearchComplete false.
    /// </summary>
    public SearchResultsReadyEventArgs()
    {
    }
      
    public SearchResultsReadyEventArgs(
      ReadOnlyCollection<Base> results,
      bool searchComplete)
    {
      this.Results = results;
      this.SearchComplete = searchComplete;
    }
      
    public ReadOnlyCollection<Base> Results { get; private set; }

    public bool SearchComplete { get; private set; }
  }
    

  /// <summary>
  /// Runs a wildcard name search over the folder tree on a BackgroundWorker and raises matches in
  /// batches, ending with one empty completion event.
  /// </summary>
  public class Search : IDisposable
  {
    public enum eDateMode
    {
      Created,
      LastModified
    }

    public enum eDateRange
    {
      All,
      OneWeekAgo,
      CurrentWeek,
      PriorWeek,
      CurrentMonth,
      PriorMonth,
      OneYearAgo,
      CurrentYear,
      PriorYear,
      Specify
    }

    public enum eTargetType
    {
      AllTypes,
      Folder,
      Table,
      ChooseTypes,
      UserTypeSet
    }

    #region event
    public event EventHandler<SearchResultsReadyEventArgs> SearchResultsReady;
    #endregion


    #region Properties
    public Dictionary<string, string> SavedSearches
    {
      get
      {
        // this is a straight list from what is on the disk
        Dictionary<string, string> searches = new Dictionary<string, string>();
        XmlDocument xmldoc = new XmlDocument();
        // External DTDs and entities are not resolved while loading.
        xmldoc.XmlResolver = null;
        try
        {
          // On an IO or XML error the document stays empty, so an empty dictionary is returned. A
          // missing file raises FileNotFoundException, which is an IOException. Other exceptions
          // propagate.
          xmldoc.Load(m_SearchFilePath);
        }
        catch(IOException ex)
        {
          s_Logger.Error("IO Error reading file: " + m_SearchFilePath + "\r\n" + ex.Message);
        }
        catch(System.Xml.XmlException ex)
        {
          s_Logger.Error("Xml error processing: " + m_SearchFilePath + "\r\n" + ex.Message);
        }
        // just in case the object got handed back
        searches.Clear();

        if (xmldoc.LastChild != null)
        {
          // LastChild skips the XML declaration and lands on the Searches root element.
          foreach (XmlNode xn in xmldoc.LastChild.ChildNodes)
          {
            // get the actual name, no surrounding it with ()
            string name = XmlConvert.DecodeName(xn.Name);
            string xml = string.Empty;
            // Empty elements are skipped. Add throws if two names decode alike.
            if (xn.FirstChild != null)
            {
              xml = xn.FirstChild.Value;
              searches.Add(name, xml);
            }
          }
        }

        return searches;
      }
    }
    #endregion

    #region Constants
    private const string c_SearchFile = "Search.xml";
    private const string c_SharedFolderName = "SharedSettings";
    private const string c_VersionFolderName = "6.1";
    #endregion


    #region Member fields
    private Broker m_broker;
    private BackgroundWorker m_WorkerThread;

    private Regex m_targetPattern;
    private bool m_includeDescription;
    private bool m_includeSubFolders;
    private List<string> m_targetTypes;
    private List<OMFolder> m_searchLocations;
    private eDateMode m_dateMode;
    private eDateRange m_dateRange;
    private DateTime m_dateTo;
    private DateTime m_dateFrom;
    private bool m_slow;
        
    private string m_CompanyFolder;
    private string m_SharedFolder;
    private string m_SearchFilePath;
    private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		// Dispose(bool disposing) executes in two distinct scenarios.
		// If disposing equals true, the method has been called directly
		// or indirectly by a user's code. Managed and unmanaged resources
		// can be disposed.
		// If disposing equals false, the method has been called by the
		// runtime from inside the finalizer and you should not reference
		// other objects. Only unmanaged resources can be disposed.
		private bool m_fDisposed = false;

    #endregion


    #region Constructor
    public Search(
      Broker broker)
    {
      if (broker == null)
      {
        throw new ArgumentNullException("broker");
      }

      this.m_broker = broker;

      // setup worker thread
      m_WorkerThread = new BackgroundWorker();
      m_WorkerThread.DoWork += new DoWorkEventHandler(m_WorkerThread_DoWork);
      m_WorkerThread.ProgressChanged += new ProgressChangedEventHandler(m_WorkerThread_ProgressChanged);
      m_WorkerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_WorkerThread_RunWorkerCompleted);
      m_WorkerThread.WorkerReportsProgress = true;
      m_WorkerThread.WorkerSupportsCancellation = true;

      SetupPaths();
  }
    #endregion

    #region Destructor

  ~Search()
  {
    // The finalizer passes false, so the worker, a managed object, is left alone.
    Dispose(false);
  }
    #endregion

    #region IDisposable Members

  public void Dispose()
  {
    Dispose(true);

    // This object will be cleaned up by the Dispose method. 
    // Therefore, you should call GC.SupressFinalize to take this object
    // off the finalization queue and prevent finalization code for this object
    // from executing a second time.
    GC.SuppressFinalize(this);
  }

  private void Dispose(bool disposing)
  {
    // Check to see if Dispose has already been called.
    if (!this.m_fDisposed)
    {

      // Indicate that the instance has been disposed.
      m_fDisposed = true;

      // If disposing equals true, dispose all managed
      // and unmanaged resources.
      if (disposing)
      {
        // Dispose of managed resources
        if (m_WorkerThread != null)
        {
          m_WorkerThread.Dispose();
      }
      }
    }
  }
    #endregion


    #region Operations

    public void StartSearch(string xml, bool refreshCollections)
    {
      // if we refresh the colletions, because we are using the
      // actual objects found during the search, they will 
      // stop responding to events. So, careful...
      if (refreshCollections)
      {
        // The refresh happens before parsing, so location paths resolve against the refreshed
        // tree.
        m_broker.Root.Refresh();
      }

      // The worker reads the fields ParseXml sets, so parsing must happen first. Do not call this
      // while a search runs: RunWorkerAsync throws InvalidOperationException, and the fields are
      // already overwritten.
      ParseXml(xml);
      // BackgroundWorker has a SavePostedState process during RunWorkerAsync
      // The parsing needs to become part of that state, so all accesses are
      // relative to the thread state (no watching changes in properties)
      m_WorkerThread.RunWorkerAsync();
    }

    public void Cancel()
    {
      // CancelAsync only sets CancellationPending. The search loops poll it, and
      // RunWorkerCompleted still fires.
      if (m_WorkerThread.IsBusy)
      {
        m_WorkerThread.CancelAsync();
      }
    }
    #endregion

    #region SavedSearches (persist and retrieve)
    public void SaveSearches(Dictionary<string, string> searches)
    {
      XDocument xdoc = new XDocument(
        new XDeclaration("1.0", "utf-8", "yes"),
        new XElement(
          "Searches",
          searches.Keys.Select(key =>
          {
            // EncodeName lets any key become an element name. The search XML is stored as escaped
            // text.
            return new XElement(XmlConvert.EncodeName(key), searches[key]);
          }
          )
        ));
      // The whole file is rewritten, so any search not in the dictionary is dropped.
      xdoc.Save(m_SearchFilePath);
    }
    #endregion


    #region Event Handlers
    void m_WorkerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // no results, we are done
      OnResultsReady(sender, new SearchResultsReadyEventArgs(new ReadOnlyCollection<Base>(new List<Base>()), true));
    }

    void m_WorkerThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // Each batch is a fresh list, so handlers may keep it. Batches are raised with this Search
      // as sender.
      ReadOnlyCollection<Base> platoon = new ReadOnlyCollection<Base>(e.UserState as List<Base>);
      OnResultsReady(this, new SearchResultsReadyEventArgs(platoon, false));
    }

    void m_WorkerThread_DoWork(object sender, DoWorkEventArgs e)
    {
      // begin on the locations to search
      foreach (OMFolder folder in m_searchLocations)
      {
        SearchOMFolder(folder);
      }
    }
    #endregion


    #region Helper Methods

    private void SearchOMFolder(OMFolder folder)
    {
      // Checked on entry, so recursion into subfolders stops once cancellation is requested.
      if (m_WorkerThread.CancellationPending)
      {
        return;
      }

      // the folder gets checked much earlier, because
      // there is only one to the folder, not multiple
      // collections like the others
      if (m_targetTypes.Contains("GARRETRA.EC.Directory.Model.OMFolder"))
      {
        if (MatchesSearch(folder))
        {
          List<Base> platoon = new List<Base>();
          platoon.Add(folder);
          m_WorkerThread.ReportProgress(0, platoon);
        }
      }

      // Results arrive in the order the types were listed. Unknown type names are ignored.
      foreach (string type in m_targetTypes)
      {
        // need to see if this is cancelled.
        if (m_WorkerThread.CancellationPending)
        {
          break;
        }

        switch (type)
        {
          case "GARRETRA.EC.Directory.Model.StoredProcess":
            {
              SearchCollection(folder.StoredProcesses);
              break;
            }
          case "GARRETRA.EC.Directory.Model.InformationMap":
            {
              SearchCollection(folder.InformationMaps);
              break;
            }
          case "GARRETRA.EC.Directory.Model.EGProject":
            {
              SearchCollection(folder.EGProjects);
              break;
            }
          case "GARRETRA.EC.Directory.Model.Table":
            {
              SearchCollection(folder.OMDatasets);
              break;
            }
          case "GARRETRA.EC.Directory.Model.Dashboard":
            {
              SearchCollection(folder.Dashboards);
              break;
            }
          case "GARRETRA.EC.Directory.Model.Indicator":
            {
              SearchCollection(folder.Indicators);
              break;
            }
        }
      }

      // this is for debugging
      if (m_slow)
      {
        Thread.Sleep(150);
      }

      // search all subfolders, if desired
      if (m_includeSubFolders)
      {
        foreach (OMFolder subFolder in folder.OMFolders)
        {
          SearchOMFolder(subFolder);
        }
      }
    }

    private void SearchCollection(Collection collection)
    {
      // Each collection yields at most one batch. The capacity is only an initial size. After
      // cancellation, the partial batch is still reported.
      List<Base> platoon = new List<Base>(100);
      foreach (Base sdsObject in collection)
      {
        if (MatchesSearch(sdsObject))
        {
          // add to internal collection
          platoon.Add(sdsObject);
        }

        // need to see if this is cancelled.
        if (m_WorkerThread.CancellationPending)
        {
          break;
        }
      }

      if (platoon.Count > 0)
      {
        m_WorkerThread.ReportProgress(0, platoon);
      }
    }

    private void OnResultsReady(object sender, SearchResultsReadyEventArgs e)
    {
      if (SearchResultsReady != null)
      {
        SearchResultsReady(sender, e);
      }

    }

    private void ParseXml(string xml)
    {
      XmlDocument xmldoc = new XmlDocument();
      xmldoc.XmlResolver = null;
      xmldoc.LoadXml(xml);
      XmlElement SearchElement = xmldoc.DocumentElement;

      // first the name
      string search = "*";
      if (SearchElement.HasAttribute("SearchName"))
      {
        // What does he type, leading and trailing blanks?      
        search = SearchElement.GetAttribute("SearchName").Trim();
      }
      // always have something
      if (string.IsNullOrEmpty(search))
      {
        // An empty or blank name becomes "*", which matches every object.
        search = "*";
      }

      // The "Slow:" prefix is case-sensitive. It adds a 150 ms pause per folder visited.
      if (search.StartsWith("Slow:", StringComparison.Ordinal))
      {
        search = search.Substring("Slow:".Length);
        m_slow = true;
      }
      else
      {
        m_slow = false;
      }
            
      // If any quotes, then exact search
      if (!search.StartsWith("\"", StringComparison.CurrentCulture) &&
          !search.StartsWith("'", StringComparison.CurrentCulture))
      {
        // add leading "*" if not provided and needed
        if (!search.StartsWith("*", StringComparison.CurrentCulture))
        {
          search = "*" + search;
        }

        // add trailing "*" if not provided and needed
        // add trailing "*" only if user append any text
                
        if (!search.EndsWith("*", StringComparison.CurrentCulture))
        {
          search = search + "*";
        }
      }
      else
      {
        // A quoted search gets no added wildcards, so it must match the whole name. Any * or ?
        // inside it still acts as a wildcard.
        search = search.Trim("\"'".ToCharArray());
      }
            
      string[] searchTerms = search.Split(';');
            
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < searchTerms.Length; i++)
      {
        string searchTerm = searchTerms[i].Trim();
      
        // * seems to have special meaning that is not handled well 
        // by the regex, so replace it with its equivalent      
        if (searchTerm.Equals("*.*", StringComparison.CurrentCulture))
        {
          searchTerm = ".*";
        }
        else
        {       
          // escape the search term and any other ASP wildcards 
          searchTerm = Regex.Escape(searchTerm).Replace("\\*", ".*")
              .Replace("\\?", ".");
        }
        if(i>0)
        {
          // important to seperate the terms with |
          sb.AppendFormat("|^{0}$", searchTerm);
        }
        else
        {
          sb.AppendFormat("^{0}$", searchTerm);
        }
        
      }
      
      // Semicolons split the pattern only after the outer wildcards are added, so "abc;def"
      // becomes "*abc;def*", which gives "^.*abc$|^def.*$". Regex.Escape also escapes spaces, so
      // they stay literal under IgnorePatternWhitespace.
      m_targetPattern = new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
      
      // Include Description(off/on)
      if (SearchElement.HasAttribute("IncludeDescription"))
      {
        // Only the exact text "True" turns this on, so "true" counts as off.
        m_includeDescription = SearchElement.GetAttribute("IncludeDescription") ==
          true.ToString(CultureInfo.InvariantCulture);
      }
      else
      {
        m_includeDescription = false;
      }

      // Include subfolders(off/on)
      if (SearchElement.HasAttribute("IncludeSubfolders"))
      {
        m_includeSubFolders = SearchElement.GetAttribute("IncludeSubfolders") ==
          true.ToString(CultureInfo.InvariantCulture);
      }
      else
      {
        // Subfolders are searched unless the attribute is present and not "True".
        m_includeSubFolders = true;
      }

      // then search locations
      m_searchLocations = new List<OMFolder>();
      string locations = "/";
      if( SearchElement.HasAttribute( "Locations"))
      {
        locations = SearchElement.GetAttribute("Locations");
      }
      string[] locationsArray = locations.Split(';');

      for (int i = 0; i < locationsArray.GetLength(0); i++)
      {
        if (locationsArray[i] == "/")
        {
          m_searchLocations.Clear();
          foreach (OMFolder folder in m_broker.Root.OMFolders)
          {
            if (folder.Type != OMFolder.eType.System)
            {
              m_searchLocations.Add(folder);
            }
          }
        }
        else
        {
          OMFolder locationFolder = GetOMFolderByPath(m_broker.Root.OMFolders, locationsArray[i]);
          if (locationFolder != null)
          {
            m_searchLocations.Add(locationFolder);
          }
        }
      }
            
      // Target Types(off/on)
      m_targetTypes = new List<string>();
      foreach (XmlNode node in SearchElement.ChildNodes)
      {
        switch (node.Name)
        {
          case "Types":
            {
              foreach (XmlNode typeNode in node.ChildNodes)
              {
                // Each Types child must hold a text node with a fully qualified type name, which
                // is compared in SearchOMFolder.
                m_targetTypes.Add(typeNode.FirstChild.Value);
              }
              break;
            }
        }
      }
            

      if (SearchElement.HasAttribute("DateMode"))
      {
        // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name.
        m_dateMode = (eDateMode)Enum.Parse(typeof(eDateMode), SearchElement.GetAttribute("DateMode"));
      }
      else
      {
        m_dateMode = eDateMode.Created;
      }

      // An empty DateRange attribute counts as All.
      if (SearchElement.HasAttribute("DateRange") && string.IsNullOrEmpty(SearchElement.GetAttribute("DateRange")) == false )
      {
        m_dateRange = (eDateRange)Enum.Parse(typeof(eDateRange), SearchElement.GetAttribute("DateRange"));
      }
      else
      {
        m_dateRange = eDateRange.All;
      }

      if (SearchElement.HasAttribute("DateFrom"))
      {
        // DateFrom and DateTo hold DateTime.ToBinary values, cut to midnight. A value that is not
        // a number throws FormatException from long.Parse.
        m_dateFrom = DateTime.FromBinary(long.Parse(SearchElement.GetAttribute("DateFrom"))).Date;
      }
      else
      {
        m_dateFrom = DateTime.MinValue;
      }

      if (SearchElement.HasAttribute("DateTo"))
      {
        m_dateTo = DateTime.FromBinary(long.Parse(SearchElement.GetAttribute("DateTo"))).Date;
      }
      else
      {
        m_dateTo = DateTime.MaxValue;
      }

      // Without this guard, adding a day to DateTime.MaxValue would throw
      // ArgumentOutOfRangeException.
      if (m_dateTo != DateTime.MaxValue)
      {
        // Moves the inclusive upper bound to the last second of the chosen day, so midnight
        // becomes 23:59:59 and objects created later that day still match.
        m_dateTo = m_dateTo.Add(new TimeSpan(1, 0, 0, 0)).Subtract(new TimeSpan(0, 0, 1));
      }
    }

    /// <summary>
    /// A match needs the name, or the description when enabled, to fit the pattern. When a range is
    /// set, the date must also fall within both inclusive bounds.
    /// </summary>
    private bool MatchesSearch(Base sdsObject)
    {
      bool results = false;

      // check criteria
      results = m_targetPattern.IsMatch(sdsObject.DisplayName);
      if (m_includeDescription == true && sdsObject.Description != null)
      {
        results = results || m_targetPattern.IsMatch(sdsObject.Description);
      }

      // DEV-4142 added the check (caused by No Date filtered intially, then came back
      // to the page and setting these).
      if (m_dateRange != eDateRange.All)
      {
        OMBase omBase = sdsObject as OMBase;
        if (omBase != null)
        {
          if (m_dateMode == eDateMode.Created)
          {
            results = results && (omBase.Created <= m_dateTo && omBase.Created >= m_dateFrom);
          }
          else
          {
            results = results && (omBase.LastModified <= m_dateTo && omBase.LastModified >= m_dateFrom);
          }
        }
      }
      return results;
    }

    private static OMFolder GetOMFolderByPath(Collection root, string path)
    {
      OMFolder folder = null;
      string[] path_parts = path.Split('/');
      Collection collection = root;

      // A segment missing from the current collection is skipped, and the walk continues in the
      // same collection. "A/X/B" therefore resolves to A/B when X is absent. The result is the
      // deepest folder matched, or null if none matched.
      for (int i = 0; i < path_parts.GetLength(0); i++)
      {
        if (collection.Contains(path_parts[i]) == true)
        {
          folder = (OMFolder)(collection[path_parts[i]]);
          collection = folder.OMFolders;
        }
      }

      return folder;
    }


    private void SetupPaths()
    {
      string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      if (string.IsNullOrEmpty(appDataPath))
      {
        throw new InvalidOperationException("Application data folder could not be found");
      }

      // Builds ApplicationData/SAS/SharedSettings/6.1/Search.xml.
      m_CompanyFolder = string.Format(
        CultureInfo.InvariantCulture,
        @"{0}{1}SAS", appDataPath, Path.DirectorySeparatorChar);

      m_SharedFolder = string.Format(
        CultureInfo.InvariantCulture,
        @"{0}{3}{1}{3}{2}", m_CompanyFolder, c_SharedFolderName, c_VersionFolderName, Path.DirectorySeparatorChar);

      m_SearchFilePath = string.Format(
        CultureInfo.InvariantCulture,
        @"{0}{2}{1}", m_SharedFolder, c_SearchFile, Path.DirectorySeparatorChar);

      // Create the shared settings folder if it is not already present:
      //   ApplicationData\GARRETRA\SharedSettings\6.1\
      DirectoryInfo DirInfo = new DirectoryInfo(m_CompanyFolder);
      // Create does nothing when the folder already exists.
      DirInfo.Create();

      DirInfo = new DirectoryInfo(m_SharedFolder);
      DirInfo.Create();
    }
    #endregion
  }
}
