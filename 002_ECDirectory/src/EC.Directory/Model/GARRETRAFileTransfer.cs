using System;
using System.Runtime.InteropServices; // for marshalling file handle
using System.IO;
using GARRETRA;


namespace GARRETRA.EC.Directory.Model
{
  /// <summary>
  /// Contains code and data needed for file transfer operation. Relies on an instance of <see cref="GARRETRAFileService"/> that
  /// must already be connected to a GARRETRA Workspace.
  /// </summary>
  class GARRETRAFileTransfer : IDisposable
  {
    #region Constructors
    /// <summary>
    /// Construct a GARRETRAFileTransfer instance.
    /// </summary>
    /// <param name="fs">The GARRETRA File Service instance.</param>
    /// <param name="isMVS">True if MVS, False otherwise</param>
    public GARRETRAFileTransfer( GARRETRA.IFileService fs, bool isMVS, TransferProgressEventHandler transferProgressEventHandler, Object transferProgressData )
    {
      m_FS = fs;
      m_fMVS = isMVS;
      m_TransferProgressEventHandler = transferProgressEventHandler;
      if ( m_TransferProgressEventHandler != null )
        TransferProgress += new TransferProgressEventHandler( m_TransferProgressEventHandler );
      m_TransferProgressData = transferProgressData;

    }
    #endregion

    #region Data
    /// <summary>
    /// Maximum LRECL on MVS was determined empirically and is used as <see cref="m_BufferSize"/>. 
    /// If this value is too big for MVS the operation will fail, if too small then there will be a performance problem.
    /// </summary>
    protected const int c_MVSOptimalLRECL = 27994;

    /// <summary>
    /// The maximum LRECL supported by MVS appears to be this number, after some experimentation and not really sure where this number comes from!
    /// </summary>
    protected const int c_MVSMaxLRECL = 32760;

    /// <summary>
    /// The buffer size to use when reading/writing to BinaryStream. 
    /// For non-MVS this is DEFAULT.
    /// </summary>
    protected int m_BufferSize = c_DefaultBufferSize;

    /// <summary>
    /// The default buffer size for non-MVS systems.  
    /// Was seemingly the only value that worked! perhaps some aspect of C# uses an internal bufferSize of 32767?
    /// </summary>
    protected const int c_DefaultBufferSize = 32767;

    /// <summary>
    /// MVS buffer size.
    /// </summary>
    protected const int c_MVSBufferSize = c_MVSOptimalLRECL > c_MVSMaxLRECL ? c_MVSMaxLRECL : c_MVSOptimalLRECL;

    /// <summary>
    /// GARRETRA File Service
    /// </summary>
    protected GARRETRA.IFileService m_FS;

    /// <summary>
    /// Fileref assigned to the Client Service (i.e. PC) during operations that involve moving data to or from
    /// the Client Service machine.
    /// 
    /// For 'Get', this will be the local (client, typically PC) machine's file being created or overwritten (output).  Note that overwrite is not efficient and 
    /// instead the file should be deleted or have the data otherwise removed (e.g. truncated).
    /// 
    /// For 'Put', this will be the local (client, typically PC) machine's file being read from (input).
    /// </summary>
    protected GARRETRA.IFileref m_Fileref;

    /// <summary>
    /// For 'Transfer', this will be the remote (GARRETRA) source directory file (input).
    /// </summary>
    protected GARRETRA.IFileref m_SrcFileref;

    /// <summary>
    /// The stream for the input (Put) or output (Get) data.
    /// </summary>
    protected System.IO.FileStream m_FileStream;

    /// <summary>
    /// True if MVS is the server FS, False otherwise.
    /// </summary>
    protected bool m_fMVS;

    /// <summary>
    /// Has the instance been disposed?
    /// </summary>
    protected bool m_fDisposed;

    /// <summary>
    /// Assigned for this instance.
    /// </summary>
    protected string m_AssignedName;
    protected string m_SrcAssignedName;

      // Transfer Progress Registration
    protected TransferProgressEventHandler m_TransferProgressEventHandler;
    protected Object m_TransferProgressData;
    #endregion

    #region Public methods
    /// <summary>
    /// Get a file (download).
    /// </summary>
    /// <param name="remotePath">The source path on the remote (GARRETRA) filesystem.</param>
    /// <param name="localPath">The destination path on the local (PC) filesystem.</param>
    /// <param name="mode">Indicates if binary of text.</param>
    public virtual void GetFile( string remotePath, string localPath, Server.eTransferMode mode )
    {
      string LOGICALNAME = "";
      string hostoptions      = "";
      if ( m_fMVS ) 
        PrepareMVSFileref( false, ref LOGICALNAME, ref hostoptions, ref remotePath );

      try
      {
        m_Fileref      = m_FS.AssignFileref( LOGICALNAME, "DISK", remotePath, hostoptions, out m_AssignedName );
        m_FileStream  = new 
                          System.IO.FileStream
                          (  localPath, 
                             System.IO.FileMode.Create, 
                             System.IO.FileAccess.Write
                          );
      }
      catch ( System.Exception e )
      {
        throw new SDSException( eErrorCode.GARRETRAOperation, e );
      }
    }

    /// <summary>
    /// Put a file (upload).
    /// </summary>
    /// <param name="remotePath">The destination path on the remote (GARRETRA) filesystem; if null, a temporary file is assigned.</param>
    /// <param name="localPath">The source path on the local (PC) filesystem.</param>
    /// <returns>The name assigned to the remote fileref.</returns>
    public virtual string PutFile( string remotePath, string localPath )
    {
      string LOGICALNAME = "";
      string hostoptions      = "";
      if ( m_fMVS ) 
        PrepareMVSFileref( true, ref LOGICALNAME, ref hostoptions, ref remotePath );

      try
      {
        m_Fileref      = m_FS.AssignFileref( LOGICALNAME, remotePath == null ? "TEMP" : "DISK", remotePath, hostoptions, out m_AssignedName );
        m_FileStream  = new 
                          System.IO.FileStream
                          (  localPath, 
                             System.IO.FileMode.Open, 
                             System.IO.FileAccess.Read
                          );
      }
      catch ( System.Exception e )
      {
        throw new SDSException( eErrorCode.GARRETRAOperation, e );
      }
      return m_AssignedName;
    }   // PutFile

    /// <summary>
    /// Transfers (Copies) one file to another on the remote GARRETRA system.
    /// </summary>
    /// <remarks>
    /// Not sure whether this will work with MVS as the source - to provide compatibility
    /// The calling code retains all logic about errors, prompting, progress data etc.
    /// </remarks>
    /// <param name="isSrcMVS">If true, the source is MVS.</param>
    /// <param name="srcPath">The source path on the remote (GARRETRA) filesystem.</param>
    /// <param name="destPath">The destination path on the remote (GARRETRA) filesystem.</param>
    public virtual void TransferFile( GARRETRA.IFileService srcFS, bool isSrcMVS, string srcPath, string destPath )
    {
      string LOGICALSRCNAME  = "";
      string LOGICALNAME  = "";
      string srcHostoptions = "";
      string hostoptions = "";
      if ( isSrcMVS )
        PrepareMVSFileref( false, ref LOGICALSRCNAME, ref srcHostoptions, ref srcPath );
      if ( m_fMVS )
        PrepareMVSFileref( true, ref LOGICALNAME, ref hostoptions, ref destPath );

      try
      {
        m_SrcFileref = srcFS.AssignFileref( LOGICALSRCNAME, "DISK", srcPath, srcHostoptions, out m_SrcAssignedName );
        m_Fileref    = m_FS.AssignFileref ( LOGICALNAME   , "DISK", destPath, hostoptions   , out m_AssignedName );
      }
      catch ( System.Exception e )
      {
        throw new SDSException( eErrorCode.GARRETRAOperation, e );
      }
    }   // TransferFile


    public virtual void CreateFile( string remotePath )
    {
      string LOGICALNAME  = "";
      string hostoptions  = "";
      if ( m_fMVS )
        PrepareMVSFileref( true, ref LOGICALNAME, ref hostoptions, ref remotePath );

      IBinaryStream stream = null;
      try
      {
        m_Fileref       = m_FS.AssignFileref( LOGICALNAME, "DISK", remotePath, hostoptions, out m_AssignedName );
        stream          = m_Fileref.OpenBinaryStream( StreamOpenMode.StreamOpenModeForWriting );
      }
      catch ( System.Exception e )
      {
        throw new SDSException( eErrorCode.GARRETRAOperation, e ); 
      }
      finally
      {
        if ( stream != null )
          stream.Close();
        if (m_AssignedName != null)
          m_FS.DeassignFileref(m_AssignedName);
      }
    }   // CreateFile

    /// <summary>
    /// Deletes the local output file (download (get) - the local file to be created).
    /// </summary>
    /// <remarks>
    /// Does not raise any exceptions.
    /// </remarks>
    /// <param name="localPath">the path to the local file.</param>
    public virtual void DeleteLocalOutputFile( string localPath ) 
    {
      try { if (System.IO.File.Exists (localPath) ) System.IO.File.Delete( localPath ); }
      catch {}
    }

    /// <summary>
    /// Deletes the remote output file (upload (put) - the remote file to be created).
    /// </summary>
    /// <param name="remotePath">the path to the remote file.</param>
    public virtual void DeleteRemoteOutputFile( string remotePath )
    {
      string LOGICALNAME = "";
      string hostoptions      = "";
      if ( m_fMVS ) 
        PrepareMVSFileref( false, ref LOGICALNAME, ref hostoptions, ref remotePath );

      try
      {
        m_FS.DeleteFile( remotePath );
      }
      catch ( System.Exception e )
      {
        throw new SDSException( eErrorCode.GARRETRAOperation, e );
      }
    }   // DeleteRemoteOutputFile

    /// <summary>
    /// Get a partial file (download).
    /// </summary>
    /// <param name="remotePath">The source path on the remote (GARRETRA) filesystem.</param>
    /// <param name="localPath">The destination path on the local (PC) filesystem.</param>
    /// <param name="count">Number of lines or bytes to retrieve.</param>
    public virtual void GetPartialFile( string remotePath, string localPath, long count )
    {
      string LOGICALNAME = "";
      string hostoptions      = "";
      if ( m_fMVS ) 
        PrepareMVSFileref( false, ref LOGICALNAME, ref hostoptions, ref remotePath );

      try
      {
        m_Fileref      = m_FS.AssignFileref( LOGICALNAME, "DISK", remotePath, hostoptions, out m_AssignedName );
        m_FileStream  = new 
                            System.IO.FileStream
                            (  localPath, 
                               System.IO.FileMode.Create, 
                               System.IO.FileAccess.Write
                            );
      }
      catch ( System.Exception e )
      {
        throw new SDSException( eErrorCode.GARRETRAOperation, e );
      }
    }   // GetPartialFile

    /// <summary>
    /// IDisposable implementation
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    private void Dispose(bool disposing)
    {
      if (!m_fDisposed)
      {
        m_fDisposed = true;

        if (disposing)
        {
          if (m_FileStream != null)
            m_FileStream.Dispose();
        }
      }
    }   // Dispose
    #endregion

    #region Protected methods
    /// <summary>
    /// ASSIGNDDNAME does not have any handling of filerefs prefixed with ~/ which is used by EG when copying 
    /// to/from or deleting from MVS. 
    /// 
    /// Also, the string could include a pds with a member specified as the trailing token, and this also has to be handled.
    /// </summary>
    /// <remarks>
    /// This method sets some special values but otherwise acts like a pass-thru at the moment.
    /// </remarks>
    /// <param name="isWriteOperation">Is this operation a write (upload) to MVS?</param>
    /// <param name="logicalName">computed logical name</param>
    /// <param name="hostOptions">Additional host options (for MVS LRECL etc)</param>
    /// <param name="path">The revised path</param>
    protected static void PrepareMVSFileref( bool isWriteOperation, ref string logicalName, ref string hostOptions, ref string path )
    {
      if (path != null)
      {
        var nt = path.Split(new char [] {'/'});
        if (nt.Length > 2)
          return; // Its not a 'simple' name that can be handled as a logical name or TEMP or just the existing path - Its got too many tokens
      }

      logicalName = "TMP" + s_Sequence++;

      if (path == null)
      {
        hostOptions = 
          string.Format ( System.Globalization.CultureInfo.InvariantCulture,
                          "DISP=REP RECFM=VB LRECL={0}",
                          c_MVSOptimalLRECL );
        return;
      }

      // otherwise its a full name that may or may not have a member (therefore the slash en route to MVS)...

      // look for member name
      int sep = path.IndexOf( '/' );
      if ( sep != -1 )
      {
        // convert path in form of a.b.c/d to form of a.b.c(d) for member specified...
        path = string.Format ( System.Globalization.CultureInfo.InvariantCulture,
                               "{0}({1})",
                               path.Substring(0, sep),
                               path.Substring(sep + 1) );
        hostOptions = "";
        return;
      }

      // Here if not a member, but let's check the tokens within the path
      if ( isWriteOperation ) 
      {
        hostOptions = string.Format ( System.Globalization.CultureInfo.InvariantCulture,
                                      "DISP=REP RECFM=VB LRECL={0}",
                                      c_MVSOptimalLRECL );

        string [] tokens = path.Split( new char [] {'.'} );
        foreach (string s in tokens)
        {
          if (s.Length > 8)
          {
            string msg = string.Format ( System.Globalization.CultureInfo.InvariantCulture,
                                        "Invalid MVS filename. The token [{0}] in the path {1} exceeds 8 characters",
                                        s,
                                        path );
            throw new SDSException(eErrorCode.InvalidMVSFileName, msg);
          }
        }
      }
    }   // PrepareMVSFileref

    //
    // Progress rollup (FireTransferProgress) and cancellation capability 
    // provided by this generic object that services both Text and Binary transfers 
    //
    public event TransferProgressEventHandler TransferProgress;   // Transfer Progress event
    internal void FireTransferProgress(
          long bytesSoFar,                  // Bytes sent or received so far
          long totalBytes,                  // Total number of bytes in transfer
          ref bool cancelFlag,              // input from EG; if true the user requested cancellation
          ref bool deleteFileOnCancel )     // output to EG; if true delete output file
      {
        if ( TransferProgress != null )
        {
          TransferProgressEventArgs e = new TransferProgressEventArgs( bytesSoFar, totalBytes, m_TransferProgressData, cancelFlag );
          TransferProgress( e );
          cancelFlag = e.CancelFlag;
          deleteFileOnCancel = e.DeleteFileOnCancel;
        }
      }

    #endregion

    #region Statics
    static int s_Sequence = 0;
    #endregion
  }   // class
}   // ns
