using System;

namespace GARRETRA.EC.Directory.Model
{
  public partial class GARRETRAFileService
  {
    /// <summary>
    /// Lists a server folder through the IOM file service; the sizes come back as numbers.
    /// </summary>
    internal static void ListFiles(GARRETRA.IFileService iFS, string path, GARRETRA.FileServiceListFilesMode mode, ref Array mask,
      out string listedPath, out Array names, out Array typeNames, out Array typeCategories, out long[] sizes, out Array modTimes, out Array engines)
    {
      Array sizeArray;
      iFS.ListFiles(path, mode, ref mask, out listedPath, out names, out typeNames, out typeCategories, out sizeArray, out modTimes, out engines);

      sizes = new long[sizeArray.Length];
      for (int i = 0; i < sizes.Length; i++)
        sizes[i] = Convert.ToInt64(sizeArray.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Gets the physical path assigned to a fileref on the server.
    /// </summary>
    /// <param name="fileref">The fileref.</param>
    /// <returns>The physical path.</returns>
    public string PathFromFileref(string fileref)
    {
      try
      {
        string path;
        m_IOMFileService.FindFileref(fileref, out path);
        return path;
      }
      catch (Exception e)
      {
        throw new SDSException(eErrorCode.GARRETRAOperation, e);
      }
    }
  }
}
