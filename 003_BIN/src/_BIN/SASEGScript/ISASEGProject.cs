/*
 * Dual COM interface for a whole project. It hands out a typed collection for each item kind,
 * ProjectItems for all items, and the project's notes and parameters. Scripts can also run, save,
 * close or mail the project. Unlike the item interfaces, it does not derive from ISASEGItem, so
 * Name has no setter.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
    
	[Guid("696B8513-6900-4AD7-9445-BC2F36A6DEEB")]
	[ComVisible(true)]
	public interface ISASEGProject
	{
		#region Interface ISASEGProject
		ISASEGTasks Tasks { get; }
		ISASEGDataCollection DataCollection { get; }
		ISASEGInformationMapCollection InformationMapCollection { get; }
		ISASEGCubeCollection CubeCollection { get; }
		ISASEGQueryCollection QueryCollection { get; }
		ISASEGCodeCollection CodeCollection { get; }
		ISASEGContainerCollection ContainerCollection { get; }
		ISASEGStoredProcessCollection StoredProcessCollection { get; }
		ISASEGDocumentBuilderCollection DocumentBuilderCollection { get; }
		ISASEGNotes Notes { get; }
		ISASEGProjectItems ProjectItems { get; }
		/// <summary>
		/// Parameters gives the whole list, including PromptForValues; GetParamByName below fetches
		/// a single entry by name.
		/// </summary>
		ISASEGProjectParameterList Parameters { get; }
        
		/// <summary>
		/// Takes the parameter name as a BSTR and returns one ISASEGProjectParameter, so a script
		/// does not need to walk the Parameters list.
		/// </summary>
		ISASEGProjectParameter GetParamByName
			([MarshalAs(UnmanagedType.BStr)] string Name);
		string Path { [return: MarshalAs(UnmanagedType.BStr)] get; }
		/// <summary>
		/// Modified is read-only, so scripts can check it but not reset it.
		/// </summary>
		bool Modified { get; }
		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

		/// <summary>
		/// Close, Run and Save take no arguments. In a dual interface the declaration order fixes
		/// the vtable slots, so reordering these methods breaks early-bound clients.
		/// </summary>
		void Close();
		void Run();
		void Save();
		void SaveAs([MarshalAs(UnmanagedType.BStr)] string fileName);
		/// <summary>
		/// Same mail signature as on ISASEGLog and the other mailable items: the two lists are
		/// SAFEARRAYs of VARIANT, and the other arguments are BSTRs.
		/// </summary>
		void SendMail(
			[MarshalAs(UnmanagedType.BStr)] string  profile,
			[MarshalAs(UnmanagedType.BStr)] string  password,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] toList,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] copyList,
			[MarshalAs(UnmanagedType.BStr)] string  subject,
			[MarshalAs(UnmanagedType.BStr)] string  text);

		#endregion // Interface ISASEGProject
		}
	}
