using System;
using System.IO;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace AxisService
{
	/// <summary>
	/// Who calls the web server: the program's users, signed in with their name and password (HTTP Basic),
	/// and the rights they have in the restriction tree.
	/// </summary>
	public static class AxisWebSession
	{
		/// <summary>The restriction node of the waiter app's right.</summary>
		public const string Waiter = "mnuWaiterApp";

		internal const string Scheme = "AxisSession";

		public static readonly JsonSerializerOptions Json = new JsonSerializerOptions (JsonSerializerDefaults.Web);

		public static long UserId (HttpContext ctx)
		{
			return long.Parse (ctx.User.FindFirstValue (ClaimTypes.NameIdentifier) ?? "0");
		}

		public static bool Allowed (HttpContext ctx, string right)
		{
			return ctx.User.Identity?.IsAuthenticated == true && Allowed (UserId (ctx), right);
		}

		/// <summary>Whether the user exists and is not restricted from the right (a right not in the tree is allowed).</summary>
		public static bool Allowed (long userId, string right)
		{
			User user = User.GetById (userId);
			if (user == null)
				return false;
			RestrictionNode node = BusinessDomain.RestrictionTree?.FindNode (right);
			return node == null || node.GetState (user) != UserRestrictionState.Restricted;
		}

		/// <summary>The text of this part's embedded web resource of that name.</summary>
		public static string ResourceText (string name)
		{
			using Stream stream = typeof (AxisWebSession).Assembly.GetManifestResourceStream ("AxisService.Web." + name);
			using StreamReader reader = new StreamReader (stream);
			return reader.ReadToEnd ();
		}

		/// <summary>Signs the caller in from the Authorization: Basic header.</summary>
		internal sealed class BasicHandler : AuthenticationHandler<AuthenticationSchemeOptions>
		{
			public BasicHandler (IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
				: base (options, logger, encoder)
			{
			}

			protected override Task<AuthenticateResult> HandleAuthenticateAsync ()
			{
				if (!AuthenticationHeaderValue.TryParse (Request.Headers.Authorization, out AuthenticationHeaderValue header) ||
					!string.Equals (header.Scheme, "Basic", StringComparison.OrdinalIgnoreCase) || header.Parameter == null)
					return Task.FromResult (AuthenticateResult.NoResult ());
				string pair;
				try {
					pair = Encoding.UTF8.GetString (Convert.FromBase64String (header.Parameter));
				} catch (FormatException) {
					return Task.FromResult (AuthenticateResult.Fail ("Bad credentials"));
				}
				int colon = pair.IndexOf (':');
				User user = colon < 0 ? null : User.GetByName (pair.Substring (0, colon));
				if (user == null || !user.CheckPassword (pair.Substring (colon + 1)))
					return Task.FromResult (AuthenticateResult.Fail ("Bad credentials"));
				ClaimsIdentity identity = new ClaimsIdentity (new [] {
					new Claim (ClaimTypes.NameIdentifier, user.Id.ToString ()), new Claim (ClaimTypes.Name, user.Name) }, AxisWebSession.Scheme);
				return Task.FromResult (AuthenticateResult.Success (new AuthenticationTicket (new ClaimsPrincipal (identity), AxisWebSession.Scheme)));
			}

			protected override Task HandleChallengeAsync (AuthenticationProperties properties)
			{
				Response.Headers.WWWAuthenticate = "Basic realm=\"ValtaTro\"";
				return base.HandleChallengeAsync (properties);
			}
		}
	}
}
