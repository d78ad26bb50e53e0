using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FeedbackService;
using Gtk;
using Microsoft.AspNetCore.Builder;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Presentation
{
	/// <summary>The Feedback dialog, with the user's description typed and Send clicked.</summary>
	public class SendingFeedbackDialog : Feedback.FeedbackDialog
	{
		public void Describe (string text)
		{
			txtDescription.Buffer.Text = text;
		}

		public void Send ()
		{
			btnSend.Click ();
		}
	}

	public class FeedbackTests : IDisposable
	{
		private readonly string folder = Path.Combine (Path.GetTempPath (), "valtatro-feedback-" + Guid.NewGuid ().ToString ("N"));

		public void Dispose ()
		{
			StoragePaths.UserAppDataFolder = null;
			BusinessDomain.AppConfiguration = null;
			Directory.Delete (folder, true);
		}

		[Fact]
		public async Task SendPostsTheReportToTheServiceAndClearsTheLog ()
		{
			string store = Path.Combine (folder, "reports");
			await using WebApplication service = FeedbackServiceHost.Create (["--Port", "0", "--Store", store, "--Logging:LogLevel:Default", "Warning"]);
			await service.StartAsync ();
			StoragePaths.UserAppDataFolder = folder;
			BusinessDomain.AppConfiguration = new ExeConfigurationHolder { FeedbackServiceUrl = service.Urls.First () + "/Feedback.Service.asmx" };
			File.WriteAllText (ErrorHandling.ErrLogFileName, "<error>The drawer port is closed.</error>");

			SendingFeedbackDialog dialog = Gui.Get (() => new SendingFeedbackDialog ());
			Gui.Run (() => dialog.Describe ("The drawer does not open."));
			Gui.Start (dialog.Send);
			// The thank-you message.
			Gui.WaitFor (() => DialogBase.TopWindow != null);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));

			string report = File.ReadAllText (Directory.GetFiles (store).Single ());
			Assert.Contains ("<Description>The drawer does not open.</Description>", report);
			Assert.Contains (Convert.ToBase64String (Encoding.UTF8.GetBytes ("<error>The drawer port is closed.</error>")), report);
			Assert.False (File.Exists (ErrorHandling.ErrLogFileName));
			Gui.Run (dialog.Dispose);
		}
	}
}
