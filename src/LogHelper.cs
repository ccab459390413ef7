using System;
using System.IO;
using System.Windows.Forms;

namespace BelneLia.BatchPlus
{
    public class LogHelper
    {
        #region Const Variables

        private const string _File_NAME = @"\LogFile.txt";

        #endregion

        #region Private Variables

        private static string _fileName;
        private static bool _bAppended;
        private static bool _bWarning;
        #endregion

        #region Construct Function

        public LogHelper()
        {
        }

        
        /// <summary>
        /// Runs once before first use. It creates the folder so that opening the default log path
        /// does not fail.
        /// </summary>
        static LogHelper()
        {
            _fileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\BelneLia\Aspen Batch Process Developer\24" + _File_NAME;
            _bAppended = true;
            _bWarning = false;

            // create the application's sub directory under 'Application Data'
            DirectoryInfo directoryInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\BelneLia\Aspen Batch Process Developer\24");
            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }
        }
        #endregion

        #region Public Function

        public static void SetLogFile(string filename)
        {
            if (filename == null || filename.Equals(string.Empty))
            {
                // Null or empty input falls back to the default log under the application-data folder.
                _fileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\BelneLia\Aspen Batch Process Developer\24" + _File_NAME;
                return;
            }

            _fileName = filename;
        }
        #endregion

        #region Config Log Output

        /// <summary>
        /// config the name of log file
        /// </summary>
        public static void ConfigName(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Whether appending new Log into log file
        /// </summary>
        /// <param name="bAppended">True means appending. False means not appending</param>
        public static void ConfigAppended(bool bAppended)
        {
            _bAppended = bAppended;
        }

        public static void ConfigWarning(bool bWarning)
        {
            _bWarning = bWarning;
        }

        /// <summary>
        /// The file name is left as it is; only appending and the default severity are restored.
        /// </summary>
        public static void Reset()
        {
            _bAppended = true;
            _bWarning = false;
        }
        #endregion

        #region Log and Save To File

        /// <summary>
        /// Log function
        /// </summary>
        /// <param name="e">Exception</param>
        public static bool Log(Exception e)
        {
            // Exceptions are always tagged as errors, whatever the configured default severity.
            return LogHelper._SaveToFile(e.Message, LogHelper._fileName, false);
        }
        
        /// <summary>
        /// Log Function
        /// </summary>
        /// <param name="strText">Text string, not exception</param>
        public static bool Log(String strText)
        {
            return LogHelper._SaveToFile(strText, LogHelper._fileName, _bWarning);
        }
       
        /// <summary>
        /// Log Function
        /// </summary>
        /// <param name="strText">Text string, not exception</param>
        /// <param name="bWarning">Warning or Error</param>
        public static bool Log(String strText, bool bWarning)
        {
            return LogHelper._SaveToFile(strText, LogHelper._fileName, bWarning);
        }

        /// <summary>
        /// Save logging into a text file with special name
        /// </summary>
        private static bool _SaveToFile(string strText, string fileName, bool bWarning)
        {
            StreamWriter sw = null;
            try
            {
                string sWarning = "[Warning] ";
                if (!bWarning)
                    sWarning = "[Error] ";
                // The second argument appends when true; when false, each entry overwrites the
                // file, so only the latest entry remains.
                sw = new StreamWriter(fileName, _bAppended);
                // Each entry is three lines: a local timestamp in the current culture's format,
                // the tagged text, and a separator.
                sw.WriteLine(DateTime.Now);
                sw.WriteLine(sWarning + strText);
                sw.WriteLine(@"-----------------------------------------------");
                return true;
            }
            catch (Exception e)
            {
                // Write failures are shown to the user instead of thrown, and the caller receives
                // false.
                MessageBox.Show(e.Message);
                return false;
            }
		    finally
		    {
			    if (sw != null)
			    {
				    // Close flushes the buffered lines and releases the file. It runs even after
				    // the return in the try block or a failed write, so a partial entry may still
				    // be written.
				    sw.Close();
			    }
		    }
        }
        

        #endregion

    }
}
