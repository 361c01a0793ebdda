/*
 * Tests a trace file listener, each test in its own temporary directory: one checks that every
 * WriteLine adds one line holding a parseable timestamp and the message, the other that writing
 * past the limit moves the log to a ".old" file, which a later move replaces.
 */
using System;
using System.IO;
using MiteTec.Utility.Tracing;
using Xunit;

namespace MiteTec.Tests
{
    public class TraceFileListenerTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps runs from sharing log files.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "tracelistener-" + Guid.NewGuid().ToString("N"));
        readonly string _file;

        public TraceFileListenerTests()
        {
            Directory.CreateDirectory(_dir);
            _file = Path.Combine(_dir, "trace.log");
        }

        public void Dispose()
        {
            // Recursive delete also removes the ".old" backup.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void WriteLine_AppendsTimestampedLines()
        {
            var listener = new MiteTecTraceFileListener(_file, 1);
            listener.WriteLine("first");
            listener.WriteLine("second");

            string[] lines = File.ReadAllLines(_file);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" first", lines[0]);
            Assert.EndsWith(" second", lines[1]);
            // Removing " first" from the end leaves the prefix, which must parse as a DateTime.
            Assert.True(DateTime.TryParse(lines[0].Substring(0, lines[0].Length - " first".Length), out _));
        }

        [Fact]
        public void Write_PastSizeLimit_MovesFileToOld_ReplacingEarlierBackup()
        {
            var listener = new MiteTecTraceFileListener(_file, 1);
            listener.WriteLine(new string('A', 1100));
            // This write follows the oversized line, which the test expects to find in ".old".
            listener.WriteLine("after first move");
            Assert.Contains(new string('A', 1100), File.ReadAllText(_file + ".old"));
            Assert.DoesNotContain("AAA", File.ReadAllText(_file));

            listener.WriteLine(new string('B', 1100));
            listener.WriteLine("after second move");
            // The second move replaces ".old" with a file holding "after first move" and the B
            // line, so no A line remains.
            Assert.Contains("after first move", File.ReadAllText(_file + ".old"));
            Assert.DoesNotContain("AAA", File.ReadAllText(_file + ".old"));
            Assert.EndsWith(" after second move" + Environment.NewLine, File.ReadAllText(_file));
        }
    }
}
