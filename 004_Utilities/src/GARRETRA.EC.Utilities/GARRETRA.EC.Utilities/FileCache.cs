using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.IO;
using System.Xml.Linq;
using GARRETRA.EC.Utilities.RMP;

namespace GARRETRA.EC.Utilities
{
	//
	// Summary:
	//     FileCache is an MP-friendly file system based caching mechanism whose cache entries are persisted cross-session.
	//     It is intendted for large blocks of cacheable data. Examples of this would be an HTML page or an image.
	//     For other small-granularity scenarios, MemoryCache should be considered.
	//     A key aspect of this mechanism is how file system entries are created: when an entry is updated less than a
	//     certain threshold, instead of writing the file only to be deleted later right after the current session, FileCache expires the entry
	//     so that next session will persist the content. This avoid the potential problem of cache filling up with new entries from a session.
	public class FileCache : AsyncObject
	{
		//
		// Statics
		//
		private static object s_Sync = new Object();
		private const string c_Foldername = "FileCache";
		private const string c_Filename = "Index.xml";
		private const string c_Ringname = "FileCacheRing";	// Distributed message ring name
		private const int c_UpdateMsg = 101;				// Distributed message ID to notify cache update
		private static ReaderWriterLockSlim s_RWLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		private static DMR s_DMR = new DMR(c_Ringname, DMR.eScope.Machine, true);

		// Statics instantiated once per app domain
		private static string s_Folder;						// Full path to cache storage folder
		private static string s_FilePath;					// Full path to index XML file
		private static int s_Threshold;						// Cost threshold in seconds
		private static ConcurrentDictionary<string, FileCacheEntry> s_Cache;


		public FileCache()
		{
			if (s_Cache == null)
			{
				lock (s_Sync)
				{
					// The check is repeated inside the lock so that only one thread loads the
					// index. The change handler is bound once per app domain, to the first
					// instance.
					if (s_Folder == null)
					{
						s_Folder = Path.Combine(Util.SystemFolder, c_Foldername);
						Directory.CreateDirectory(s_Folder);
						s_FilePath = Path.Combine(s_Folder, c_Filename);

						if (File.Exists(s_FilePath))
							Load();
						else
							s_Cache = new ConcurrentDictionary<string, FileCacheEntry>();

						// Monitor cache change
						s_DMR.MessageReceived += this.OnCacheChanged;
					}
				}
			}
		}

		public FileCache(int costThreshold)
			: this()
		{
			// The threshold is static, so setting it affects entries created afterwards by every
			// instance.
			s_Threshold = costThreshold;
		}

		/// <summary>
		/// Get a string representing a file name of a cache entry which has valid content determined by the defined callbacks.
		/// </summary>
		/// <param name="key">
		/// String containing the unique URI of the file to get from cache.
		/// </param>
		/// <param name="retention">
		/// TimeSpan containing the time span to the entry's next expiration (i.e., entry lifetime).
		/// </param>
		/// <param name="verifyMethod">
		/// A delegate to a function that is called to determine if an existing cache entry is valid.
		/// Can be null.
		/// </param>
		/// <param name="updateMethod">
		/// A delegate to a function that is called to update/create cache entry. It is called if the cache entry does not exist,
		/// or if verifyMethod returns false. Must not be null.
		/// </param>
		public string Get(string key, TimeSpan retention, Func<FileCacheEntry, bool> verifyMethod, Action<FileCacheEntry> updateMethod)
		{
			if (string.IsNullOrEmpty(key))
				throw new ArgumentNullException("key");

			object[] args = { key, retention, verifyMethod, updateMethod };
			// When AsyncNeeded, the work is queued and null is returned at once, so the caller
			// gets no file name from this call.
			if (AsyncNeeded)
			{
				Func<object[], object> method = Get;
				Execute(method, args);
				return null;
			}
			else
				return Get(args);
		}

		public void Remove(string key)
		{
			if (string.IsNullOrEmpty(key))
				throw new ArgumentNullException("key");

			object[] args = { key };
			if (AsyncNeeded)
			{
				Func<object[], object> method = Remove;
				Execute(method, args);
			}
			else
				Remove(args);
		}

		public FileCacheEntry Info(string key)
		{
			if (string.IsNullOrEmpty(key))
				throw new ArgumentNullException("key");

			object[] args = { key };
			if (AsyncNeeded)
			{
				Func<object[], object> method = Info;
				Execute(method, args);
				return null;
			}
			else
				return Info(args);
		}

		//
		// instance private methods
		//
		private string Get(object[] args)
		{
			// Unpack arguments
			string key = args[0] as string;
			TimeSpan retention = (TimeSpan)args[1];
			Func<FileCacheEntry, bool> verifyMethod = args[2] as Func<FileCacheEntry, bool>;
			Action<FileCacheEntry> updateMethod = args[3] as Action<FileCacheEntry>;

			FileCacheEntry entry = null;
			try
			{
				s_RWLock.EnterWriteLock();
				entry = GetOrAdd(key, retention, verifyMethod, updateMethod);
				return entry.GetFile();
			}
			catch
			{
				// Remove takes the write lock again, which works because the lock allows
				// recursion. The entry is dropped so the next Get rebuilds it.
				Remove(key);
				throw;
			}
			finally
			{
				// Save runs before the lock is released, so the index on disk matches the cache
				// before other threads continue.
				if (entry != null && entry.Modified)
					Save();
				s_RWLock.ExitWriteLock();
			}
		}

		private object Remove(object[] args)
		{
			string key = args[0] as string;

			try
			{
				s_RWLock.EnterWriteLock();

				FileCacheEntry entry;
				if (s_Cache.TryRemove(key, out entry))
				{
					if (File.Exists(entry.FilePath))
						File.Delete(entry.FilePath);

					Save();
				}
			}
			finally
			{
				s_RWLock.ExitWriteLock();
			}
			return null;
		}

		private FileCacheEntry Info(object[] args)
		{
			string key = args[0] as string;

			try
			{
				s_RWLock.EnterReadLock();
				// An unknown key throws ArgumentException instead of returning null.
				if (!s_Cache.ContainsKey(key))
					throw new ArgumentException("Entry not found");
				return s_Cache[key];
			}
			finally
			{
				s_RWLock.ExitReadLock();
			}
		}

		//
		// Private static functions
		//
		private static void Save()
		{
			// Entries are written in order of expiration. Load relies on this order when it splits
			// off expired entries with TakeWhile and SkipWhile.
			XDocument doc = new XDocument(
				new XDeclaration("1.0", "utf-8", "yes"),
				new XElement(c_Foldername,
					new XAttribute("folder", s_Folder),
					from x in s_Cache.OrderBy(x => x.Value.Expiration)
					select x.Value.ToXML()
				)
			);

			// Record cache file to disk
			File.WriteAllText(s_FilePath, doc.ToString());
			s_DMR.Broadcast(c_UpdateMsg, "update", DMR.eScope.Machine);
		}

		private static void Load()
		{
			//Lazy-remove expired entries; give 10-secs grace for each cache entry
			DateTime dtCutoff = DateTime.UtcNow + new TimeSpan(0, 0, 10);

			string xml = File.ReadAllText(s_FilePath);
			XDocument doc = XDocument.Load(new StringReader(xml));
			var entries = (
				from x in doc.Element(c_Foldername).Elements()
				select new FileCacheEntry(s_Folder, x)
			).ToArray();

			// Entries are stored ordered by expiration
			var expired = entries.TakeWhile(x => x.Expiration < dtCutoff);

			var unexpired = entries.SkipWhile(x => x.Expiration < dtCutoff);

			// ToDictionary throws if the index holds two entries with the same URI.
			s_Cache = new ConcurrentDictionary<string, FileCacheEntry>(
				unexpired.ToDictionary(k => k.URI));

			bool fModified = false;
			// Any expired entry forces a Save, even if its file is already gone. That Save
			// rewrites the index and broadcasts again.
			foreach (var entry in expired)
			{
				fModified = true;
				if (File.Exists(entry.FilePath))
					File.Delete(entry.FilePath);
			}

			if (fModified)
				Save();
		}

		private FileCacheEntry GetOrAdd(string key, TimeSpan lifetime, Func<FileCacheEntry, bool> verifyMethod, Action<FileCacheEntry> updateMethod)
		{
			FileCacheEntry entry = null;
			if (!s_Cache.ContainsKey(key))
			{
				entry = new FileCacheEntry(s_Folder, s_Threshold, key, lifetime, verifyMethod, updateMethod);
				s_Cache.GetOrAdd(key, entry);
				Save();
			}
			else
			{
				// The key is present, so this returns the stored entry. The stored callbacks are
				// then replaced with the caller's.
				entry = s_Cache.GetOrAdd(key, entry);
				entry.VerifyMethod = verifyMethod;
				entry.UpdateMethod = updateMethod;
				if (entry.IsExpired)
				{
					// Lazy-remove if expired
					s_Cache.TryRemove(key, out entry);
					if (File.Exists(entry.FilePath))
						File.Delete(entry.FilePath);
					// The key was just removed, so this call takes the add branch and recurses at
					// most once.
					return GetOrAdd(key, lifetime, verifyMethod, updateMethod);
				}
			}
			return entry;
		}

		private void OnCacheChanged(object sender, EventArgs e)
		{
			try
			{
				// Reloading replaces the in-memory entries with new ones read from the index.
				// Callbacks set on the old entries are therefore lost.
				s_RWLock.EnterWriteLock();
				Load();
			}
			finally
			{
				s_RWLock.ExitWriteLock();
			}
		}
	}
}
