/*
 * Checks that CompassFileAppender, set up through log4net XML in its own repository, writes logged
 * messages into a file under the system folder's logs directory whose name carries the current
 * process id.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using GARRETRA.EC.Utilities;
using log4net;
using Xunit;

namespace Tests.Utilities
{
    public class CompassFileAppenderTests
    {
        [Fact]
        public void AppenderWritesThePerProcessLog()
        {
            var doc = new XmlDocument();
            doc.LoadXml(@"<log4net><appender name='compass' type='GARRETRA.EC.Utilities.CompassFileAppender, Utilities'>
                <layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %message%newline'/></layout></appender>
                <root><level value='INFO'/><appender-ref ref='compass'/></root></log4net>");
            // A repository named by a fresh GUID keeps this configuration apart from any other
            // log4net setup in the test process.
            var repository = LogManager.CreateRepository(Guid.NewGuid().ToString());
            log4net.Config.XmlConfigurator.Configure(repository, doc.DocumentElement);

            string marker = Guid.NewGuid().ToString();
            LogManager.GetLogger(repository.Name, "test").Info(marker);
            // Shutdown closes the repository's appenders, so the message is written out before the
            // log files are searched.
            repository.Shutdown();

            int pid = Process.GetCurrentProcess().Id;
            // The pattern matches any file whose name holds _log. followed by this process id and
            // ends in .txt.
            var logs = Directory.GetFiles(Path.Combine(Util.SystemFolder, "logs"), "*_log." + pid + "*.txt");
            Assert.Contains(logs, f => File.ReadAllText(f).Contains("INFO " + marker));
        }
    }
}
