using System;
using System.IO;

namespace GARRETRA.EC.Utilities.WebDAV
{
    /// <summary>
    /// Performs operations on Href instances, which contain file or directory path information, over a WebDAV protocol. 
    /// These operations are performed in a cross-platform manner.
    /// </summary>
    public static class DavPath
    {
        /// <summary>
        /// Combines two strings into a path.
        /// </summary>
        /// <param name="path1">The first path to combine.</param>
        /// <param name="path2">The second path to combine.</param>
        /// <returns>Returns a Href string of the combination of the two parameters.</returns>
        public static string Combine(string path1, string path2)
        {
            if (path1 == null) {
                throw new ArgumentNullException("path1");
            }
            if (path2 == null) {
                throw new ArgumentNullException("path2");
            }

            var uri1 = new Uri(path1);
            string combinedPath = Path.Combine(uri1.AbsolutePath, path2);
            return new UriBuilder(uri1) { Path = combinedPath }.Uri.AbsoluteUri;
        }

        /// <summary>
        /// Returns the directory information for the specified path string.
        /// </summary>
        /// <param name="href">The file for which to obtain directory information.</param>
        /// <returns>Returns the absolute path of the directory that contains href.</returns>
        public static string GetDirectoryName(string href)
        {
            if (href == null) {
                throw new ArgumentNullException("href");
            }

            var uri = new Uri(href);
            string absolutePath = uri.AbsolutePath;
            string dirName = Path.GetDirectoryName(absolutePath);
            return new UriBuilder(uri) { Path = dirName }.Uri.AbsolutePath;
        }

        /// <summary>
        /// Returns the file name and extension of the specified path string.
        /// </summary>
        /// <param name="path">The path location from which to obtain the file name and extension.</param>
        public static string GetFileName(string path)
        {
            if (path == null) {
                throw new ArgumentNullException("path");
            }

            var uri = new Uri(path);
            return Uri.UnescapeDataString(Path.GetFileName(uri.AbsolutePath));
        }
    }
}
