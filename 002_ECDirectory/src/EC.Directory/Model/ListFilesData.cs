using System;

namespace GARRETRA.EC.Directory.Model
{
  /// <summary>
  /// Cached results of a file listing for one path, kept to reduce the number
  /// of calls to the IOM API.
  /// </summary>
  internal class ListFilesData
  {
    /// <summary>
    /// Well-known identifiers for data that we pass around the service api
    /// </summary>
    internal String m_Path;
    internal String m_ListedPath;
    internal System.Array m_Names;
    internal System.Array m_TypeNames;
    internal System.Array m_TypeCategories;
    internal long[] m_Sizes;
    internal System.Array m_ModTimes;
    internal System.Array m_Engines;
    internal System.Array m_Mask;

    // CTOR - the mask requests the first five columns only
    internal ListFilesData(string path)
    {
      m_Path = path;
      m_Mask = System.Array.CreateInstance(typeof(System.Boolean), 6);
      for (int i = 0; i < 5; i++)
        m_Mask.SetValue(true, i);
      m_Mask.SetValue(false, 5);
    }
  }
}
