/*
 * Tests for LogClient in which each test runs its logging calls through Log in a fresh temp
 * folder, then checks the one file's name and line texts. A file opens with a Begin line and
 * closes with an End line and one more line, so slices like texts[1..^2] hold only the test's own
 * texts.
 */
using System;
using System.IO;
using ALREVEX.Log;
using Xunit;

namespace ALREVEX.Log.Tests
{
    // LogClient.Instance is shared, so every test stays in this one class and none runs in parallel.
    public class LogClientTests
    {
        // Logs into a fresh folder under the temp folder and returns the texts of the one file written
        // there, each after its time and colon.
        private static string[] Log(Action calls)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Assert.True(LogClient.Instance.InitLog(folder));
            calls();
            LogClient.Instance.UninitLog();
            // Fails if the folder holds no file or more than one.
            string file = Assert.Single(Directory.GetFiles(folder));
            Assert.Matches(@"^\d+(_\d+){5}\.txt$", Path.GetFileName(file));
            // Read after UninitLog, so the file is expected to be fully written.
            string[] lines = File.ReadAllLines(file);
            Directory.Delete(folder, true);
            foreach (string line in lines)
            {
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\dZ:", line);
            }
            // The time prefix "2024-01-31 12:00:00Z:" is 10 + 1 + 9 + 1 = 21 characters, so
            // Substring(21) leaves only the logged text.
            return Array.ConvertAll(lines, line => line.Substring(21));
        }

        [Fact]
        public void InitLogStartsOneFileAndKeepsItWhenCalledAgain()
        {
            string other = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            bool again = false;
            string[] texts = Log(() => again = LogClient.Instance.InitLog(other));
            Assert.True(again);
            // A second InitLog while logging is active returns true but uses neither the new
            // folder nor a new Begin line.
            Assert.False(Directory.Exists(other));
            Assert.Single(texts, text => text.Contains("Begin"));
            // After UninitLog, a folder where no log file can be created makes InitLog return
            // false.
            Assert.False(LogClient.Instance.InitLog("/proc/self"));
        }

        [Fact]
        public void AddLogWritesLinesInCallOrder()
        {
            string[] texts = Log(() =>
            {
                LogClient.Instance.AddLog("one");
                LogClient.Instance.AddLog("two");
            });
            Assert.Equal(new[] { "one", "two" }, texts[1..^2]);
        }

        [Fact]
        public void AddFormatLogFormatsAndKeepsBracesWithoutArgs()
        {
            string[] texts = Log(() =>
            {
                LogClient.AddFormatLog("{0} message(s)", 2);
                LogClient.AddFormatLog("{0}");
            });
            Assert.Equal(new[] { "2 message(s)", "{0}" }, texts[1..^2]);
        }

        [Fact]
        public void AddMultiLogJoinsValuesAndSkipsNoArgs()
        {
            string[] texts = Log(() =>
            {
                LogClient.AddMultiLog("a", 1, true);
                LogClient.AddMultiLog();
            });
            // A call with no values writes no line.
            Assert.Equal(new[] { "a1True" }, texts[1..^2]);
        }

        [Fact]
        public void UninitLogClosesTheFileCompleteAndInitLogStartsAgain()
        {
            // A full first run checks that a later InitLog starts a new complete file.
            Log(() => { });
            string[] texts = Log(() => LogClient.Instance.AddLog("again"));
            Assert.Equal(4, texts.Length);
            Assert.Contains("Begin", texts[0]);
            Assert.Equal("again", texts[1]);
            Assert.Contains("End", texts[2]);
            // The last line must equal this exact text.
            Assert.Equal("退出日志线程成功", texts[3]);
        }
    }
}
