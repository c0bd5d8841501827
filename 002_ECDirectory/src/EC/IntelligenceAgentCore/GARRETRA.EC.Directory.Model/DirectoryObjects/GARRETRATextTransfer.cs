using System;
using System.Text;
using System.IO;
using System.Globalization;

namespace GARRETRA.EC.Directory.Model
{

  internal class GARRETRATextTransfer : GARRETRAFileTransfer
  {
    #region Constructor
    public GARRETRATextTransfer( GARRETRA.IFileService fs, bool isMVS, TransferProgressEventHandler transferProgressEventHandler, object transferProgressData ): 
      base(fs, isMVS, transferProgressEventHandler, transferProgressData)
    {
    }
    #endregion


    #region Public Methods
    public override string PutFile( string remotePath, string localPath)
    {
      base.PutFile (remotePath, localPath);

      StreamReader sr = null;
      GARRETRA.ITextStream ts = null;
      int nCount = 0;
      int nLine = 1;
      int iomFlag = m_fMVS ? 0 : c_DefaultBufferSize;

      try
      {
        sr = new StreamReader(m_FileStream, Encoding.Default, true);
        ts = m_Fileref.OpenTextStream(GARRETRA.StreamOpenMode.StreamOpenModeForWriting, iomFlag);
        ts.Separator = "\r\n";    // ensure windows default record separator

        long totalBytes;
        try
        {
          totalBytes = m_FileStream.Length;
        }
        catch
        {
          totalBytes = -1;
        }

        long BytesSoFar = 0;
        IOMTextBuffer buffer = new IOMTextBuffer(m_BufferSize);
        bool cancelFlag = false;
        bool deleteFileOnCancel = true;

        while (!cancelFlag)
        {
          nCount = sr.ReadBlock(buffer.Buffer, buffer.InsertPos, buffer.FreeSpace);
          if (nCount == 0)
            break;                  // end of file

          buffer.AmountAdded = nCount;
          ts.Write(buffer.ToString());    // perform the write
          nLine++;                // bump line counter

          BytesSoFar += nCount;
          FireTransferProgress(BytesSoFar, totalBytes, ref cancelFlag, ref deleteFileOnCancel); 
        }

        if (cancelFlag)
        {
          if (ts != null)
          {
            ts.Close();
            ts = null;
          }

          if ( m_AssignedName != null && remotePath != null )
          {
            m_FS.DeassignFileref(m_AssignedName);
            m_AssignedName = null;
          }

          if ( deleteFileOnCancel)
          {
            DeleteRemoteOutputFile( remotePath);
          }
        }
        else
        {
          // flush any remaining buffer data
          if (buffer.Count > 0)
            ts.Write(buffer.ToString());
        }
      }
      catch (Exception e)
      {
        if( e is SDSException)
        {
          throw;
        }
        else if (m_fMVS && nCount > 27994)
        {
          // the 27994 is the DRIVMAX value when the actual max is 27990
          // thus 27990 + 4 where 4 is the \r or \n of the next record
          //           or   if this is the end of the file, then this
          //            is the maximum length of the last record
          string strMsg = string.Format(
            CultureInfo.InvariantCulture,
            "Maximum line length exceeded. Line #{0} contains {1} characters.",
            nLine, nCount);

          throw new SDSException( eErrorCode.MaxTextLineLengthExceeded, strMsg ); 
        }
        else
        {
          throw new SDSException( eErrorCode.GARRETRAOperation, e);
        }
      }
      finally
      {
        if (ts != null)
          ts.Close();

        if (m_AssignedName != null && remotePath != null)
          m_FS.DeassignFileref(m_AssignedName);

        if (sr != null)
          sr.Close();

        if (m_FileStream != null)
          m_FileStream.Close();
      }

      return m_AssignedName;
    }


    public override void TransferFile( GARRETRA.IFileService srcFS, bool isSrcMVS, string srcPath, string destPath)
    {
      GARRETRA.ITextStream tsin = null;
      GARRETRA.ITextStream tsout = null;
      int nLine = 1;
      int srcFlag = isSrcMVS ? 0 : c_DefaultBufferSize;
      int dstFlag = m_fMVS ? 0 : c_DefaultBufferSize;
      string temp = "";

      base.TransferFile(srcFS, isSrcMVS, srcPath, destPath);

      try
      {
        tsin = m_SrcFileref.OpenTextStream(GARRETRA.StreamOpenMode.StreamOpenModeForReading, srcFlag);
        tsin.Separator = "\r\n";    // ensure windows default record separator
        tsout = m_Fileref.OpenTextStream(GARRETRA.StreamOpenMode.StreamOpenModeForWriting, dstFlag);
        tsout.Separator = "\r\n";   // ensure windows default record separator


        long totalBytes;
        try
        {
          GARRETRA.IFileInfo fi = m_SrcFileref as GARRETRA.IFileInfo;
          totalBytes = Convert.ToInt64(fi.Filesize);
        }
        catch
        {
          totalBytes = -1;
        }

        long BytesSoFar = 0;
        IOMTextBuffer buffer = new IOMTextBuffer(m_BufferSize);
        bool cancelFlag = false;
        bool deleteFileOnCancel = true;

        while (!cancelFlag)
        {
          temp = tsin.Read(buffer.FreeSpace);
          if (temp.Length == 0)
            break;

          // copy the text to the line buffer
          // agent custom function tsin.read only adds one \r\n instead of two
          temp.CopyTo(0, buffer.Buffer, buffer.InsertPos, temp.Length);
          buffer.AmountAdded = temp.Length;

          // do one write at a time
          tsout.Write(buffer.ToString());   // perform the write
          nLine++;                  // bump line counter

          BytesSoFar += temp.Length;
          FireTransferProgress(BytesSoFar, totalBytes, ref cancelFlag, ref deleteFileOnCancel);
        }

        if (cancelFlag)
        {
          if (tsout != null)
          {
            tsout.Close();
            tsout = null;
          }

          if (m_AssignedName != null)
          {
            m_FS.DeassignFileref(m_AssignedName);
            m_AssignedName = null;
          }

          if ( deleteFileOnCancel)
          {
            DeleteRemoteOutputFile(destPath);
          }
        }
        else
        {
          // flush any remaining buffer data
          if (buffer.Count > 0)
            tsout.Write(buffer.ToString());
        }
      }
      catch (Exception e)
      {
        if( e is SDSException)
        {
          throw;
        }
        else if (m_fMVS && temp.Length > 27994)
        {
          // the 27994 is the DRIVMAX value when the actual max is 27990
          // thus 27990 + 4 where 4 is the \r or \n of the next record
          //           or   if this is the end of the file, then this
          //            is the maximum length of the last record
          string strMsg = string.Format(
            CultureInfo.InvariantCulture,
            "Maximum line length exceeded. Line #{0} contains {1} characters.",
            nLine, temp.Length);

          throw new SDSException( eErrorCode.MaxTextLineLengthExceeded, strMsg );
        }
        else
        {
          throw new SDSException( eErrorCode.GARRETRAOperation, e);
        }
      }
      finally
      {
        if (tsin != null)
          tsin.Close();

        if (tsout != null)
          tsout.Close();

        if (m_SrcAssignedName != null)
          srcFS.DeassignFileref(m_SrcAssignedName);

        if (m_AssignedName != null)
          m_FS.DeassignFileref(m_AssignedName);
      }
    }


    public override void GetFile( string remotePath, string localPath, Server.eTransferMode mode)
    {
      GetPartialFile( remotePath, localPath, int.MaxValue );
    }


    public override void GetPartialFile( string remotePath, string localPath, long count)
    {
      GetPartialFile( remotePath, localPath, (int) (count > int.MaxValue ? int.MaxValue : count) );
    }
    #endregion

    #region Public Operations
    public void PutText(string remotePath, string text)
    {
      string path = "";
      string parms = "";
      StringReader sr = null;      // stream to hold the file to be written
      GARRETRA.ITextStream ts = null;   // IOM text stream object
      int nCount = 0;             // count of characters transferred
      int nLine = 1;               // the line it is working on


      try
      {
        if (m_fMVS)
          PrepareMVSFileref(
            true,       // prepare for a Put operation
            ref path,   // the matched logical name -- updated by call
            ref parms,  // any parameters to be used -- updated by call
            ref remotePath);// get a temp file if null

        // assign libname on llap (temporary or by name)
        m_Fileref = m_FS.AssignFileref(path,
                         remotePath == null ? "TEMP" : "DISK",
                         remotePath,
                         parms,
                         out m_AssignedName);

        sr = new StringReader(text);

        // tell the IOM what kind of data we are working with
        ts = (GARRETRA.ITextStream)m_Fileref.OpenTextStream(GARRETRA.StreamOpenMode.StreamOpenModeForWriting, 0);
        ts.Separator = "\r\n";     // ensure windows default record separator

        IOMTextBuffer buffer = new IOMTextBuffer(m_BufferSize);

        while (true)
        {
          nCount = sr.ReadBlock(buffer.Buffer, buffer.InsertPos, buffer.FreeSpace);
          if (nCount == 0)
            break;                  // end of file

          buffer.AmountAdded = nCount;
          ts.Write(buffer.ToString());      // perform the write
          nLine++;                // bump line counter
        }

        if (buffer.Count > 0)
          ts.Write(buffer.ToString());
      }
      catch (Exception e)
      {
        if( e is SDSException)
        {
          throw;
        }
        else if (m_fMVS && nCount > 27994)
        {
          // the 27994 is the DRIVMAX value when the actual max is 27990
          // thus 27990 + 4 where 4 is the \r or \n of the next record
          //           or   if this is the end of the file, then this
          //            is the maximum length of the last record
          string strMsg = string.Format(
            CultureInfo.InvariantCulture,
            "Maximum line length exceeded. Line #{0} contains {1} characters.",
            nLine, nCount);

          throw new SDSException( eErrorCode.MaxTextLineLengthExceeded, strMsg);
        }
        else
        {
          throw new SDSException( eErrorCode.GARRETRAOperation, e);
        }
      }
      finally
      {
        if (ts != null)
          ts.Close();

        if ( m_AssignedName != null )
          m_FS.DeassignFileref( m_AssignedName);

        if (sr != null)
          sr.Close();

        if (m_FileStream != null)
          m_FileStream.Close();
      }
    }
    
    
    
    public void GetPartialFile(
      string remotePath,
      string localPath,
      int nLines)
    {
      base.GetFile (remotePath, localPath, Server.eTransferMode.Text);
        
      StreamWriter sw = null;
      GARRETRA.ITextStream ts = null;
      int iomFlag = m_fMVS ? 0 : Server.TransferBufferSize;

      try
      {
        sw = new StreamWriter(m_FileStream, Encoding.UTF8);
        ts = m_Fileref.OpenTextStream(GARRETRA.StreamOpenMode.StreamOpenModeForReading, iomFlag);
        ts.Separator = "\r\n";    // ensure windows default record separator

        long totalBytes = -1;
        long BytesSoFar = 0;
        string temp;
        int nCount = 0;
        bool exitFlag = false;
        bool cancelFlag = false;
        bool deleteFileOnCancel = true;

        while (!exitFlag && !cancelFlag)
        {
          temp = ts.Read(m_BufferSize);
          if (temp.Length == 0)
            break;                  // end of file

          int index = temp.IndexOf("\r\n", 0, StringComparison.OrdinalIgnoreCase);
          while (index != -1 && ++nCount < nLines )
          {
            index = temp.IndexOf("\r\n", index + 2, StringComparison.OrdinalIgnoreCase);
          }
          if (nCount < nLines)
          {
            sw.Write(temp.ToCharArray());
          }
          else
          {
            if (index != -1)
            {
              sw.Write(temp.ToCharArray(0, index));
            }
            else
            {
              sw.Write(temp.ToCharArray());
            }
            exitFlag = true;
          }

          BytesSoFar += temp.Length;
          FireTransferProgress(BytesSoFar, totalBytes, ref cancelFlag, ref deleteFileOnCancel);
        }

        if (cancelFlag)
        {
          if (sw != null)
          {
            sw.Close();
            sw = null;
          }

          if (m_FileStream != null)
          {
            m_FileStream.Close();
            m_FileStream = null;
          }

          if (deleteFileOnCancel)
          {
            DeleteLocalOutputFile( localPath);
          }
        }
      }
      catch(Exception e)
      {
        throw new SDSException( eErrorCode.GARRETRAOperation, e);
      }
      finally
      {
        if (ts != null)
          ts.Close();

        if (m_AssignedName != null)
          m_FS.DeassignFileref(m_AssignedName);

        if (sw != null)
          sw.Close();

        if (m_FileStream != null)
          m_FileStream.Close();
      }
    }
    #endregion
  }
}
