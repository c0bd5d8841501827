using System;
using System.IO;
using GARRETRA;


namespace GARRETRA.EC.Directory.Model
{
  /// <summary>
  /// Contains code and data needed for Binary file transfers.  Inherits from <see cref="GARRETRAFileTransfer"/>. 
  /// </summary>
  partial class GARRETRABinaryTransfer : GARRETRAFileTransfer
  {
    #region Constructors
    /// <summary>
    /// Construct a GARRETRABinaryTransfer instance.
    /// </summary>
    /// <param name="fs">The GARRETRA File Service instance.</param>
    /// <param name="isMVS">True if MVS, False otherwise</param>
    public GARRETRABinaryTransfer( GARRETRA.IFileService fs, bool isMVS, TransferProgressEventHandler transferProgressEventHandler, Object transferProgressData )
      : base ( fs, isMVS, transferProgressEventHandler, transferProgressData )
    {
    }
    #endregion
    #region Public methods
    public override void GetPartialFile( string remotePath, string localPath, long count )
    {
      GetFile( remotePath, localPath, Server.eTransferMode.Binary, count );
    }
    #endregion
  }   // class
}   // ns
