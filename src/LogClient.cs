/*
 * Queues log lines in memory and writes them to a timestamped text file from one background
 * thread. Every logging call goes through AddLog on the single shared instance, which appends
 * under a lock and signals the writer. InitLog must run first to open the file and start the
 * writer. UninitLog signals the writer to stop, waits for it, then closes the writer and stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
namespace ALREVEX.Log
{
    /// <summary>
    /// Records the UTC time when AddLog ran, not when the writer drains the item.
    /// </summary>
    class LogItem
    {
        public LogItem(string txt)
        {
            time = System.DateTime.UtcNow;
            logTxt = txt;
        }
        public DateTime time;
        public string logTxt;
    }
    public class LogClient
    {
        private LogClient()
        {

        }

        public static LogClient Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Repeat calls return true at once. Each successful start creates a new file named from
        /// local time parts without zero padding. Returns false if opening fails, leaving bInit
        /// false and no thread started.
        /// </summary>
        public bool InitLog(string LogFolder)
        {
            if(true == bInit)
            {
                return true;
            }
            if (!Directory.Exists(LogFolder))
            {
                Directory.CreateDirectory(LogFolder);
            }
            string logPath = Path.Combine(LogFolder, String.Format("{0}_{1}_{2}_{3}_{4}_{5}.txt", System.DateTime.Now.Year,System.DateTime.Now.Month, 
                System.DateTime.Now.Day,System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second));
            try
            {
                fs = new FileStream(logPath, FileMode.Append);
            }
            catch (Exception)
            {
                return false;
            }
            try
            {
                sw = new StreamWriter(fs);
            }
            catch (Exception)
            {
                return false;
            }
            writeThread = new Thread(new ThreadStart(WriteThread));
            writeThread.IsBackground = true;
            writeThread.Start();
            // The writer thread is already running here, so it picks up this line.
            AddLog("***********************Begin****************************");
            bInit = true;
            return true;

        }

        /// <summary>
        /// Event 0 makes the writer drain the remaining items and exit. Join waits up to six
        /// seconds, and closing sw flushes any lines still buffered.
        /// </summary>
        public void UninitLog()
        {
            AddLog("***********************End****************************");
            Thread.Sleep(1);
            threadEvents[0].Set();
            writeThread.Join(6000);
            sw.Close();
            fs.Close();
            bInit = false;


        }

        public void AddLog(string logtxt)
        {
            LogItem logitem = new LogItem(logtxt);
            lock(_instance.logList)
            {
                logList.Add(logitem);
            }
            // Several Sets before one wake count as one, which is enough because the writer drains
            // the whole list each time.
            threadEvents[1].Set();
        }
        public static void AddFormatLog(string strFormat,params object[]args)
        {
            // With no arguments, the text is logged as is, so braces in it are not parsed.
            if(0 == args.Length)
            {
                _instance.AddLog(strFormat);
            }
            else
            {
                _instance.AddLog(String.Format(strFormat, args));
            }

        }
        /// <summary>
        /// Joins each argument's ToString with no separator.
        /// </summary>
        public static void AddMultiLog(params object[] args)
        {
            if(0 == args.Length)
            {
                return;
            }
            String strLog = "";
            foreach(object s in args)
            {
                strLog += s.ToString();
            }
            _instance.AddLog(strLog);
          
        }
        private void WriteThread()
        {
            while (true)
            {
                // ret is 0 for stop, 1 for a new item, or WaitHandle.WaitTimeout after ten
                // seconds. Every case drains the list.
                int ret = WaitHandle.WaitAny(threadEvents, 10000);
              
                LogItem[] items = null;
                lock(logList)
                {
                    // Copying and clearing under the lock keeps the lock short, and file writes
                    // happen outside it.
                    items = logList.ToArray();
                    logList.Clear();
                }
             
                for(int i = 0;i < items.Length;++i)
                {
                    sw.WriteLine(String.Format("{0}:{1}",items[i].time.ToString("u"), items[i].logTxt));
                   
                }

                if (ret == 0)
                {
                    sw.WriteLine(String.Format("{0}:{1}", DateTime.UtcNow.ToString("u"),"退出日志线程成功"));
                    break;
                }
                sw.Flush();
            }
        }
        List<LogItem> logList = new List<LogItem>();

        static LogClient _instance = new LogClient();

        private FileStream fs = null;
        private StreamWriter sw = null;
        private bool bInit = false;

        private Thread writeThread = null;
        /// <summary>
        /// Index 0 is stop and index 1 is a new item. WaitAny reports the lowest set index, so stop
        /// wins when both are set.
        /// </summary>
        private AutoResetEvent[] threadEvents = new AutoResetEvent[] { new AutoResetEvent(false), new AutoResetEvent(false) };
    }
}
