/*
 * Keeps the pinger's options in static fields, which start with default values, and persists them
 * as strings under a per-user registry key named after the application. WriteToRegistry saves
 * every field, and GetFromRegistry reads them back. When the key is missing, GetFromRegistry
 * stores the current values so that later reads find them. Failures are shown in a message box,
 * not thrown to the caller.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Pinger2009
{
	static class OptionsVars
	{
		/// <summary>
		/// These defaults stay in use until GetFromRegistry overwrites them. Decimals are saved
		/// with ToString and read back with Decimal.Parse, both in the current culture.
		/// </summary>
		public static decimal TTL = 128;
		public static decimal PacketSize = 32;
		public static decimal LoopPeriod = 32;
		public static decimal TimeOut = 3;
		public static bool Log = true;

		public static void WriteToRegistry()
		{
			try
			{
				using (RegistryKey software = Registry.CurrentUser.OpenSubKey("Software",true))
				using (RegistryKey key = software.CreateSubKey(Properties.Resources.AppName))
				{
					key.SetValue("LoopPeriod", LoopPeriod.ToString(), RegistryValueKind.String);
					key.SetValue("PacketSize", PacketSize.ToString(), RegistryValueKind.String);
					key.SetValue("TTL", TTL.ToString(), RegistryValueKind.String);
					key.SetValue("Log", Log.ToString(), RegistryValueKind.String);
					key.SetValue("TimeOut", TimeOut.ToString(), RegistryValueKind.String);
				}
            }
			catch (Exception e)
			{
				MessageBox.Show("An error occured while trying to save configurations.\nBecause of this, the options would be reset to defaults on the next startup. The error message is:\n\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public static void GetFromRegistry()
		{
			try
			{
				RegistryKey software = Registry.CurrentUser.OpenSubKey("Software");
				RegistryKey key = software.OpenSubKey(Properties.Resources.AppName);
				software.Close();
				// A null key means no options have been saved yet.
				if (key != null)
				{
					try
					{
						// A missing or non-string value becomes null, which Parse rejects. Fields
						// parsed before the failing one keep their new values, and later ones keep
						// their old values.
						TTL = Decimal.Parse(key.GetValue("TTL") as string);
						PacketSize = Decimal.Parse(key.GetValue("PacketSize") as string);
						LoopPeriod = Decimal.Parse(key.GetValue("LoopPeriod") as string);
                        TimeOut = Decimal.Parse(key.GetValue("TimeOut") as string);
                        Log = Boolean.Parse(key.GetValue("Log") as string);
					}
					catch (Exception)
					{
						MessageBox.Show("The options data is corrupted and can't be retrieved.\nOpen the options window and reset to defaults.", "Options corrupted", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					finally
					{
						key.Close();
					}
				}
				else
				{
					MessageBox.Show("There was no configuration data saved to retrieve, the configurations will be reset to defaults.", "No configurations found", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Saves the current field values so the next startup finds a key.
					WriteToRegistry();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show("The application couldn't retrieve the options.\nBecause of this, the options would be reset to defaults. The error message is:\n\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
