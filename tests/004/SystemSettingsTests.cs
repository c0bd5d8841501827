/*
 * Checks SystemSettings: Set enforces ranges and allowed values, names and enum values match
 * without regard to case, Save persists values that a fresh AppDomain reads back, and Reset
 * restores defaults.
 */
using System;
using GARRETRA.EC.Utilities;
using Xunit;

namespace Tests.Utilities
{
    public class SystemSettingsTests
    {
        /// <summary>
        /// ReadSettings runs inside the second AppDomain, so it hands its values back through
        /// SetData rather than a return value.
        /// </summary>
        private static void ReadSettings()
        {
            AppDomain.CurrentDomain.SetData("jobs", SystemSettings.Get("Execution.UserJobLimit"));
            AppDomain.CurrentDomain.SetData("notify", SystemSettings.Get("Session.ConnectNotify"));
        }

        [Fact]
        public void SettingsAreCheckedSavedReloadedAndReset()
        {
            try
            {
                SystemSettings.Set("Execution.UserJobLimit", 20);
                SystemSettings.Set("Session.ConnectNotify", false);
                SystemSettings.Set("Execution.Priority", "high");
                Assert.Equal("High", SystemSettings.Get("execution.priority"));
                Assert.Throws<ArgumentException>(() => SystemSettings.Set("Execution.UserJobLimit", 101));
                Assert.ThrowsAny<ArgumentException>(() => SystemSettings.Set("Execution.Priority", "urgent"));
                Assert.Throws<ArgumentException>(() => SystemSettings.Get("No.Such"));
                SystemSettings.Save();

                // Static state is per AppDomain, so the new one can only see the values through
                // what Save wrote.
                AppDomain other = AppDomain.CreateDomain("reload", null, AppDomain.CurrentDomain.SetupInformation);
                other.DoCallBack(ReadSettings);
                Assert.Equal("20", other.GetData("jobs"));
                Assert.Equal("False", other.GetData("notify"));
                AppDomain.Unload(other);

                SystemSettings.Reset("Execution.UserJobLimit");
                Assert.Equal("10", SystemSettings.Get("Execution.UserJobLimit"));
            }
            finally
            {
                // Resetting every setting and saving again keeps the changed values out of later
                // runs, even when an assertion fails.
                SystemSettings.Reset();
                SystemSettings.Save();
            }
        }
    }
}
