/*
 * Tests the built-in web service over HTTP. Each test turns the gateway on with port 0 through the
 * shared settings and starts the server with ApplyConfigurationAsync. Dispose stops the server
 * again before the base class tears down the database. The waiter ordering rules are checked
 * directly through WaiterService. The tunnel is checked against a GuardServer host started in the
 * same process.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AxisService;
using BiometricDevices.Views;
using GuardServer;
using Microsoft.AspNetCore.Builder;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant.Waiter;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.AxisService
{
	/// <summary>The web service over a database of its own, on a free loopback port.</summary>
	public class AxisServiceTests : DatabaseTest
	{
		private readonly SettingsHolder settings;

		public AxisServiceTests ()
		{
			settings = SettingsHolder.Current ();
			settings.GatewayEnabled = true;
			// Port 0 lets the server take any free port; the tests read the chosen one back
			// through AxisWebServer.Port.
			settings.WebPort = 0;
		}

		public override void Dispose ()
		{
			// Stopped before base.Dispose, so the server is down before the base class disposes of
			// the test database.
			AxisWebServer.Stop ();
			base.Dispose ();
		}

		[Fact]
		public async Task WaiterRouteNeedsSignInAndThenAnswers ()
		{
			await AxisWebServer.ApplyConfigurationAsync ();
			Assert.True (AxisWebServer.IsRunning, AxisWebServer.Error);
			string url = AxisWebServer.Addresses (AxisWebServer.Port).Single () + "web/api/waiter/bootstrap";
			Assert.StartsWith ("http://127.0.0.1:", url);

			using HttpClient http = new HttpClient ();
			// Without credentials the route must answer 401. The Basic header then carries the
			// user admin with an empty password, which is the text "admin:" in Base64.
			Assert.Equal (HttpStatusCode.Unauthorized, (await http.GetAsync (url)).StatusCode);
			http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue ("Basic", Convert.ToBase64String (Encoding.UTF8.GetBytes ("admin:")));
			string body = await http.GetStringAsync (url);
			Assert.Contains ("\"name\":\"admin\"", body);
		}

		[Fact]
		public async Task WaiterAppIconIsServed ()
		{
			Warehouse.Presentation.FormHelper.Init (new global::ValtaTro.Resources.ResourceHandler ());
			await AxisWebServer.ApplyConfigurationAsync ();
			using HttpClient http = new HttpClient ();
			HttpResponseMessage icon = await http.GetAsync (AxisWebServer.Addresses (AxisWebServer.Port).Single () + "web/icon.png");

			Assert.Equal (HttpStatusCode.OK, icon.StatusCode);
			Assert.Equal ("image/png", icon.Content.Headers.ContentType.MediaType);
		}

		[Fact]
		public void InOfficeModeOnlyTheTablesWaiterAddsToItsOrder ()
		{
			Item item = new Item { Code = "1", Name = "Coffee", PriceOut = 2.5 }.CommitChanges ();
			User other = new User { Name = "waiter2" }.CommitChanges ();
			long table = Location.GetAll ().First ().Id;
			WaiterSaveRequest request = new WaiterSaveRequest { TableId = table, Lines = { new WaiterLine { ItemId = item.Id, Quantity = 2 } } };

			// User 1 saves two coffees at 2.5 each, so the total is 2 × 2.5 = 5. In Office mode
			// the other user may not add to that table's order, so the same request throws. In
			// Table mode the request is added again, giving 10.
			WaiterSaveResult saved = WaiterService.Save (1, request, true, WaiterOrderingMode.Office);

			Assert.Equal (5, saved.Order.Total);
			Assert.Throws<WaiterException> (() => WaiterService.Save (other.Id, request, true, WaiterOrderingMode.Office));
			Assert.Equal (10, WaiterService.Save (other.Id, request, true, WaiterOrderingMode.Table).Order.Total);
		}

		[Fact]
		public async Task TunnelReportsConnectedThroughTheGateway ()
		{
			await using WebApplication server = GuardServerHost.Create (["--Port", "0", "--ApiKey", "test-key", "--Logging:LogLevel:Default", "Warning"]);
			await server.StartAsync ();
			// RunContinuationsAsynchronously keeps the awaiting test from continuing inline on
			// whichever thread raises StateChanged.
			TaskCompletionSource connected = new TaskCompletionSource (TaskCreationOptions.RunContinuationsAsynchronously);
			EventHandler handler = (o, e) => {
				if (TunnelClient.Current == TunnelClient.TunnelState.Connected)
					connected.TrySetResult ();
			};
			TunnelClient.StateChanged += handler;
			try {
				// Points the tunnel at the in-process gateway. The finally block clears these
				// settings and unhooks the handler, so later tests start without a tunnel.
				settings.TunnelServerUrl = server.Urls.First ();
				settings.TunnelHostname = "shop.test";
				settings.TunnelApiKey = "test-key";
				await AxisWebServer.ApplyConfigurationAsync ();
				// The wait for the Connected state is bounded to ten seconds; if it does not come,
				// WaitAsync throws TimeoutException and the test fails.
				await connected.Task.WaitAsync (TimeSpan.FromSeconds (10));

				Assert.Equal ("shop.test", TunnelClient.Hostname);
				using HttpClient http = new HttpClient ();
				using HttpRequestMessage request = new HttpRequestMessage (HttpMethod.Get, server.Urls.First () + "/web/waiter.webmanifest");
				// The request goes to the gateway's own address, while the Host header names the
				// tunnel hostname; the test expects OK for the manifest under that host.
				request.Headers.Host = "shop.test";
				Assert.Equal (HttpStatusCode.OK, (await http.SendAsync (request)).StatusCode);
			} finally {
				TunnelClient.StateChanged -= handler;
				settings.TunnelServerUrl = settings.TunnelHostname = settings.TunnelApiKey = string.Empty;
			}
		}
	}
}
