/*
 * Event data holding one settable ObjectID string, which an internal constructor sets.
 */
using System;

using GARRETRA.EC.Utilities;


namespace GARRETRA.EC.Directory
{
  public class CommentEventArgs : EventArgs
  {
    internal CommentEventArgs(string objectID)
    {
      this.ObjectID = objectID;
    }
    

    public string ObjectID
    {
      get;
      set;
    }
  }
}
