/*
 * Routes log4net events into a per-process text file in the logs folder under Util.SystemFolder.
 * InitLog4Net applies logging.config once per process, if that file exists. Each constructor call
 * picks a free file name and builds a FileAppender held in static fields, replacing the one every
 * instance forwards to. Layout, Name, Close and DoAppend pass through to that appender and do
 * nothing when no file name could be chosen.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;

namespace GARRETRA.EC.Utilities
{
	public class CompassFileAppender : log4net.Appender.IAppender
	{
		private static string s_LogFileName;
		private static FileAppender s_FileAppender;
		private static bool s_Log4NetInitialized = false;

		public static void InitLog4Net()
		{
			if (s_Log4NetInitialized)
				return;

			System.IO.FileInfo log4netConfigFile = new System.IO.FileInfo(System.IO.Path.Combine(Util.SystemFolder, "logging.config"));
			if (log4netConfigFile.Exists)
			{
				log4net.Config.XmlConfigurator.ConfigureAndWatch(log4netConfigFile);
			}
			// The flag is set even when logging.config is missing, so a later call will not pick
			// up a config file added afterwards.
			s_Log4NetInitialized = true;
		}

		private static string GetLogFileName()
		{
			try
			{
				string logPath = System.IO.Path.Combine(Util.SystemFolder, "logs");
				Directory.CreateDirectory(logPath);

				using (var proc = Process.GetCurrentProcess())
				{
					// Make a check for potential file name conflict
					string filename = System.IO.Path.Combine(logPath, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_log.{1}.txt", proc.ProcessName, proc.Id));
					if (!System.IO.File.Exists(filename))
						return filename;

					// For process app with id 42 the first choice is app_log.42.txt; if that
					// exists, app_log.42.1.txt through app_log.42.999.txt are tried in order.
					for (int i = 1; i < 1000; i++)
					{
						filename = System.IO.Path.Combine(logPath, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_log.{1}.{2}.txt", proc.ProcessName, proc.Id, i));
						if (!System.IO.File.Exists(filename))
							return filename;
					}
				}
			}
			catch (Exception exc)
			{
				Trace.WriteLine("Setup of log file failed." + exc.ToString());
			}
			// Reached when all 1000 names exist or setup threw; the constructor then creates no
			// appender.
			return null;
		}

		public CompassFileAppender()
		{
			s_LogFileName = GetLogFileName();

			if (s_LogFileName != null)
			{
				s_FileAppender = new FileAppender();
				s_FileAppender.SecurityContext = log4net.Core.SecurityContextProvider.DefaultProvider.CreateSecurityContext(this);
				s_FileAppender.File = s_LogFileName;
			}
		}

		public log4net.Layout.ILayout Layout
		{
			get
			{
				ILayout layout = null;
				if (s_FileAppender != null)
				{
					layout = s_FileAppender.Layout;
				}
				return layout;
			}
			set
			{
				if (s_FileAppender != null)
				{
					s_FileAppender.Layout = value;
				}
			}
		}

		public string Name
		{
			get
			{
				if (s_FileAppender != null)
				{
					return s_FileAppender.Name;
				}
				return null;
			}
			set
			{
				if (s_FileAppender != null)
				{
					s_FileAppender.Name = value;
				}
			}
		}

		public void Close()
		{
			if (s_FileAppender != null)
			{
				s_FileAppender.Close();
			}
		}
		
		public void DoAppend(log4net.Core.LoggingEvent loggingEvent)
		{
			if (s_FileAppender != null)
			{
				s_FileAppender.DoAppend(loggingEvent);
			}
		}
	}
}
