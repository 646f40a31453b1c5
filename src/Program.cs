/*
 * Loads the saved options before opening the address window, so the first window and every ping
 * loop start with them.
 */
using System;
using System.Windows.Forms;

namespace Pinger2009
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            OptionsVars.GetFromRegistry();
            Application.Run(new ip_form());
        }
    }
}
