using System;

namespace GARRETRA.EC.Directory.Model
{
  /// <summary>
  /// Container for subscribers to file transfer progress events
  /// </summary>
  public class TransferProgressEventArgs : EventArgs
  {
    /// <summary>
    /// Construct default argument object
    /// </summary>
    public TransferProgressEventArgs()
    {
      TotalBytes = -1;
      DeleteFileOnCancel = true;
    }

    /// <summary>
    /// Construct argument object
    /// </summary>
    /// <param name="bytesSoFar">Progress of binary transfer operation</param>
    /// <param name="totalBytes">Total size of operation or -1 if unknown</param>
    /// <param name="data">Pass through object from Start method call</param>
    /// <param name="cancelFlag">Indication of user cancel request or the calling program should cancel</param>
    public TransferProgressEventArgs(long bytesSoFar, long totalBytes, object data, bool cancelFlag) 
    {
      this.BytesSoFar = bytesSoFar;
      this.TotalBytes = totalBytes;
      this.Data = data;
      this.CancelFlag = cancelFlag;
      this.DeleteFileOnCancel = true;
    }

    /// <summary>
    /// Amount in bytes transferred
    /// </summary>
    public long BytesSoFar { get; set; }

    /// <summary>
    /// Total bytes for the operation or -1 if unknown
    /// </summary>
    public long TotalBytes { get; set; }

    /// <summary>
    /// Pass through object from the start call
    /// </summary>
    public object Data { get; set; }
    
    /// <summary>
    /// Cancel flag.  If set to true, the program must cancel the operation and if 
    /// Delete flag is not modified, delete any partial output file.  If your program
    /// can not cancel processing the operation, the program must ensure the download
    /// completes otherwise user errors and undesired behavior will occur.
    /// </summary>
    public bool CancelFlag { get; set; }

    /// <summary>
    /// Delete flag.  Set to true if your program should delete any partial output file when
    /// the first time the program requests a cancel via the cancel flag.
    /// </summary>
    public bool DeleteFileOnCancel { get; set; }
  }
}
