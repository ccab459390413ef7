/*
 * Tests the static LogHelper by pointing it at throwaway files, logging, and reading the file
 * back. Each entry is checked as three lines: a timestamp, a message tagged with its severity, and
 * a dashed separator. NewLogFile gives each test a fresh file name and reset settings, because
 * LogHelper's state carries over from one test to the next. LogClosingBoxes wraps a log call that
 * may show a message box, so the test is not left waiting on it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelneLia.BatchPlus;
using Xunit;

namespace BelneLia.BatchPlus.Tests
{
    // LogHelper is static, so all its tests stay in this one class and run one at a time.
    public class LogHelperTests
    {
        private static string NewLogFile()
        {
            // GetTempFileName creates an empty file; deleting it leaves a unique name with no file
            // behind it, so the first Log has to create the file.
            string fileName = Path.GetTempFileName();
            File.Delete(fileName);
            LogHelper.ConfigName(fileName);
            LogHelper.Reset();
            return fileName;
        }

        // A message box blocks until it is closed: a timer started first ticks inside its modal loop.
        private static bool LogClosingBoxes(Func<bool> log, out int boxes)
        {
            int closed = 0;
            // A System.Windows.Forms timer ticks through the message loop, which the modal box
            // keeps running.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // OpenForms is copied first because closing a form changes the collection while it
                // is being enumerated.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    form.Close();
                    closed++;
                }
            };
            timer.Start();
            try
            {
                return log();
            }
            finally
            {
                // Stopping here means no later tick can close forms that belong to other code.
                timer.Stop();
                // Set in finally so the count is assigned even if log throws.
                boxes = closed;
            }
        }

        [Fact]
        public void Log_AppendsThreeLineEntriesTaggedBySeverity()
        {
            string fileName = NewLogFile();

            Assert.True(LogHelper.Log("plain text"));
            Assert.True(LogHelper.Log("warned text", true));
            Assert.True(LogHelper.Log(new InvalidOperationException("thrown text")));

            string[] lines = File.ReadAllLines(fileName);
            // Nine lines means three entries of three lines each.
            Assert.Equal(9, lines.Length);
            for (int i = 0; i < lines.Length; i += 3)
            {
                // Parse throws on a line that is not a date, which fails the test.
                DateTime.Parse(lines[i]);
                Assert.Equal("-----------------------------------------------", lines[i + 2]);
            }
            Assert.Equal("[Error] plain text", lines[1]);
            Assert.Equal("[Warning] warned text", lines[4]);
            Assert.Equal("[Error] thrown text", lines[7]);
        }

        [Fact]
        public void Config_ChoosesFileAppendingAndDefaultSeverity_ResetKeepsFile()
        {
            // The ".set" suffix makes this a different path from the configured name, so the log
            // file comes only from SetLogFile.
            string fileName = NewLogFile() + ".set";
            LogHelper.SetLogFile(fileName);
            LogHelper.ConfigAppended(false);
            LogHelper.ConfigWarning(true);
            LogHelper.Log("overwritten");
            Assert.Equal("[Warning] overwritten", File.ReadAllLines(fileName)[1]);
            // An exception stays an error whatever the default severity.
            LogHelper.Log(new Exception("exception"));
            // Only the exception entry is left, so the earlier write was overwritten and not
            // appended; lines starting with "[" are the message lines.
            Assert.Equal(new[] { "[Error] exception" }, File.ReadAllLines(fileName).Where(l => l.StartsWith("[")));

            // After Reset the SetLogFile path still holds, appending is back on and the default
            // severity is Error again.
            LogHelper.Reset();
            LogHelper.Log("appended");
            Assert.Equal(new[] { "[Error] exception", "[Error] appended" }, File.ReadAllLines(fileName).Where(l => l.StartsWith("[")));
        }

        [Fact]
        public void Log_WithNothingConfiguredOrSetLogFileNullOrEmpty_WritesUnderApplicationData()
        {
            // Under Mono the application-data folder follows XDG_CONFIG_HOME: point it at an empty
            // folder, so the static constructor has to create the log's folder there.
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string configHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            // A new domain runs LogHelper's static constructor again, so it reads the changed
            // XDG_CONFIG_HOME.
            AppDomain domain = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(LogDefault);
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Every subfolder is searched because LogHelper picks the folder under application
                // data.
                Assert.Contains(Directory.GetFiles(appData, "LogFile.txt", SearchOption.AllDirectories),
                    f => File.ReadAllLines(f).Where(l => l.StartsWith("[")).SequenceEqual(
                        new[] { "[Error] default location", "[Error] fallback", "[Error] fallback" }));
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
                if (Directory.Exists(configHome))
                    Directory.Delete(configHome, true);
            }
        }

        private static void LogDefault()
        {
            int boxes;
            // An exception thrown here propagates out of DoCallBack and fails the test.
            if (!LogClosingBoxes(() => LogHelper.Log("default location"), out boxes))
                throw new InvalidOperationException("default log was not written");
            // A null or empty name sets the default log back, whatever file was chosen before.
            foreach (string name in new[] { null, string.Empty })
            {
                // The name set here is a temp file, so the assertion shows SetLogFile replacing it
                // with the default log.
                NewLogFile();
                LogHelper.SetLogFile(name);
                LogClosingBoxes(() => LogHelper.Log("fallback"), out boxes);
            }
        }

        [Fact]
        public void Log_ToMissingFolder_ShowsMessageBoxAndReturnsFalse()
        {
            NewLogFile();
            // The new GUID folder does not exist, so writing the log fails.
            LogHelper.ConfigName(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "LogFile.txt"));
            int boxes;
            Assert.False(LogClosingBoxes(() => LogHelper.Log("lost"), out boxes));
            Assert.Equal(1, boxes);
        }
    }
}
