/*
 * Static lookup helpers that use fixed StringDictionary tables to translate between public type
 * names, model class names, collection names and file extensions. They also do placeholder
 * substitution in a StringBuilder and a membership test on values.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace GARRETRA.EC.Directory
{
	namespace Model
	{
		static partial class Util
		{
			#region Helpers
			/// <summary>
			/// StringDictionary stores keys in lower case, so lookups in these tables ignore case:
			/// "report.bi" finds "BIReport".
			/// </summary>
			private static StringDictionary s_TypeMap =
				new StringDictionary {
					{"Folder", "OMFolder"},
					{"Table", "OMDataset"},
					{"Report", "Report"},
					{"Report.BI", "BIReport"},
					{"StoredProcess", "StoredProcess"},
					{"Project.EG", "EGProject"},
					{"InformationMap", "InformationMap"},
					{"Cube", "OMCube"},
					{"Dashboard", "Dashboard"},
					{"Indicator", "Indicator"}
				};
			private static StringDictionary s_CollectionMap =
				new StringDictionary {
					{"StoredProcess", "StoredProcesses"},
					{"Library", "Libraries"},
					{"OMLibrary", "OMLibraries"},
					{"Identity", "Identities"}
				};
			private static StringDictionary s_ExtMap =
				new StringDictionary {
					{"SRX", "Report"},
					{"EGP", "Project.EG"},
					{"IDX", "Indicator"},
					{"DCX", "Dashboard" },
					{"STM", "StMReport" },
					{"", "Folder"}
				};
			#endregion

			#region API
			/// <summary>
			/// Throws ArgumentException for any public type not in the table, such as "Library".
			/// </summary>
			internal static string PublicTypeToClassName(string publicType)
			{
				if (!s_TypeMap.ContainsKey(publicType))
				{
					throw new ArgumentException("Invalid PublicType");
				}
				return (s_TypeMap[publicType]);
			}
			/// <summary>
			/// Irregular plurals come from the table and all others just get an "s", so "Folder"
			/// gives "Folders" and "Library" gives "Libraries".
			/// </summary>
			internal static string ClassNameToCollectionName(string className)
			{
				if (!s_CollectionMap.ContainsKey(className))
				{
					return (className + "s");
				}
				return (s_CollectionMap[className]);
			}
			internal static string ExtToPublicType(string ext)
			{
				// Upper-cases the extension and strips leading and trailing dots, so ".srx"
				// becomes "SRX" and maps to "Report"; an empty or dots-only extension maps to
				// "Folder".
				ext = ext.ToUpperInvariant().Trim(new char[]{'.'});
				if (!s_ExtMap.ContainsKey(ext))
				{
					throw new ArgumentException("Unknown extension mapping");
				}
				return (s_ExtMap[ext]);
			}
			/// <summary>
			/// Replaces all-lower-case and all-upper-case placeholders in place and returns the
			/// same builder; mixed-case forms such as "&lt;ServerUser&gt;" are left unchanged.
			/// </summary>
			internal static StringBuilder WildcardSubstitute(StringBuilder target,
				string serverUser, string serverPassword,
				string libraryUser, string libraryPassword)
			{
				target.Replace("<serveruser>", serverUser);
				target.Replace("<serverpassword>", serverPassword);
				target.Replace("<libraryuser>", libraryUser);
				target.Replace("<librarypassword>", libraryPassword);

				target.Replace("<SERVERUSER>", serverUser);
				target.Replace("<SERVERPASSWORD>", serverPassword);
				target.Replace("<LIBRARYUSER>", libraryUser);
				target.Replace("<LIBRARYPASSWORD>", libraryPassword);

				return (target);
			}
			/// <summary>
			/// Compares by ToString, not by Equals, and throws if an item is not of arg's type
			/// before a match is found; IsOneOf(3, 1, 3) checks 1 and then returns true at 3.
			/// </summary>
			internal static bool IsOneOf(object arg, params object[] list)
			{
				bool isMatch;

				if (arg == null)
				{
					throw new ArgumentNullException("arg");
				}
				if (list == null)
				{
					throw new ArgumentNullException("list");
				}

				Type t = arg.GetType();
				foreach (object item in list)
				{
					if (!t.IsInstanceOfType(item))
					{
						throw new ArgumentException("Type mismatch between argument and list");
					}
					if (arg.ToString() == item.ToString())
					{
						isMatch = true;
						return (isMatch);
					}
				}
				return (false);
			}
			#endregion
		}
	}
}
