using System;
using System.Linq;
using System.Net.Http;

namespace Warehouse.Business
{
	/// <summary>
	/// The HTTP clients of the program's online services.
	/// </summary>
	public static class CloudHttp
	{
		/// <summary>
		/// A client for the service at the base address (none when null), giving up a request after
		/// the timeout (HttpClient's own when not given). An address that is not a URL names the
		/// setting that holds it (see <see cref="ResolveUrl"/>).
		/// </summary>
		public static HttpClient CreateClient (string baseUrl, TimeSpan timeout = default)
		{
			HttpClient client = new HttpClient ();
			if (!string.IsNullOrEmpty (baseUrl))
				client.BaseAddress = new Uri (ResolveUrl (baseUrl));
			if (timeout > TimeSpan.Zero)
				client.Timeout = timeout;
			return client;
		}

		/// <summary>
		/// The URL given; else the value of the setting of that name (a property of the configuration or
		/// of one of its add-ins), ending in "/" so that the service's relative paths go under it.
		/// </summary>
		public static string ResolveUrl (string url)
		{
			if (Uri.IsWellFormedUriString (url, UriKind.Absolute))
				return url;
			ConfigurationHolder config = BusinessDomain.AppConfiguration;
			string value = config == null ? null : new object [] { config }.Concat (config.Addins.Values)
				.Select (o => o.GetType ().GetProperty (url)?.GetValue (o) as string).FirstOrDefault (v => !string.IsNullOrEmpty (v));
			if (value == null)
				throw new InvalidOperationException (string.Format (Translator.GetString ("The setting {0} holds no service address."), url));
			return value.EndsWith ('/') ? value : value + "/";
		}
	}
}
