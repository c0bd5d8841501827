using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using com.garretra.prompts;
using com.garretra.prompts.definitions;
using com.garretra.prompts.groups;
using PromptGroup = com.garretra.prompts.groups.PromptGroup;
using log4net;
using GARRETRA.ParameterPrompting.Model;
using GARRETRA.EG.Application;
using GARRETRA.EG.PromptDisplaying;
using GARRETRA.EG.Commands;
using GARRETRA.EG.Controls.StyleEditor;
using GARRETRA.EG.DataAccess.Credentials;
using GARRETRA.EG.DataAccess.DataModel;
using GARRETRA.EG.ErrorHandling;
using GARRETRA.EG.Library;
using GARRETRA.EG.Options;
using GARRETRA.EG.Scripting.QueryModel;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EG.Utilities;
//for events
using GARRETRA.EG.JobManagement;
//for EG ProjectElement definitions
using po = GARRETRA.EG.ProjectElements;
using GARRETRA.EG.ProjectElements;
using GARRETRA.EG.ProjectElements.Definitions;
using GARRETRA.Shared.AddIns.Management;
using GARRETRA.Shared.FileSelectionDialogs.Utilities;
using GARRETRA.Shared.PromptPanels;
using GARRETRA.Shared.Parameters;
using GARRETRA.Shared.Interfaces;
using GARRETRA.Shared.Exceptions;

namespace GARRETRA.EG.Scripting
{
    // ISASEGApplication Interface Wrapper
    [GuidAttribute("CE06D62F-C9A1-4889-8243-03179A035B17")]
    [ComVisible(true)]
    public interface ISASEGApplication
    {

        /// <summary>
        /// Returns an ISASEGProject object that represents a project whose index is Index. 
        /// If Open has not been called on the current GARRETRA EG instance, 
        /// an exception is raised.
        /// Example:	oApp.Project.Code.Count
        /// </summary>
        ISASEGProject Project
        { get; }
        /// <summary>
        /// Retrieves the version number for the current GARRETRA EG instance.
        /// </summary>
		string Version
		{ get; } 
		/// <summary>
		/// Retrieves the name for the current GARRETRA EG instance.
		/// </summary>
        string Name
        { get; }

        /// <summary>
        /// Gets or sets the default option to generate HTML in the current profile.
        /// </summary>
		bool GenHTML
		{ get; set; }
		/// <summary>
        /// Gets or sets the default option to generate RTF files
        /// in the current profile.
		/// </summary>
        bool GenRTF
		{ get; set; }
		/// <summary>
        ///  Gets or sets the default option to generate PDF files
        /// in the current profile.
		/// </summary>
        bool GenPDF
		{ get; set; }
		/// <summary>
        /// Gets or sets the default option to generate a GARRETRA data set
        /// in the current profile.
		/// </summary>
        bool GenListing
		{ get; set; }
		/// <summary>
        ///  Gets or sets the default option to generate a GARRETRA report
        /// in the current profile.
		/// </summary>
        bool GenGarretraReport
        { get; set; }

		/// <summary>
        ///  Gets or sets the default graph image format
		/// in the current profile.
		/// </summary>
		string GraphImageFormat
		{ get; set; }
        /// <summary>
        /// Gets or sets the default claus that is appended after the every GARRETRA task
        /// in the current profile.
        /// </summary>
        string TaskDefaultFootnote
        { get; set; }
        /// <summary>
        ///  Gets or sets the default option to use PROC SQL for every task 
        /// that sorts data in the current profile.
        /// </summary>
        bool TaskUseProcSQLForSort
        { get; set; }
        /// <summary>
        ///  Gets or sets the default option to automatically add customer code
        /// to run before every GARRETRA task in the current profile.
        /// </summary>
        bool TaskCustomCodeBefore
        { get; set; }
        /// <summary>
        ///  Gets or sets the default option to automatically add customer code
        /// to run after every GARRETRA task in the current profile.
        /// </summary>
        bool TaskCustomCodeAfter
        { get; set; }
        /// <summary>
        ///  Gets or sets the default option to automatically add customer code
        /// to run before every GARRETRA program in the current profile.
        /// </summary>
        bool CodeCustomCodeBefore
        { get; set; }
        /// <summary>
        ///  Gets or sets the default option to automatically add customer code
        /// to run after every GARRETRA program in the current profile.
        /// </summary>
        bool CodeCustomCodeAfter
        { get; set; }
        /// <summary>
        ///  Gets or sets the "Always prompt for credentials" option in the current profile
        /// </summary>
        bool PromptForCredentials
        { get; set; }
        /// <summary>
        ///  Gets or sets the "Always execute this flow at start of project" option in the current profile
        /// </summary>
        bool RunAutoexecFlow
        { get; set; }

        /// <summary>
        ///  Gets or sets the query output option for a query
        /// </summary>
        string QueryOutputTableType
        { get; set; }


        /// <summary>
        ///  Gets or sets the ODS PDF style for results
        /// </summary>
        string PDFODSStyle
        { get; set; }
        /// <summary>
        ///  Gets or sets the ODS RTF style for results
        /// </summary>        
        string RTFODSStyle
        { get; set; }
        /// <summary>
        ///  Gets or sets the ODS HTML style for results
        /// </summary>
        string HTMLODSStyle
        { get; set; }
        /// <summary>
        ///  Gets or sets the Garretra report style for results
        /// </summary>
        string GarretraReportStyle
        { get; set; }

        /// <summary>
        /// PUBLIC METHODS BELOW
        /// </summary>

        /// <summary>
		/// Opens a stand-alone project (.egp) file. 
		/// </summary>
        /// <param name="fileName">The fully qualified project file.</param>
        /// <param name="password">The optional password, which is used for files encrypted on the client.</param>
		/// <returns>Project The project that was opened, or NULL.</returns>
        ISASEGProject Open(string fileName, [Optional] string password);        /// <summary>
		/// Creates a new copy of GARRETRA Enterprise Guide using a new workspace. 
		/// Only valid and accessible when GARRETRA Enterprise Guide is automated as an EXE server.
		/// In this case, if no GARRETRA Enterprise Guide instance is available, one is launched. 
		/// Otherwise, the Application object property returned is a new copy of GARRETRA EG using a new 
		/// workspace. This call is not supported when GARRETRA EG is automated using an in-process server.
		/// </summary>
        /// <returns>Project A reference to a new ISASEGApplication object.</returns>
        ISASEGProject New();
        /// <summary>
		/// Exits GARRETRA Enterprise Guide and all session processes.
		/// Closes any open projects with these options:
		///  -The automation client is notified to close all outstanding objects now.
		///	-GARRETRA EG automation server is notified that all objects are closed now.
		///	-GARRETRA EG force closes any outstanding processes (that is, warning for
		///	pending code submission and so on will not be displayed).
		///	-If this is the last GARRETRA EG client to close GARRETRA EG and the user prompting 
		///	option is set for closing/exiting GARRETRA EG, the GARRETRA EG Close/Exit dialog box may appear.
		///	If the user cancels out of the Exit dialog box, the Close method returns with an error.
		///  If the automation interface on GARRETRA EG is automated as an in-process server 
		///  (that is, DLL), the server is still loaded into the automation client's 
		///  process and calls to GARRETRA EG after the close will fail. 
		///  If the interface is automated as an out-of-process server (that is, EXE), 
		///  the server process does exit.
		/// </summary>
		void Quit();
        /// <summary>
        /// Changes the default profile, given a profile name
        /// </summary>
        /// <param name="profileName">the name of the profile to be changed to</param>
        void SetActiveProfile(string profileName);
        /// <summary>
        /// returns a collection of profiles currently available on the eg client that are not user specific
        /// </summary>
        /// <returns></returns>
        ISASEGProfiles Profiles();
    }

    // ISASEGCode Interface Wrapper
    [GuidAttribute("282890EE-89F6-41F2-9BD6-2D5B6AF3B589")]
	[ComVisible(true)]
	public interface ISASEGCode : ISASEGItem
	{
		/// <summary>
        /// Name of code element. If program has not been saved, code element 
        /// name may be omitted. When directing output from an existing GARRETRA program, 
        /// the code element name is set to the program's name.
		/// </summary>
		string Name 
		{
			get;
			set;
		}

		/// <summary>
        /// Returns constant indicating the object type. For a code element, type
		/// is egCode (=code) See constants for element types
		/// </summary>
		int Type
		{ get; }

		/// <summary>
        /// Returns a notes collection.
		/// </summary>
		ISASEGNotes Notes
		{ get; }

		/// <summary>
        /// Returns results collection.
		/// </summary>
		ISASEGResults Results
		{ get; }

		/// <summary>
        /// Returns a OutputDataset collection.
		/// </summary>
		ISASEGOutputDatasets OutputDatasets
		{ get; }

		/// <summary>
        /// Returns log object.
		/// </summary>
		ISASEGLog Log
		{ get; }

		/// <summary>
        /// Returns a task code object.
		/// </summary>
		ISASEGTaskCode TaskCode
		{ get; }

		/// <summary>
        /// Name of GARRETRA server.
		/// </summary>
		string Server
		{
			get; 
			set;
		}

		/// <summary>
        /// Contains the code text.
		/// </summary>
		string Text 
		{
			get;
			set;
		}

		/// <summary>
        /// Specifies whether to use application (global) options for the following
        /// options: GenHMTL, GenRTF, GenPDF, GenListing, GenGarretraReport, GraphImageFormat,
        /// PDFODStyle, RTFODStyle, HTMLODSStyle, GarretraReportStyle
		/// </summary>
		bool UseApplicationOptions
		{
			get;
			set;
		}

		/// <summary>
        /// Specifies whether to use specified ODS HTML style for results.
		/// </summary>
		bool GenHTML
		{ get; set; }

		/// <summary>
        /// Specifies whether to use specified ODS RTF style for results.
		/// </summary>
		bool GenRTF
		{ get; set; }

		/// <summary>
        /// Specifies whether to use specified ODS PDF style for results.
		/// </summary>
		bool GenPDF
		{ get; set; }

		/// <summary>
        /// Specifies whether to generate GARRETRA output data files.
		/// </summary>
		bool GenListing
		{ get; set; }

        /// <summary>
        /// Specifies whether to use specified GARRETRA report style for results.
        /// </summary>
        bool GenGarretraReport
        { get; set; }

		/// <summary>
        /// Format to use for graph images.
        /// </summary>
        string GraphImageFormat
        { get; set; }

		/// <summary>
        /// ODS PDF style used by each GARRETRA program within the stored process.
		/// </summary>
		string PDFODSStyle 
		{ get; set; }

		/// <summary>
        /// ODS RTF style used by each GARRETRA program within the stored process.
		/// </summary>
		string RTFODSStyle 
		{ get; set; }

		/// <summary>
        /// ODS HTML style used by each GARRETRA program within the stored process.
		/// </summary>
		string HTMLODSStyle 
		{ get; set; }

		/// <summary>
        /// GARRETRA report style used by each GARRETRA program within the stored process.
		/// </summary>
		string GarretraReportStyle
		{ get; set; }

        /// <summary>
        /// Returns publish actions object.
        /// </summary>
        ISASEGPublishActions PublishActions
        { get; }

		/// <summary>
		/// Runs the code.
		/// </summary>
		void Run();

		/// <summary>
		/// Saves code. If no extension is provided, SASEG assumes the file is .garretra.
		/// </summary>
		/// <param name="fileName">(fully qualified path)</param>
		void SaveAs(string fileName);

        /// <summary>
        /// Sends a mail of a specific garretra.eg item
        /// </summary>
        /// <param name="profile">A profile for outgoing mail</param>
        /// <param name="password">The password used for the profile</param>
        /// <param name="toList">A list of email addresses to send the mail to delimited by ;</param>
        /// <param name="copyList">A list of email addresses to be copied to delimited by ;</param>
        /// <param name="subject">The subject for the email</param>
        /// <param name="text">The contents of the email</param>
        /// <returns></returns>
        void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text);

	}

    // ISASEGCodeCollection Interface Wrapper
    [GuidAttribute("452F646C-48E7-4EF4-9F02-6D50502C2615")]
	[ComVisible(true)]
	public interface ISASEGCodeCollection : IEnumerable
	{
		/// <summary>
        /// Returns an enumerator compatible with the Visual Basic For Each statement. Use of this property forces an implicit 
        /// query to be executed.
		/// </summary>
		[DispId(-4)]
		new IEnumerator GetEnumerator();

		/// <summary>
        /// Returns the number of member objects of the Codes collection.
		/// </summary>
		/// <returns></returns>
		[DispId(1)]
		int Count {get;}

		/// <summary>
        /// Returns a code object whose index is lIndex.
		/// </summary>
		/// <param name="lIndex"></param>
		/// <returns></returns>
		[DispId(0)]
		ISASEGCode this[object lIndex] {get;}

		/// <summary>
        /// Returns a new code object.
		/// </summary>
		/// <returns></returns>
		[DispId(3)]
		ISASEGCode Add();
	}

    // ISASEGContainer Interface Wrapper
    [GuidAttribute("DE43FA24-6235-48AC-A1FA-90AE57B04FE1")]
	[ComVisible(true)]
    public interface ISASEGContainer : ISASEGItem
	{
		/// <summary>
        /// Name of container element.
		/// </summary>
		string Name
		{ get; set; }

		/// <summary>
        /// Returns constant indicating the object type. For a container 
        /// element, type is egContainer (=28) See constants for element types 
		/// </summary>
		int Type
		{ get; }

		/// <summary>
        /// Returns the Items collection.
		/// </summary>
        ISASEGProjectItems Items
		{ get; }

		/// <summary>
        /// Returns the Notes collection.
		/// </summary>
		ISASEGNotes Notes
		{ get; }

        /// <summary>
        /// Returns the type of container.
        /// egContainerTypeProcessFlow       = 0
        /// egContainerTypePublish           = 1
        /// egContainerTypeDocument          = 2
        /// egContainerTypeReport            = 3
        /// egContainerTypeSchedule          = 4
        /// egContainerTypeOrderList         = 5
        /// </summary>
        int ContainerType
        { get; }

        /// <summary>
		/// Runs the container
		/// </summary>
		void Run();

	}

    [GuidAttribute("53AB671D-2482-41FD-853E-A3A8208D4C2D")]
    [ComVisible(true)]
    public enum ContainerType
    {
        /// <summary>
        /// ContainerTypeProcessFlow
        /// </summary>
        ContainerTypeProcessFlow = 0,
        /// <summary>
        /// ContainerTypePublish
        /// </summary>
        ContainerTypePublish = 1,
        /// <summary>
        /// ContainerTypeDocument
        /// </summary>
        ContainerTypeDocument = 2,
        /// <summary>
        /// ContainerTypeReport
        /// </summary>
        ContainerTypeReport = 3,
        /// <summary>
        /// ContainerTypeSchedule
        /// </summary>
        ContainerTypeSchedule = 4,
        /// <summary>
        /// ContainerTypeOrderList
        /// </summary>
        ContainerTypeOrderList = 5
    }

    // ISASEGContainerCollection Interface Wrapper
    [GuidAttribute("A1D41BE1-B1CF-4640-B084-499B85CC2ECB")]
	[ComVisible(true)]
	public interface ISASEGContainerCollection : IEnumerable
	{
		/// <summary>
        /// Returns an enumerator compatible with the Visual Basic For Each statement. Use of this property forces an implicit 
        /// query to be executed.
		/// </summary>
		[DispId(-4)]
		new IEnumerator GetEnumerator();

		/// <summary>
        /// Returns the number of member objects of the Containers collection.
		/// </summary>
		/// <returns></returns>
		[DispId(1)]
		int Count {get;}

		/// <summary>
        /// Returns a container object from the Container collection using a zero-based index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		[DispId(0)]
		ISASEGContainer this[object index] {get;}
	}

    // ISASEGCube Interface Wrapper
    [GuidAttribute("3B475178-A1EF-42FB-B522-C88250E73AAC")]
	[ComVisible(true)]
	public interface ISASEGCube : ISASEGItem
	{
		/// <summary>
        /// Name of cube element.
		/// </summary>
		string Name
		{ get; set; }

		/// <summary>
        /// Returns constant indicating the object type. For a cube, type
		/// is egCube )=cubeslice). See constants for element types.
		/// </summary>
		int Type
		{ get; }

		/// <summary>
        /// Returns the Notes collection.
		/// </summary>
		ISASEGNotes Notes
		{ get; }

		/// <summary>
        /// Returns the CubeSlices collection.
		/// </summary>
		ISASEGCubeSliceCollection CubeSliceCollection
		{ get; }

		/// <summary>
        /// Returns the CubeDetails collection.
		/// </summary>
		ISASEGCubeDetailCollection CubeDetailCollection
		{ get; }

		/// <summary>
        /// Returns the context (name) of the server on which the cube is located.
		/// </summary>
		string Server
		{ get; }
	}

    // ISASEGCubeCollection Interface Wrapper
    [GuidAttribute("FD45C58C-44E9-44EF-B4FF-8C7229E514CB")]
	[ComVisible(true)]
	public interface ISASEGCubeCollection : IEnumerable
	{
		/// <summary>
        /// Returns an enumerator compatible with the Visual Basic For Each statement. Use of this property forces an implicit 
        /// query to be executed.
		/// </summary>
		[DispId(-4)]
		new IEnumerator GetEnumerator();

		/// <summary>
        /// Returns the number of member objects of the Cubes collection.
		/// </summary>
		/// <returns></returns>
		[DispId(1)]
		int Count {get;}

		/// <summary>
        /// Returns a cube object from the Cubes collection using a zero-based index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		[DispId(0)]
		ISASEGCube this[object index] {get;}
	}

    // ISASEGCubeDetail Interface Wrapper
    [GuidAttribute("B3ED669A-EF5D-4F98-AD65-EDFA7A771C27")]
	[ComVisible(true)]
	public interface ISASEGCubeDetail : ISASEGItem
	{
		/// <summary>
        /// Name of cube detail.
		/// </summary>
		string Name
		{ get; set; }

		/// <summary>
        /// Returns constant indicating the object type. For a cube detail, 
        /// type is egCubeDetail ( = 22). See constants for element types. 
		/// </summary>
		int Type
		{ get; }

		/// <summary>
        /// Returns the notes collection.
		/// </summary>
		ISASEGNotes Notes
		{ get; }

		/// <summary>
        /// Returns task collection.
		/// </summary>
		ISASEGTasks Tasks
		{ get; }

		/// <summary>
        /// Returns the context (name) of the server on which the cube detail is located.
		/// </summary>
		string Server
		{ get; }

        /// <summary>
        /// Provides access to this container's publish actions.
        /// </summary>
        ISASEGPublishActions PublishActions
        { get; }
		
		/// <summary>
        /// Returns an MDX generated for the cube detail object.
		/// </summary>
		string MDX
		{ get; }

		/// <summary>
        /// Saves data as an ODS file type: RTF, HTML, DOC, XLS, XML, or PDF.
		/// </summary>
		/// <param name="fileName">(fs: fully qualified file name with extension)</param>
		void SaveAs(string fileName);

        /// <summary>
        /// Sends a mail of a specific garretra.eg item
        /// </summary>
        /// <param name="profile">A profile for outgoing mail</param>
        /// <param name="password">The password used for the profile</param>
        /// <param name="toList">A list of email addresses to send the mail to delimited by ;</param>
        /// <param name="copyList">A list of email addresses to be copied to delimited by ;</param>
        /// <param name="subject">The subject for the email</param>
        /// <param name="text">The contents of the email</param>
        /// <returns></returns>
        void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text);

	}

    // ISASEGCubeDetailCollection Interface Wrapper
    [GuidAttribute("BC1BEF78-0264-4709-84B2-4A22301A33DB")]
	[ComVisible(true)]
	public interface ISASEGCubeDetailCollection : IEnumerable
	{
		/// <summary>
        /// Returns an enumerator compatible with the Visual Basic For Each statement. Use of this property forces an implicit 
        /// query to be executed.
		/// </summary>
		[DispId(-4)]
		new IEnumerator GetEnumerator();

		/// <summary>
        /// Returns the number of member objects of the CubeDetail collection.
		/// </summary>
		/// <returns></returns>
		[DispId(1)]
		int Count {get;}

		/// <summary>
        /// Returns a cube slice object from the CubeDetails collection using a zero-based index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		[DispId(0)]
		ISASEGCubeDetail this[object index] {get;}
	}

    // ISASEGCubeSlice Interface Wrapper
    [GuidAttribute("5B8830C5-246C-430D-8BD7-FED896375D1B")]
	[ComVisible(true)]
	public interface ISASEGCubeSlice : ISASEGItem
	{
		/// <summary>
        /// Name of cube slice.
		/// </summary>
		string Name
		{ get; set; }

		/// <summary>
        /// Returns constant indicating the object type. For a cube slice type
		/// is egCubeSlice(= 21). See constants for element types. 
		/// </summary>
		int Type
		{ get; }

		/// <summary>
        /// Returns the notes collection.
		/// </summary>
		ISASEGNotes Notes
		{ get; }

		/// <summary>
        /// Returns task collection.
		/// </summary>
		ISASEGTasks Tasks
		{ get; }

		/// <summary>
        /// Returns the context (name) of the server on which the cube slice is located.
		/// </summary>
		string Server
		{ get; }

        /// <summary>
        /// Provides access to this container's publish actions.
        /// </summary>
        ISASEGPublishActions PublishActions
        { get; }

		/// <summary>
        /// Returns the MDX generated for the cube slice object.
		/// </summary>
		string MDX
		{ get; }

		/// <summary>
        /// Saves data as an ODS file type: RTF, HTML, DOC, XLS, XML, or PDF.
		/// </summary>
		/// <param name="fileName">(fs: fully qualified file name with extension)</param>
		void SaveAs(string fileName);

        /// <summary>
        /// Sends a mail of a specific garretra.eg item
        /// </summary>
        /// <param name="profile">A profile for outgoing mail</param>
        /// <param name="password">The password used for the profile</param>
        /// <param name="toList">A list of email addresses to send the mail to delimited by ;</param>
        /// <param name="copyList">A list of email addresses to be copied to delimited by ;</param>
        /// <param name="subject">The subject for the email</param>
        /// <param name="text">The contents of the email</param>
        /// <returns></returns>
        void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text);

	}

    // ISASEGCubeSliceCollection Interface Wrapper
    [GuidAttribute("2C1CA467-03AD-4F61-822C-436CC5C3CCCF")]
	[ComVisible(true)]
	public interface ISASEGCubeSliceCollection : IEnumerable
	{
		/// <summary>
        /// Returns an enumerator compatible with the Visual Basic For Each statement. Use of this property forces an implicit 
        /// query to be executed.
		/// </summary>
		[DispId(-4)]
		new IEnumerator GetEnumerator();

		/// <summary>
        /// Returns the number of member objects of the CubeSlices collection.
		/// </summary>
		/// <returns></returns>
		[DispId(1)]
		int Count {get;}

		/// <summary>
        /// Returns a cube slice object from the CubeSlices collection using a zero-based index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		[DispId(0)]
		ISASEGCubeSlice this[object index] {get;}
	}

    // ISASEGData Interface Wrapper
    [GuidAttribute("E2CE3E7A-7177-43D0-871F-1238A57E726A")]
	[ComVisible(true)]
	public interface ISASEGData : ISASEGItem
	{
		/// <summary>
		/// Name attribute.
		/// </summary>
		string Name 
		{
			get;
			set;
			
		}

		/// <summary>
		/// Returns the Type Attribute.
		/// </summary>
		int Type
		{ get; }

		/// <summary>
		/// returns the Notes collection.
		/// </summary>
		ISASEGNotes Notes
		{ get; }

		/// <summary>
		/// Returns the task collection.
		/// </summary>
		ISASEGTasks Tasks
		{ get; }

		/// <summary>
		/// Returns the context (name) of the server on which the data is located.
		/// </summary>
		string Server
		{ get; }

		/// <summary>
		/// Returns the absolute path to the data file. 
		/// </summary>
		string FileName
		{ get; }

        /// <summary>
        /// Provides access to this container's publish actions.
        /// </summary>
        ISASEGPublishActions PublishActions
        { get; }

        /// <summary>
        /// Sets the encryption password for the data file
        /// </summary>
        string Password
        { set; }

		/// <summary>
        /// Export the dataset to a specified file name.
		/// </summary>
		/// <param name="fileName">(fully qualified filename(with file extension)</param>
		void SaveAs(string fileName);				

		/// <summary>
        /// Saves a dataset as a GARRETRA2.0 file.
		/// </summary>
		/// <param name="server"></param>
		/// <param name="libref"></param>
		/// <param name="member"></param>
		void SaveAsDataset(string server, string libref, string member);

        /// <summary>
        /// Sends a mail of a specific garretra.eg item
        /// </summary>
        /// <param name="profile">A profile for outgoing mail</param>
        /// <param name="password">The password used for the profile</param>
        /// <param name="toList">A list of email addresses to send the mail to delimited by ;</param>
        /// <param name="copyList">A list of email addresses to be copied to delimited by ;</param>
        /// <param name="subject">The subject for the email</param>
        /// <param name="text">The contents of the email</param>
        /// <returns></returns>
        void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text);
	}

    // ISASEGDataCollection Interface Wrapper
    [GuidAttribute("6005D5F0-B8B2-453B-A28F-47BF924BF544")]
	[ComVisible(true)]
	public interface ISASEGDataCollection : IEnumerable
	{
		/// <summary>
        /// Returns an enumerator compatible with the Visual Basic For Each statement. Use of this property forces an implicit 
        /// query to be executed.
		/// </summary>
		[DispId(-4)]
		new IEnumerator GetEnumerator();

		/// <summary>
        /// Returns the number of member objects in the Data collection. 
		/// </summary>
		/// <returns></returns>
		[DispId(1)]
		int Count {get;}
		
		/// <summary>
        /// Returns the Data object specified in the Data collection using a zero-based
        /// index.
		/// </summary>
		/// <param name="lIndex"></param>
		/// <returns></returns>
		[DispId(0)]
		ISASEGData this[object lIndex] {get;}
	}

    // ISASEGDocumentBuilder Interface Wrapper
    [GuidAttribute("1B54A249-DDBA-418C-BDD1-B7B4665FD1D1")]
	[ComVisible(true)]
	public interface ISASEGDocumentBuilder : ISASEGItem
	{
		/// <summary>
        /// Name of document.
		/// </summary>
		string Name
		{ get; set; }

		/// <summary>
        /// Returns constant indicating the object type. For a document, type
		/// is egDocument (= 25). See constants for element types.
		/// </summary>
		int Type
		{ get; }

		/// <summary>
        /// Name of the ODS style associated with the document.
		/// </summary>
		string Style
		{ get; set; }

		/// <summary>
        /// Returns notes object.
		/// </summary>
		ISASEGNotes Notes
		{ get; }
			
		/// <summary>
        /// Returns container execution actions object.
		/// </summary>
		ISASEGPublishActions PublishActions
		{ get; }

		/// <summary>
        /// Saves document.
		/// </summary>
		/// <param name="fileName">fs (fully qualified path to file name with extension)</param>
		void SaveAs(string fileName);

        /// <summary>
        /// Sends a mail of a specific garretra.eg item
        /// </summary>
        /// <param name="profile">A profile for outgoing mail</param>
        /// <param name="password">The password used for the profile</param>
        /// <param name="toList">A list of email addresses to send the mail to delimited by ;</param>
        /// <param name="copyList">A list of email addresses to be copied to delimited by ;</param>
        /// <param name="subject">The subject for the email</param>
        /// <param name="text">The contents of the email</param>
        /// <returns></returns>
        void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text);

	}

    // ISASEGDocumentBuilderCollection Interface Wrapper
    [GuidAttribute("5FDCC492-5901-4213-AF10-523661B76F00")]
	[ComVisible(true)]
	public interface ISASEGDocumentBuilderCollection : IEnumerable
	{
		/// <summary>
        /// Returns an enumerator compatible with the Visual Basic For Each statement. Use of this property forces an implicit 
        /// query to be executed.
		/// </summary>
		[DispId(-4)]
		new IEnumerator GetEnumerator();
		
		/// <summary>
        /// Returns the number of member objects of the Documentbuilders collection.
		/// </summary>
		/// <returns></returns>
		[DispId(1)]
		int Count {get;}

		/// <summary>
        /// Returns a document object whose index is lIndex.
		/// </summary>
		/// <param name="lIndex"></param>
		/// <returns></returns>
		[DispId(0)]
		ISASEGDocumentBuilder this[object lIndex] {get;}
	}
    // ISASEGFile Interface Wrapper
    [GuidAttribute("6ED2AAEB-FEA0-4994-87F6-0212DF666E74")]
	[ComVisible(true)]
	public interface ISASEGFile : ISASEGItem
	{
		/// <summary>
		/// Name of file.
		/// </summary>
		string Name
		{ get; set; }
			
		/// <summary>
        /// Returns constant indicating the object type. For a file element, type
		/// is egFile = 6). See constants for element types. 
		/// </summary>
		int Type
		{ get; }

		/// <summary>
        /// Returns a notes collection.
		/// </summary>
		ISASEGNotes Notes
		{ get; }
			
		/// <summary>
        /// Returns a task collection.
		/// </summary>
		ISASEGTasks Tasks
		{ get; }

		/// <summary>
        /// Returns the context (name) of the server on which the file is located.
		/// </summary>
		string Server
		{ get; }

		/// <summary>
        /// Returns the absolute file name (including directory and file extension) for the file.
		/// Writeable when object is queried or created.
		/// </summary>
		/// <returns></returns>
		string FileName
		{ get; }

        /// <summary>
        /// Provides access to this container's publish actions.
        /// </summary>
        ISASEGPublishActions PublishActions
        { get; }

        /// <summary>
        /// Sends a mail of a specific garretra.eg item
        /// </summary>
        /// <param name="profile">A profile for outgoing mail</param>
        /// <param name="password">The password used for the profile</param>
        /// <param name="toList">A list of email addresses to send the mail to delimited by ;</param>
        /// <param name="copyList">A list of email addresses to be copied to delimited by ;</param>
        /// <param name="subject">The subject for the email</param>
        /// <param name="text">The contents of the email</param>
        /// <returns></returns>
        void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text);
	}

    // Report element wrapper
    [ProgId("")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [GuidAttribute("2CE06AC8-0ADC-4158-B3FA-1C1674F2780F")]
    public class Report : Element, ISASEGReport, ISASEGItem
    {
        internal Report(object parent, po.ReportBuilderElement element)
            : base(parent, element)
        {
            type = SASEGItemType.egReport;
        }

        internal po.ReportBuilderElement Element
        {
            get { return (po.ReportBuilderElement)element; }
            set { element = value; }
        }

        /// <summary>
        /// Saves the report to the given file.
        /// </summary>
        public void SaveAs(string fileName)
        {
            FileInfo targetFile = new FileInfo(Application.MakeFullFileName(fileName));
            Application.SaveAs(Element, new SaveAsPath(targetFile));
        }

        public void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text)
        {
            Application.SendToMail(element, profile, password, toList, copyList, subject, text);
        }

        public ISASEGNotes Notes
        {
            get { return notes; }
        }

        public string Style
        {
            get { return GetReportStyleFromElement(Element); }
            set { SetElementReportStyle(Element, value); }
        }

        /// <summary>
        /// Applies the named style to an element that supports client styles.
        /// </summary>
        internal static void SetElementReportStyle(IClientStyleCommands clientStyleCommands, string styleName)
        {
            try
            {
                if (clientStyleCommands != null && clientStyleCommands.SupportsClientStyle)
                {
                    StyleFinder finder = new StyleFinder();
                    if (GARRETRA.Shared.StyleLocations.BuiltInStylesFolder != null)
                    {
                        finder.BuiltInStylesPath = GARRETRA.Shared.StyleLocations.BuiltInStylesFolder;
                    }
                    finder.BuildStyleList();
                    StyleInfo style = finder.FindStyleByName(styleName);
                    if (style is FileAssociatedStyle)
                    {
                        clientStyleCommands.StyleReference = ((FileAssociatedStyle)style).Path;
                    }
                    else
                    {
                        clientStyleCommands.StyleReference = string.Empty;
                    }
                }
            }
            catch (NotSupportedException)
            {
                string message = string.Format(Application.GetErrorString("EG_E_INVALID_STYLE"), styleName);
                throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_STYLE, message);
            }
            catch (ArgumentOutOfRangeException)
            {
                string message = string.Format(Application.GetErrorString("EG_E_INVALID_STYLE"), styleName);
                throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_STYLE, message);
            }
        }

        /// <summary>
        /// Returns the name of the style referenced by an element that supports client styles.
        /// </summary>
        internal static string GetReportStyleFromElement(IClientStyleCommands clientStyleCommands)
        {
            if (clientStyleCommands != null && clientStyleCommands.SupportsClientStyle)
            {
                StyleFinder finder = new StyleFinder();
                if (GARRETRA.Shared.StyleLocations.BuiltInStylesFolder != null)
                {
                    finder.BuiltInStylesPath = GARRETRA.Shared.StyleLocations.BuiltInStylesFolder;
                }
                finder.BuildStyleList();
                StyleInfo style = finder.FindStyleByUrl(clientStyleCommands.StyleReference);
                return style.Name;
            }
            return string.Empty;
        }
    }

    // Report snapshot element wrapper
    [ProgId("")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [GuidAttribute("5D0573E2-9AF7-430A-8ED1-A52533E4FEDD")]
    public class ReportSnapshot : Element, ISASEGReport, ISASEGItem
    {
        internal ReportSnapshot(object parent, po.ReportSnapshotElement element)
            : base(parent, element)
        {
            type = SASEGItemType.egReportSnapshot;
        }

        internal po.ReportSnapshotElement Element
        {
            get { return (po.ReportSnapshotElement)element; }
            set { element = value; }
        }

        /// <summary>
        /// Saves the report snapshot to the given file.
        /// </summary>
        public void SaveAs(string fileName)
        {
            string fullName = Application.MakeFullFileName(fileName);
            SaveAsPath path = new SaveAsPath(new FileInfo(fullName));
            Application.SaveAs(Element, path);
        }

        public void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text)
        {
            Application.SendToMail(element, profile, password, toList, copyList, subject, text);
        }

        public ISASEGNotes Notes
        {
            get { return notes; }
        }

        public string Style
        {
            get { return Report.GetReportStyleFromElement(Element); }
            set { Report.SetElementReportStyle(Element, value); }
        }
    }

    // ODS result element wrapper
    [ComVisible(true)]
    [ProgId("")]
    [GuidAttribute("29360DAD-1197-4971-AFCB-773DC0A910C0")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Result : Element, ISASEGResult, ISASEGItem
    {
        internal Result(object parent, po.ODSResult element)
            : base(parent, element)
        {
            type = SASEGItemType.egResult;
        }

        internal po.ODSResult Element
        {
            get { return (po.ODSResult)element; }
            set { element = value; }
        }

        internal override void Init(po.ProjectCollection pc)
        {
            base.Init(pc);
        }

        /// <summary>
        /// Saves the result to the given file.
        /// </summary>
        public void SaveAs(string fileName)
        {
            SaveAsPath target = new SaveAsPath(new FileInfo(Application.MakeFullFileName(fileName)));
            Application.SaveAs(Element, target);
        }

        public void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text)
        {
            Application.SendToMail(element, profile, password, toList, copyList, subject, text);
        }

        public string Style
        {
            get { return Element.ClientStyleName; }
            set
            {
                try
                {
                    Element.ClientStyleName = value;
                }
                catch (NotSupportedException)
                {
                    string message = string.Format(Application.GetErrorString("EG_E_INVALID_STYLE"), value);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_STYLE, message);
                }
                catch (ObjectNotFoundException ex)
                {
                    throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_STYLE, ex.Message);
                }
                catch (ArgumentOutOfRangeException)
                {
                    string message = string.Format(Application.GetErrorString("EG_E_INVALID_STYLE"), value);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_STYLE, message);
                }
            }
        }

        public ISASEGPublishActions PublishActions
        {
            get { return _publishActions; }
        }

        /// <summary>
        /// Returns the output format of the result, or -1 when it is not known.
        /// </summary>
        public int Format
        {
            get
            {
                int format = -1;
                switch (Element.ResultType)
                {
                    case po.ODSResult.ODSResultTypes.HTML:
                        format = 0;
                        break;
                    case po.ODSResult.ODSResultTypes.RTF:
                        format = 1;
                        break;
                    case po.ODSResult.ODSResultTypes.PDF:
                        format = 2;
                        break;
                    case po.ODSResult.ODSResultTypes.Listing:
                        format = 3;
                        break;
                    case po.ODSResult.ODSResultTypes.GARRETRAReport:
                        format = 4;
                        break;
                }
                return format;
            }
        }
    }

    // Schedule element wrapper
    [ClassInterface(ClassInterfaceType.None)]
    [GuidAttribute("9D60D1DA-37D8-47E7-AB2C-65D560A7D6AC")]
    [ComVisible(true)]
    [ProgId("")]
    public class Schedule : Element, ISASEGSchedule, ISASEGItem
    {
        internal Schedule(object parent, po.ScheduleElement element)
            : base(parent, element)
        {
            type = SASEGItemType.egSchedule;
        }

        public ISASEGNotes Notes
        {
            get { return notes; }
        }
    }

    // Stored process element wrapper
    [ComVisible(true)]
    [ProgId("")]
    [GuidAttribute("0068BC87-F1D6-4F7B-BF4F-4F2B973C64D4")]
    [ClassInterface(ClassInterfaceType.None)]
    public class StoredProcess : Element, ISASEGStoredProcess, ISASEGItem
    {
        private Log _log;
        private Results _results;
        private StoredProcessParameterList _parameterList;

        public StoredProcess(object parent, po.StoredProcess element)
            : base(parent, element)
        {
            _results = new Results(this);
            _parameterList = new StoredProcessParameterList(this);
            type = SASEGItemType.egStoredProcess;
            element.JobStateChanged += new po.SubmitJobEventHandler(OnStateChanged);
        }

        internal po.StoredProcess Element
        {
            get { return (po.StoredProcess)element; }
            set { element = value; }
        }

        internal override void Init(po.ProjectCollection pc)
        {
            base.Init(pc);
            IList<po.Element> children = pc.GetStoredProcessChildren(Element);
            foreach (po.Element child in children)
            {
                po.Log childLog = child as po.Log;
                if (childLog != null)
                {
                    _log = new Log(this, childLog);
                }
                else
                {
                    po.ODSResult childResult = child as po.ODSResult;
                    if (childResult != null)
                    {
                        Result result = new Result(this, childResult);
                        result.Init(pc);
                        _results.AddElement(result);
                    }
                }
            }

            PromptValuesInterface promptValues = Element.GetPromptValues();
            ParameterWrapper wrapper = new ParameterWrapper((PromptGroup)promptValues.getPromptGroup());
            StoredProcessParameter parameter = new StoredProcessParameter(this, wrapper);
            parameter.ValueChangedEvent += new StoredProcessParameter.ValueChanged(spp_ValueChangedEvent);
            _parameterList.AddElement(parameter);
        }

        /// <summary>
        /// Stores a changed parameter value in the prompt values of the stored process.
        /// </summary>
        protected void spp_ValueChangedEvent(object sender)
        {
            StoredProcessParameter parameter = (StoredProcessParameter)sender;
            po.StoredProcess storedProcess = Element;
            PromptValues promptValues = (PromptValues)storedProcess.GetPromptValues();
            PromptDefinition definition = (PromptDefinition)promptValues.getPromptDefinition(parameter.Name, true);
            promptValues.setPromptValue(definition, parameter.Value);
            storedProcess.SaveLastEnteredValuesOnPromptValueInterface(promptValues);
            storedProcess.SetLastEnteredValuesOnPromptValueInterface(promptValues);
        }

        /// <summary>
        /// Refreshes the log and results once the job has finished.
        /// </summary>
        protected virtual void OnStateChanged(object sender, po.SubmitJobEventArgs args)
        {
            if (args.State == po.SubmitJobState.Completed)
            {
                po.StoredProcess storedProcess = element as po.StoredProcess;
                foreach (po.Element child in storedProcess.Project.GetStoredProcessChildren(Element))
                {
                    po.Log childLog = child as po.Log;
                    if (childLog != null)
                    {
                        if (_log == null)
                        {
                            _log = new Log(this, childLog);
                        }
                        else
                        {
                            _log.Element = childLog;
                        }
                    }
                    else
                    {
                        po.ODSResult childResult = child as po.ODSResult;
                        if (childResult != null)
                        {
                            _results.Update(childResult);
                        }
                    }
                }
            }
        }

        public void Run()
        {
            Application.RunElement(Element);
        }

        public ISASEGLog Log
        {
            get { return _log; }
        }

        public ISASEGNotes Notes
        {
            get { return notes; }
        }

        public ISASEGResults Results
        {
            get { return _results; }
        }

        public ISASEGStoredProcessParameterList Parameters
        {
            get { return _parameterList; }
        }
    }

    // Stored process parameter wrapper
    [GuidAttribute("567D5CEE-FC11-46B0-A9F4-5D1ECEBFDDF8")]
    [ComVisible(true)]
    [ProgId("")]
    [ClassInterface(ClassInterfaceType.None)]
    public class StoredProcessParameter : Element, ISASEGStoredProcessParameter
    {
        private ParameterWrapper _spParam;

        internal delegate void ValueChanged(StoredProcessParameter spp);

        internal event ValueChanged ValueChangedEvent;

        internal StoredProcessParameter(object parent, ParameterWrapper spParam)
            : base(parent, null)
        {
            type = SASEGItemType.egStoredProcessParameter;
            _spParam = spParam;
        }

        public string DefaultValue
        {
            get { return _spParam.DefaultValue.ToString(); }
        }

        public override string Name
        {
            get { return _spParam.Name.ToString(); }
        }

        public string Value
        {
            get
            {
                if (_spParam.Value == null)
                {
                    _spParam.Value = _spParam.DefaultValue;
                }
                return _spParam.GetValueAsString();
            }
            set
            {
                _spParam.Value = value;
                ValueChangedEvent(this);
            }
        }

        public string UserPrompt
        {
            get { return _spParam.Label; }
        }

        public string Description
        {
            get { return _spParam.Description; }
        }

        public string Type
        {
            get { return _spParam.Type.ToString(); }
        }

        public bool Expert
        {
            get { return false; }
        }

        public bool Required
        {
            get { return _spParam.IsRequired; }
        }

        public bool Modifiable
        {
            get { return true; }
        }

        public bool Visible
        {
            get
            {
                if (_spParam.IsHidden)
                {
                    return false;
                }
                return true;
            }
        }

        public string GARRETRAVariableName
        {
            get { return null; }
        }
    }

    // Task element wrapper
    [GuidAttribute("88A8E606-52F2-450D-909C-40ED0C0B486A")]
    [ProgId("")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Task : SubmitableElement, ISASEGTask, ISASEGItem
    {
        public Task(object parent, po.SubmitableElement element)
            : base(parent, element)
        {
            type = SASEGItemType.egTask;
        }

        protected internal po.SubmitableElement Element
        {
            get { return (po.SubmitableElement)element; }
            set { element = value; }
        }

        internal override void Init(po.ProjectCollection pc)
        {
            base.Init(pc);
            po.EGTask task = element as po.EGTask;
            if (task != null)
            {
                task.ValidateTaskRegistration();
            }
        }

        public ISASEGNotes Notes
        {
            get { return notes; }
        }

        public ISASEGResults Results
        {
            get { return _results; }
        }

        public ISASEGOutputDatasets OutputDatasets
        {
            get { return _outputDatasets; }
        }

        public ISASEGPublishActions PublishActions
        {
            get { return _publishActions; }
        }

        public ISASEGLog Log
        {
            get { return _log; }
        }

        public ISASEGTaskCode TaskCode
        {
            get { return _taskCode; }
        }

        public void Run()
        {
            Application.RunElement(Element);
        }
    }

    // Task code element wrapper
    [ProgId("")]
    [GuidAttribute("46168A18-2FF9-403B-9832-D6C3BAEB3A5D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class TaskCode : Element, ISASEGTaskCode, ISASEGItem
    {
        internal TaskCode(object parent, po.Code element)
            : base(parent, element)
        {
            type = SASEGItemType.egTaskCode;
        }

        internal po.Code Element
        {
            get { return (po.Code)element; }
            set { element = value; }
        }

        public string Text
        {
            get { return ((po.TextElement)Element).Text; }
        }

        /// <summary>
        /// Saves the task code to the given file.
        /// </summary>
        public void SaveAs(string fileName)
        {
            FileInfo codeFile = new FileInfo(Application.MakeFullFileName(fileName));
            SaveAsPath savePath = new SaveAsPath(codeFile);
            Application.SaveAs(Element, savePath);
        }

        public void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text)
        {
            Application.SendToMail(element, profile, password, toList, copyList, subject, text);
        }
    }

    /// <remarks>
    /// Wrapper to allow us to pass an IWin32Window as owner of the Style widget
    /// </remarks>
    internal class Win32WindowHelper : System.Windows.Forms.IWin32Window
    {
        private IntPtr _handle;
        internal Win32WindowHelper(IntPtr handle)
        {
            _handle = handle;
        }

        public IntPtr Handle
        {
            get
            {
                return _handle;
            }
        }
    }
}
