using System;
using Microsoft.Web.Services3.Security.Tokens;

namespace GARRETRA.EC.Directory.Model
{

  /// <summary>
  /// Recommended class to which attach and detach IOM workspaces.  Attaching and detaching
  /// workspaces manages Directory Representations of the metadata object assigned to the
  /// workspace and reduces resource consumption on the server.
  /// </summary>
  public class ServerBinding : IDisposable
  {
    #region Constructors

    public ServerBinding(GARRETRAWorkspace ws, Broker broker)
    {
      if( broker.Root.Servers.Contains( ws.Name) == false)
        throw new ArgumentException( "Server not found.", "ws");

      Server server = broker.Root.Servers[ws.Name] as Server;
      
      m_Server = new Server(server);
      m_WS = ws;
      m_fReturnWS = false;

      m_Server.AttachWorkspace(ws);
    }

    public ServerBinding( string serverName, Broker broker)
    {
      // check logical server name
      if( broker.Root.Servers.Contains( serverName) == false)
        throw new ArgumentException( "Server not found.", "serverName");

      Server server = broker.Root.Servers[serverName] as Server;

      // if this is not currently connected, reset to normal state
      if( server.IsConnected == false)
      {
        server.ReturnWorkspace( server.GetWorkspace());
      }

      // copy the object model (without children)
      m_Server = new Server( server);
      
      // now connect to the server & attach
      m_WS = m_Server.GetWorkspace();
      m_fReturnWS = true;
      
      m_Server.AttachWorkspace( m_WS);
    }
    #endregion


    #region Helper methods
    /// <summary>
    /// Returns a libref object associated with a server previously attached
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Library GetLibrary( string name)
    {
      return m_Server.Libraries[name] as Library;
    }

    /// <summary>
    /// Returns the dataset requested.  If the library is not attached, 
    /// it will attach the library (which causes an ssign of the libref).  Sets of
    /// datasets are cached, so that subsequent calls are faster until a logout occurs.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Dataset GetUserDataset( string name)
    {
      if( m_UserLibrary == null)
      {
        m_UserLibrary = m_Server.UserLibrary;
        m_UserLibrary.Assign(m_WS);
      }

      if( m_UserLibrary.Datasets.Contains( name) == false)
      {
        m_UserLibrary.Refresh();
      }

      return m_UserLibrary.Datasets[name] as Dataset;
    }
    #endregion


    #region Public Properties


    /// <summary>
    /// Returns Server object model to which this ServerBinding was just attached
    /// </summary>
    public Server Server
    {
      get { return this.m_Server; }
    }
    #endregion


    #region IDisposable Members
    /// <summary>
    /// Inherited Directory Model.Base Dispose method
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // This object will be cleaned up by the Dispose method. 
      // Therefore, you should call GC.SupressFinalize to take this object
      // off the finalization queue and prevent finalization code for this object
      // from executing a second time.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Inherited Dispose method
    /// </summary>
    /// <param name="disposing">If true, dispose called</param>
    private void Dispose(bool disposing)
    {
      // Check to see if Dispose has already been called.
      if (m_fDisposed)
      {
        return;
      }

      // Indicate that the instance has been disposed.
      m_fDisposed = true;

      if (!disposing)
      {
        return;
      }
      
      m_Server.DetachWorkspace(m_fReturnWS);
      m_Server.Dispose();
    }
    #endregion


    #region Private Class Variables
    private bool m_fDisposed = false;
    private bool m_fReturnWS = false;
    private Server m_Server;
    private Library m_UserLibrary;
    private GARRETRAWorkspace m_WS;
    #endregion
  }
}
