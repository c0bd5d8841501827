/*
 * Copies file bytes in binary mode between the PC and the server, or between two server files.
 * Each public method first lets the base class assign the filerefs and open the local file. It
 * then passes Pump delegates that open the server streams, so Pump opens and closes them and, when
 * asked, deassigns m_AssignedName. Pump reports each piece through FireTransferProgress and
 * returns whether the receiver cancelled and asked for deletion. The caller then removes the
 * partly written destination.
 */
using System;
using System.IO;
using GARRETRA;


namespace GARRETRA.EC.Directory.Model
{
  // The copying half of GARRETRABinaryTransfer: the base class opens the fileref and the local file, this half moves the bytes.
  partial class GARRETRABinaryTransfer
  {
    public override void GetFile( string remotePath, string localPath, Server.eTransferMode mode )
    {
      // A limit of long.MaxValue means the loop ends only at end of input or on cancel.
      GetFile( remotePath, localPath, mode, long.MaxValue );
    }

    // Downloads the first count bytes of the remote file.
    private void GetFile( string remotePath, string localPath, Server.eTransferMode mode, long count )
    {
      base.GetFile( remotePath, localPath, mode );
      // Starts true, so if Pump throws, the finally removes the partly written local file; only a
      // normal finish without a requested delete keeps it.
      bool delete = true;
      try
      {
        // Server stream to local file: openOutput is null, so Pump writes into m_FileStream, and
        // deassign is true because the fileref serves only this download.
        delete = Pump( () => m_Fileref.OpenBinaryStream( StreamOpenMode.StreamOpenModeForReading ), null, m_FileStream, true, count );
      }
      finally
      {
        if ( delete )
          DeleteLocalOutputFile( localPath );
      }
    }

    public override string PutFile( string remotePath, string localPath )
    {
      base.PutFile( remotePath, localPath );
      // Local file to server stream. With a null remotePath the fileref stays assigned and its
      // name is returned; with a path, a cancel that asks for deletion removes the remote file.
      if ( Pump( null, () => m_Fileref.OpenBinaryStream( StreamOpenMode.StreamOpenModeForWriting ), m_FileStream, remotePath != null ) && remotePath != null )
        DeleteRemoteOutputFile( remotePath );
      return m_AssignedName;
    }

    public override void TransferFile( GARRETRA.IFileService srcFS, bool isSrcMVS, string srcPath, string destPath )
    {
      base.TransferFile( srcFS, isSrcMVS, srcPath, destPath );
      try
      {
        // Server to server: local is null, so both ends are IBinaryStreams and the total size is
        // reported as unknown.
        if ( Pump( () => m_SrcFileref.OpenBinaryStream( StreamOpenMode.StreamOpenModeForReading ), () => m_Fileref.OpenBinaryStream( StreamOpenMode.StreamOpenModeForWriting ), null, true ) )
          DeleteRemoteOutputFile( destPath );
      }
      finally
      {
        // Pump deassigns only the destination fileref, so the source one is released here, even
        // when Pump throws.
        srcFS.DeassignFileref( m_SrcAssignedName );
      }
    }

    // Opens the server streams and copies server stream -> local file, local file -> server stream or server stream ->
    // server stream in m_BufferSize pieces, up to limit bytes, with progress events; returns true when the receiver of the events cancelled.
    private bool Pump( Func<IBinaryStream> openInput, Func<IBinaryStream> openOutput, FileStream local, bool deassign, long limit = long.MaxValue )
    {
      bool cancelFlag = false;
      bool deleteFileOnCancel = true;
      IBinaryStream input = null, output = null;
      try
      {
        input = openInput == null ? null : openInput();
        output = openOutput == null ? null : openOutput();
        // The size is known only when the local file is the source; reading from a server stream
        // reports -1 as the total.
        long totalBytes = ( input == null ? local.Length : -1 );
        long bytesSoFar = 0;
        byte[] buffer = new byte[m_BufferSize];
        while ( !cancelFlag && bytesSoFar < limit )
        {
          Array bytes;
          int count;
          if ( input != null )
          {
            // Asks for no more than the bytes left under limit; with a 32768-byte buffer and limit
            // 40000, the reads ask for 32768 and then 7232, and the loop stops at 40000.
            input.Read( (int)Math.Min( m_BufferSize, limit - bytesSoFar ), out bytes );
            count = bytes.Length;
          }
          else
          {
            count = local.Read( buffer, 0, buffer.Length );
            bytes = buffer;
            // A short read is the last piece; it is copied into an array of exact length because
            // output.Write takes no count.
            if ( count < buffer.Length )
            {
              bytes = new byte[count];
              Array.Copy( buffer, bytes, count );
            }
          }
          if ( count == 0 )
            break;
          if ( output != null )
            output.Write( bytes );
          else
            local.Write( (byte[])bytes, 0, count );
          bytesSoFar += count;
          FireTransferProgress( bytesSoFar, totalBytes, ref cancelFlag, ref deleteFileOnCancel );
        }
      }
      catch ( Exception e )
      {
        // Any failure, opening the streams included, surfaces as SDSException with the original as
        // inner exception, while the finally still closes and deassigns.
        throw new SDSException( eErrorCode.GARRETRAOperation, e );
      }
      finally
      {
        if ( input != null )
          input.Close();
        if ( output != null )
          output.Close();
        if ( local != null )
          local.Close();
        if ( deassign )
          m_FS.DeassignFileref( m_AssignedName );
      }
      // A cancel whose handler cleared deleteFileOnCancel returns false, so the caller keeps the
      // partial file.
      return cancelFlag && deleteFileOnCancel;
    }
  }
}
