/*
 * Drives the program's windows through reflection and simulated clicks. The constructor gives each
 * test a fresh temporary working directory and default options, so the log and help files a test
 * checks are its own. Dispose stops the ping loops of each monitor window, disposes the windows
 * and restores the directory. WaitFor pumps messages until a condition holds, and Boxes closes
 * message boxes as they appear. The tests share the registry, OptionsVars and
 * Application.OpenForms, hence the attribute that runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pinger2009.Tests
{
    /// <summary>
    /// Drives the program's own windows as a user would, pinging 127.0.0.1 only.
    /// </summary>
    public class MonitorTests : IDisposable
    {
        /// <summary>
        /// Captured before the constructor body changes directory, so Dispose can restore it.
        /// </summary>
        private string oldDir = Environment.CurrentDirectory;

        public MonitorTests()
        {
            // A new randomly named folder under the temp path; the log and help tests read their
            // files by relative path from here.
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
            OptionsVars.TTL = 128;
            OptionsVars.PacketSize = 32;
            OptionsVars.LoopPeriod = 32;
            OptionsVars.TimeOut = 3;
            OptionsVars.Log = true;
        }

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f is Pinger2009)
                {
                    // Stopping first ends each background loop at its next check, so none keeps
                    // pinging into a later test; StopPing on a stopped address just returns false.
                    foreach (IPPackage ipp in Get<IPPackage[]>(f, "ips"))
                        ipp.StopPing();
                    Get<Form>(f, "logForm").Dispose();
                }
                f.Dispose();
            }
            Directory.SetCurrentDirectory(oldDir);
        }

        internal static T Get<T>(object o, string field)
        {
            // Reads a non-public instance field by name; with a wrong name GetField returns null
            // and the call throws.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        internal static void Click(object o, string field)
        {
            object c = Get<object>(o, field);
            // Button and ToolStripItem share no PerformClick, so the type decides; anything else
            // fails the ToolStripItem cast.
            if (c is Button) ((Button)c).PerformClick(); else ((ToolStripItem)c).PerformClick();
        }

        internal static void WaitFor(Func<bool> done)
        {
            // Conditions get ten seconds; DoEvents lets timer ticks and painting run meanwhile.
            DateTime end = DateTime.Now.AddSeconds(10);
            bool ok;
            // The last check's result is what gets asserted, so a condition that turns true on the
            // final try still passes.
            while (!(ok = done()) && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(ok);
        }

        /// <summary>Runs act, closing each MessageBox it shows; returns their captions.</summary>
        internal static List<string> Boxes(Action act)
        {
            List<string> captions = new List<string>();
            // A Windows Forms timer ticks through this thread's message loop, which a MessageBox
            // keeps pumping while it waits, so the timer can close a box that is blocking act.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
            closer.Interval = 100;
            closer.Tick += delegate
            {
                // Boxes are found as open forms whose type is named MessageBoxForm, and each
                // caption is recorded before closing.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    captions.Add(f.Text);
                    f.Close();
                }
            };
            closer.Start();
            act();
            closer.Dispose();
            return captions;
        }

        /// <summary>
        /// Rows come as address and description pairs; with an odd count, rows[i + 1] throws on the
        /// last pair.
        /// </summary>
        private static Pinger2009 Open(params string[] rows)
        {
            ip_form ipForm = new ip_form();
            ipForm.Show();
            for (int i = 0; i < rows.Length; i += 2)
                ipForm.dataGridView1.Rows.Add(rows[i], rows[i + 1]);
            Click(ipForm, "btn_start");
            // A rejected grid would leave the address window visible; Single also fails unless
            // exactly one monitor window is open.
            Assert.False(ipForm.Visible);
            return Application.OpenForms.OfType<Pinger2009>().Single();
        }

        private static string Status(Pinger2009 p)
        {
            return p.listView1.Items[0].SubItems[2].Text;
        }

        [Fact]
        public void Start_FirstRunSavesDefaultsAndOpensTheAddressGrid()
        {
            // With false, a missing key is no error, so the test always begins as a first run.
            Registry.CurrentUser.OpenSubKey("Software", true).DeleteSubKeyTree("Pinger2009", false);
            // The first read finds no key, shows one box with this caption and saves defaults,
            // which the next line checks.
            Assert.Equal(new[] { "No configurations found" }, Boxes(OptionsVars.GetFromRegistry));
            Assert.Equal("128", Registry.CurrentUser.OpenSubKey(@"Software\Pinger2009").GetValue("TTL"));
            Assert.Empty(Boxes(OptionsVars.GetFromRegistry));

            // A TTL that is not a number makes the next read report corrupted options.
            Registry.CurrentUser.OpenSubKey(@"Software\Pinger2009", true).SetValue("TTL", "x");
            Assert.Equal(new[] { "Options corrupted" }, Boxes(OptionsVars.GetFromRegistry));
            OptionsVars.WriteToRegistry();

            DataGridView grid = new ip_form().dataGridView1;
            Assert.Equal(new[] { "IP Address", "Description" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
        }

        [Fact]
        public void Start_OpensOneFreshRowPerAddress()
        {
            Pinger2009 p = Open("127.0.0.1", "local");
            Assert.Equal(new[] { "127.0.0.1", "local", "Fresh" }, p.listView1.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Assert.Single(p.listView1.Items.Cast<ListViewItem>());
            Assert.True(Get<Form>(p, "logForm").Visible);
        }

        [Fact]
        public void Start_RefusesARowWithoutAnIPAddress()
        {
            ip_form ipForm = new ip_form();
            ipForm.Show();
            ipForm.dataGridView1.Rows.Add("127.0.0.1", "local");
            ipForm.dataGridView1.Rows.Add("not an ip", "bad");
            // The valid first row does not save the second: one box, no monitor, and the address
            // window stays.
            Assert.Equal(new[] { "Wrong IP address" }, Boxes(() => Click(ipForm, "btn_start")));
            Assert.True(ipForm.Visible);
            Assert.Empty(Application.OpenForms.OfType<Pinger2009>());
        }

        [Fact]
        public void StartAll_PaintsSuccessWhite_StopAllShowsStopped()
        {
            Pinger2009 p = Open("127.0.0.1", "local");
            Click(p, "btn_startall");
            // The loopback answers well within the 3-second timeout, so the row turns Success and
            // white.
            WaitFor(() => Status(p) == "Success");
            Assert.Equal(Color.White, p.listView1.Items[0].BackColor);
            Assert.True(p.AreAllPinging());

            Click(p, "btn_stopall");
            // StopPing sets Stopped at once, but the row shows it only after the form's timer next
            // reads it.
            WaitFor(() => Status(p) == "Stopped");
            Assert.False(p.AreAllPinging());
        }

        [Fact]
        public void StartAll_FailurePaintsRedLogsOnceAndPopsUp()
        {
            // The test relies on a zero timeout making the loopback ping report TimedOut.
            OptionsVars.TimeOut = 0;
            Pinger2009 p = Open("127.0.0.1", "local");
            Click(p, "btn_startall");
            // Hidden before the failure arrives, so Visible below proves the error brought it
            // back.
            p.Hide();
            WaitFor(() => Status(p) == "TimedOut");
            Assert.Equal(Color.Red, p.listView1.Items[0].BackColor);
            Assert.True(p.Visible);

            Control log = Get<Form>(p, "logForm").Controls[0];
            WaitFor(() => log.Text.Contains("127.0.0.1 (local)    Error: TimedOut"));
            // With a 32-second loop period no second ping happens in this extra half second, so a
            // second TimedOut line would mean one reply was written twice.
            for (int i = 0; i < 10; i++) { Application.DoEvents(); Thread.Sleep(50); }
            Assert.Single(log.Text.Split('\n'), l => l.Contains("TimedOut"));
            Assert.Contains("127.0.0.1 (local)    Error: TimedOut", File.ReadAllText("Pinger2009_Log.txt"));
        }

        [Fact]
        public void Failure_StaysHiddenWhenIgnored_AndIsNotLoggedWhenLogIsOff()
        {
            OptionsVars.TimeOut = 0;
            OptionsVars.Log = false;
            Pinger2009 p = Open("127.0.0.1", "local");
            Get<CheckBox>(p, "cb_ignore").Checked = true;
            Click(p, "btn_startall");
            p.Hide();
            WaitFor(() => Status(p) == "TimedOut");
            Assert.False(p.Visible);
            // With Log off PingLoop queues no failure, so neither the log window nor the file
            // receives one.
            Assert.Empty(Get<IPPackage[]>(p, "ips")[0].LogQueue);
            Assert.False(File.Exists("Pinger2009_Log.txt"));
        }

        [Fact]
        public void RowMenu_StartsAndStopsOneAddress()
        {
            Pinger2009 p = Open("127.0.0.1", "local", "127.0.0.1", "second");
            ToolStripItemCollection menu = p.listView1.ContextMenuStrip.Items;
            // With no row selected, Start answers with a Warning box and pings nothing.
            Assert.Equal(new[] { "Warning" }, Boxes(menu[0].PerformClick));

            p.listView1.Items[0].Selected = true;
            Assert.Empty(Boxes(menu[0].PerformClick));
            WaitFor(() => Status(p) == "Success");
            Assert.Equal("Stopped", p.listView1.Items[1].SubItems[2].Text);
            Assert.Equal(Color.White, p.listView1.Items[1].BackColor);
            // A second Start on a row that is already pinging is answered with a Sorry box.
            Assert.Equal(new[] { "Sorry" }, Boxes(menu[0].PerformClick));

            Assert.Empty(Boxes(menu[1].PerformClick));
            WaitFor(() => Status(p) == "Stopped");
            Assert.Equal(new[] { "Sorry" }, Boxes(menu[1].PerformClick));
        }

        [Fact]
        public void ShowHideLog_BringsBackALogClosedByItsCloseBox()
        {
            Pinger2009 p = Open("127.0.0.1", "local");
            Form log = Get<Form>(p, "logForm");
            log.Close();
            Assert.False(log.Visible);
            Click(p, "btn_show_hide_log");
            Assert.True(log.Visible);
            Click(p, "btn_show_hide_log");
            Assert.False(log.Visible);
        }

        [Fact]
        public void Sound_TogglesAndStrikesOutItsButton()
        {
            Pinger2009 p = Open("127.0.0.1", "local");
            Click(p, "btn_sound");
            Assert.False(p.IsSoundEnabled);
            Assert.True(Get<Button>(p, "btn_sound").Font.Strikeout);
            Click(p, "btn_sound");
            Assert.True(p.IsSoundEnabled);
            Assert.False(Get<Button>(p, "btn_sound").Font.Strikeout);
        }

        [Fact]
        public void Tray_CloseBoxHidesBothWindowsShowBringsBack()
        {
            Pinger2009 p = Open("127.0.0.1", "local");
            p.Close();
            Assert.False(p.Visible || Get<Form>(p, "logForm").Visible);
            Click(p, "showToolStripMenuItem");
            Assert.True(p.Visible);
            // A Windows logoff or shutdown is let through by both windows.
            FormClosingEventArgs shutdown = new FormClosingEventArgs(CloseReason.WindowsShutDown, false);
            // OnFormClosing is called directly with a shutdown reason, and one args object goes to
            // both windows, so Cancel still false means neither window cancelled.
            MethodInfo onClosing = typeof(Form).GetMethod("OnFormClosing", BindingFlags.NonPublic | BindingFlags.Instance);
            onClosing.Invoke(p, new object[] { shutdown });
            onClosing.Invoke(Get<Form>(p, "logForm"), new object[] { shutdown });
            Assert.False(shutdown.Cancel);
        }

        [Fact]
        public void Tray_ExitStopsEveryPingAndEndsTheProgram()
        {
            // Exit ends the message loop of Application.Run, so this runs as Main does, on a thread
            // of its own.
            Pinger2009 p = null;
            Thread ui = new Thread(() =>
            {
                ip_form ipForm = new ip_form();
                // Shown fires once Application.Run pumps messages, so every click below runs
                // inside the loop that Exit must end.
                ipForm.Shown += delegate
                {
                    ipForm.dataGridView1.Rows.Add("127.0.0.1", "local");
                    Click(ipForm, "btn_start");
                    p = Application.OpenForms.OfType<Pinger2009>().Single();
                    Click(p, "btn_startall");
                    Click(p, "exitToolStripMenuItem");
                };
                Application.Run(ipForm);
            });
            ui.IsBackground = true;
            ui.Start();
            // Join returning within ten seconds means Exit ended the message loop.
            Assert.True(ui.Join(10000));
            Assert.True(p.IsDisposed);
            Assert.False(Get<IPPackage[]>(p, "ips")[0].IsOperating);
        }

        [Fact]
        public void Help_WritesAndRunsPinghelp()
        {
            Pinger2009 p = Open("127.0.0.1", "local");
            Click(p, "btn_help");
            // Help writes the embedded help resource to Pinghelp.exe in the working directory,
            // byte for byte.
            Assert.Equal(Properties.Resources.help, File.ReadAllBytes("Pinghelp.exe"));
            // Mono runs it as "mono Pinghelp.exe": pkill finds it by its command line, and ends it.
            WaitFor(() =>
            {
                // pkill exits with 0 only when it matched a process, so retrying waits until the
                // started helper exists, then ends it.
                System.Diagnostics.Process kill = System.Diagnostics.Process.Start("pkill", "-f Pinghelp.exe");
                kill.WaitForExit();
                return kill.ExitCode == 0;
            });
        }

        [Fact]
        public void AreAllPinging_IsTrueForAnEmptyList()
        {
            // With no pairs the monitor starts with an empty list, for which AreAllPinging holds.
            Assert.True(Open().AreAllPinging());
        }
    }
}
