/*
 * Checks the current business date against fixed start, end and warning dates and requires a named
 * file in the working directory. On failure it throws InvalidLicenseException. EnforceLicense
 * turns any exception from that check into an error dialog and an application shutdown, then
 * throws a new exception to the caller.
 */
using System;
using System.IO;
using Warehouse.Business;
using Warehouse.Business.Licensing;
using Warehouse.Presentation;
using Gtk;

namespace Licensing
{
	public static class LicenseChecker
	{
		public static void ValidateLicense()
		{
			DateTime expiryTime = new DateTime(2017, 2, 31);
			if (expiryTime.CompareTo(BusinessDomain.Now) < 0)
				throw new InvalidLicenseException();

            DateTime startTime = new DateTime(2017, 6, 1);
			if (startTime.CompareTo(BusinessDomain.Now) > 0)
				throw new InvalidLicenseException();

            // After this date a warning is shown, but the check goes on and does not throw.
            DateTime extendTime = new DateTime(2017, 7, 15);
            if (extendTime.CompareTo(BusinessDomain.Now) < 0)
            {
                var dialog = new MessageDialog(
                    null,
                    DialogFlags.DestroyWithParent,
                    MessageType.Error,
                    ButtonsType.Close,
                    "Your license is about to expire. \nPlease contact MimeLix info for a license upgrade.");

                dialog.Run();
                dialog.Destroy();
            }

            // The relative name resolves against the process's current working directory.
            if (!File.Exists("OAXSE"))
				throw new InvalidLicenseException();

        }

		public static void EnforceLicense()
		{
			// The bare catch reacts to every exception, not only InvalidLicenseException. Run
			// blocks until the message is closed, and only then does shutdown begin. The final
			// throw keeps the caller from continuing its startup.
			try
			{
				LicenseChecker.ValidateLicense();
			}
			catch
			{
				SplashScreen.HideSplash();
					MessageDialog md = new MessageDialog(
					null,
					DialogFlags.DestroyWithParent,
					MessageType.Error,
					ButtonsType.Close,
					"Your license has expired. Contact MimeLix info.");
				md.Run();

				Application.Quit();
				PresentationDomain.Quit(true);
				PresentationDomain.CloseAllDialogs();
				throw new Exception();
			}
		}
	}
}
