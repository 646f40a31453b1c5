/*
 * Checks that the options dialog saves its values. The test sets every control and confirms with
 * OK, then reloads the shared OptionsVars from the registry and compares them. It then opens a new
 * dialog, resets it to defaults and confirms again.
 */
using System.Windows.Forms;
using Xunit;
using static Pinger2009.Tests.MonitorTests;

namespace Pinger2009.Tests
{
    public class OptionsTests
    {
        private static void Reload()
        {
            // Setting the numbers to 7, which matches none of the expected values, means the later
            // asserts pass only if GetFromRegistry replaces them.
            OptionsVars.TTL = OptionsVars.PacketSize = OptionsVars.LoopPeriod = OptionsVars.TimeOut = 7;
            OptionsVars.Log = false;
            // The reload goes through the Boxes helper, whose result must be empty.
            Assert.Empty(Boxes(OptionsVars.GetFromRegistry));
        }

        [Fact]
        public void Ok_SavesEveryValueForTheNextStart_ResetToDefaultsSavesTheDefaults()
        {
            options_form f = new options_form();
            f.Show();
            Get<NumericUpDown>(f, "nud_ttl").Value = 64;
            Get<NumericUpDown>(f, "nud_packetsize").Value = 100;
            Get<NumericUpDown>(f, "nud_loopperiod").Value = 5;
            Get<NumericUpDown>(f, "nud_timeout").Value = 2;
            Get<CheckBox>(f, "cb_log").Checked = false;
            Click(f, "btn_ok");
            Reload();
            // The expected values are written as decimals because the object comparison needs the
            // exact type to match.
            Assert.Equal(new object[] { 64m, 100m, 5m, 2m, false },
                new object[] { OptionsVars.TTL, OptionsVars.PacketSize, OptionsVars.LoopPeriod, OptionsVars.TimeOut, OptionsVars.Log });

            f = new options_form();
            f.Show();
            // A new form loads the TTL saved above, not the default.
            Assert.Equal(64m, Get<NumericUpDown>(f, "nud_ttl").Value);
            Click(f, "btn_defaults");
            Click(f, "btn_ok");
            Reload();
            Assert.Equal(new object[] { 128m, 32m, 32m, 3m, true },
                new object[] { OptionsVars.TTL, OptionsVars.PacketSize, OptionsVars.LoopPeriod, OptionsVars.TimeOut, OptionsVars.Log });
        }
    }
}
