/*
 * Covers three shared helpers. WorkerQueue must run each queued event exactly once on its own
 * named threads. SSHCommand must run a command on a local SSH server and return its output.
 * IPAddressComparer must order addresses by their bytes.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GeneralTools;
using QuadaTra;
using WorkerThread;
using Xunit;

namespace CalneRexTools.Tests
{
    public class PublicCallsTests
    {
        /// <summary>
        /// Stores the name of the thread that ran it, then reports success so the test's Completed
        /// handler hears of it.
        /// </summary>
        private class Recorder : ExecuteEvent<int>
        {
            public string ThreadName;

            public override bool Execute()
            {
                ThreadName = Thread.CurrentThread.Name;
                OnCompleted(EventArgs.Empty, true);
                return true;
            }
        }

        [Fact]
        public void QueueRunsEveryEventOnItsWorkers()
        {
            Recorder[] events = Enumerable.Range(0, 5).Select(i => new Recorder { Data = i }).ToArray();
            ConcurrentBag<Recorder> completed = new ConcurrentBag<Recorder>();
            // Two workers; the assertion below expects their threads to be named Worker0 and
            // Worker1.
            using (WorkerQueue<int> queue = new WorkerQueue<int>(2))
            {
                foreach (Recorder ev in events)
                {
                    ev.Completed += (sender, result, e) => completed.Add((Recorder)sender);
                    queue.put(ev);
                }
                // Waits up to ten seconds for all five completions before the queue is disposed.
                Assert.True(SpinWait.SpinUntil(() => completed.Count == events.Length, 10000));
            }
            // The bag's order is arbitrary, so both sides are sorted by Data; this shows each
            // event completed exactly once.
            Assert.Equal(events.OrderBy(ev => ev.Data), completed.OrderBy(ev => ev.Data));
            Assert.All(events, ev => Assert.Matches("^Worker[01]$", ev.ThreadName));
        }

        [Fact]
        public void SshCommandRunsOnTheDeviceAndReturnsItsOutput()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // Any log written during the call lands in a folder the finally block deletes.
            WriteToLog.LogPath = Path.Combine(dir, "Log");
            try
            {
                string result = new SSHCommand("127.0.0.1", "calnerextest", "calnerex-test-pw").ExecuteCmd("echo $((6*7)) $(whoami)", Encoding.UTF8);

                // The trailing newline from echo is kept in the result.
                Assert.Equal("42 calnerextest\n", result);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AddressesSortByteByByte()
        {
            IPAddress[] ips = new[] { "10.0.0.10", "9.0.0.1", "10.0.0.9" }.Select(IPAddress.Parse).ToArray();

            Array.Sort(ips, new IPAddressComparer());

            Assert.Equal(new[] { "9.0.0.1", "10.0.0.9", "10.0.0.10" }, ips.Select(ip => ip.ToString()));
        }
    }
}
