using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

namespace GARRETRA.EC.Utilities.RMP {

/// <summary>Dynamically loads RMP src assemblies and types.</summary>
public static class TypeLoader {

	static private List<Assembly> s_Assemblies = new List<Assembly>();
	static private Dictionary<string, Type> s_Types = 
		new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

	static ReaderWriterLockSlim s_ALock = new ReaderWriterLockSlim();
	static ReaderWriterLockSlim s_TLock = new ReaderWriterLockSlim();

	/// <summary>Loads the EC.* assemblies.</summary>
	/// <param name="path">The path where the assemblies are loaded from.</param>
	public static void Load(string path) {

		// Load EC.* assemblies into the system database
		string[] assemblyPath = Directory.GetFiles(path, "EC*.dll");
		try {
			s_ALock.EnterWriteLock();

			foreach (string file in assemblyPath)
				s_Assemblies.Add(Assembly.LoadFrom(file));
		}
		finally {
			s_ALock.ExitWriteLock();
		}
	}

	/// <summary>Gets the specified type.</summary>
	/// <param name="name">The fully-qualified type name, eg: System.Windows.Forms.Form.</param>
	/// <returns>A Type instance describing the required type.</returns>
	public static Type GetType(string name) {

		if (String.IsNullOrEmpty(name))
			throw new ArgumentNullException("name");

		try {	// check the cache
			s_TLock.EnterReadLock();
			if (s_Types.ContainsKey(name))
				return s_Types[name];
		}
		finally {
			s_TLock.ExitReadLock();
		}

		// Search the RMP
		Type type = SearchAssembly(name, ReflectionHelpers.GetAssembly(typeof(TypeLoader)));
		if (type != null)
			return type;

		// Search the calling assembly
		type = SearchAssembly(name, Assembly.GetCallingAssembly());
		if (type != null)
			return type;

		// Search registered EC.* assemblies
		type = SearchAssemblies(name);
		if (type != null)
			return type;

		// Search the entire appdomain
		type = SearchDomain(name);
		return type;
	}

	/// <summary>Searches the assemblies registered with the loader.</summary>
	/// <param name="name">The type name.</param>
	/// <returns>The requested Type or null if not found.</returns>
	static private Type SearchAssemblies(string name) {

		try {
			s_ALock.EnterReadLock();
			foreach (Assembly assembly in s_Assemblies) {
				Type type = SearchAssembly(name, assembly);
				if (type != null) return type;
			}
		}
		finally {
			s_ALock.ExitReadLock();
		}

		return null;

	}

	/// <summary>Searches the specified assembly.</summary>
	/// <param name="name">The type name.</param>
	/// <returns>The requested Type or null if not found.</returns>
	static private Type SearchAssembly(string name, Assembly assembly)  {

		Type type = ReflectionHelpers.GetType(assembly, name, false);
		if (type != null) {
			try  { // Add to cache
				s_TLock.EnterWriteLock();
				if (!s_Types.ContainsKey(name))
					s_Types[name] = type;
			}
			finally {
				s_TLock.ExitWriteLock();
			}
		}
		return type;
	}

	/// <summary>Searches the entire appdomain.</summary>
	/// <param name="name">The type name.</param>
	/// <returns>The requested Type or null if not found.</returns>
	static private Type SearchDomain(string name) {

		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {

			Type type = SearchAssembly(name, assembly);
			if (type != null) return type;
		}

		return null;
	}

}
}
