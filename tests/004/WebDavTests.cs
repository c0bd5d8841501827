/*
 * Runs an apache2 WebDAV server as a class fixture and checks the WebDAV client against it:
 * upload, metadata, copy, move, listing, download and delete, plus DavPath's href parsing.
 * DavServer passes its temporary root folder and port to the server process through the DAV_ROOT
 * and DAV_PORT environment variables, and the tests build every href from the Root URL it exposes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using GARRETRA.EC.Utilities.WebDAV;
using Xunit;

namespace Tests.Utilities
{
    /// <summary>Runs Apache mod_dav (dav.conf beside this file) on a free loopback port for the class.</summary>
    public sealed class DavServer : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "dav-" + Guid.NewGuid().ToString("N"));
        private readonly int m_Port;

        public DavServer()
        {
            Directory.CreateDirectory(Path.Combine(m_Root, "www"));
            // The folder is opened to all users so the server process can read and write it under
            // whatever account it runs.
            Process.Start("chmod", "-R 777 " + m_Root).WaitForExit();
            // Binding to port 0 lets the system pick a free port, which is released again and
            // handed to the server.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            m_Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Apache("start");
            // The loop polls up to 50 times at 100 ms for httpd.pid in the root before the fixture
            // goes on.
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(m_Root, "httpd.pid")); i++)
                Thread.Sleep(100);
            Root = String.Format("http://127.0.0.1:{0}/", m_Port);
        }

        public string Root { get; private set; }

        public void Dispose()
        {
            Apache("stop");
            try { Directory.Delete(m_Root, true); } catch (IOException) { }
        }

        /// <summary>
        /// CallerFilePath fills here with this source file's path at compile time, which is how
        /// dav.conf is found beside it.
        /// </summary>
        private void Apache(string command, [CallerFilePath] string here = null)
        {
            var psi = new ProcessStartInfo("apache2", String.Format("-f \"{0}\" -k {1}", Path.Combine(Path.GetDirectoryName(here), "dav.conf"), command)) { UseShellExecute = false };
            psi.EnvironmentVariables["DAV_ROOT"] = m_Root;
            psi.EnvironmentVariables["DAV_PORT"] = m_Port.ToString();
            Process.Start(psi).WaitForExit();
        }
    }

    public class WebDavTests : IClassFixture<DavServer>
    {
        private readonly string m_Root;
        /// <summary>
        /// Every request uses a credential with an empty user name and password.
        /// </summary>
        private readonly DavContext m_Context = new DavContext(new NetworkCredential("", ""));

        public WebDavTests(DavServer server)
        {
            m_Root = server.Root;
        }

        [Fact]
        public void FilesGoUpAndDownAndAroundTheServer()
        {
            string local = Path.GetTempFileName();
            File.WriteAllText(local, "hello dav");
            // The returned href of the docs collection is used as a prefix, with file names
            // appended directly.
            string folder = DavCollection.CreateCollectionInfo(m_Root + "docs", m_Context).Href;
            string href = folder + "a.txt";

            DavFile.CopyFileToDav(local, href, m_Context);
            var info = new DavFileInfo(href, m_Context);
            Assert.True(info.Exists);
            // 9 is the byte length of hello dav.
            Assert.Equal(9, info.Length);
            Assert.InRange(DavResource.GetLastModifiedTimeUtc(href, m_Context), DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(5));
            Assert.InRange(DavResource.GetCreationDateUtc(href, m_Context), DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(5));

            info.CopyTo(folder + "b.txt");
            DavFile.Move(folder + "b.txt", folder + "c.txt", m_Context);
            Assert.Equal(new[] { folder + "a.txt", folder + "c.txt" }, Sorted(DavCollection.GetFiles(folder, m_Context)));
            // With false as the last argument, Copy refuses to overwrite the existing c.txt and
            // throws IOException.
            Assert.Throws<IOException>(() => DavFile.Copy(href, folder + "c.txt", m_Context, false));

            DavFile.CopyFileToLocal(folder + "c.txt", local, m_Context);
            Assert.Equal("hello dav", File.ReadAllText(local));

            info.Delete();
            Assert.False(DavFile.Exists(href, m_Context));
            // After the delete, docs is the only collection listed under the root.
            Assert.Equal(new[] { folder }, DavCollection.GetCollections(m_Root, m_Context));
        }

        [Fact]
        public void DavPathSplitsAndJoinsHrefs()
        {
            Assert.Equal("http://h:81/a/b/c.txt", DavPath.Combine("http://h:81/a/b", "c.txt"));
            // GetDirectoryName keeps only the path part of the URL, and GetFileName decodes %20 to
            // a space.
            Assert.Equal("/a/b", DavPath.GetDirectoryName("http://h:81/a/b/c.txt"));
            Assert.Equal("my file.txt", DavPath.GetFileName("http://h:81/a/my%20file.txt"));
            Assert.Equal("my file.txt", new DavFileInfo("http://h:81/a/my%20file.txt", m_Context).Name);
        }

        /// <summary>
        /// The listing is sorted ordinally in place, so the comparison does not depend on the order
        /// the server returns.
        /// </summary>
        private static string[] Sorted(string[] hrefs)
        {
            Array.Sort(hrefs, StringComparer.Ordinal);
            return hrefs;
        }
    }
}
