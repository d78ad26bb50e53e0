using System;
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
		/// the timeout (HttpClient's own when not given).
		/// </summary>
		public static HttpClient CreateClient (string baseUrl, TimeSpan timeout = default)
		{
			HttpClient client = new HttpClient ();
			if (!string.IsNullOrEmpty (baseUrl))
				client.BaseAddress = new Uri (baseUrl);
			if (timeout > TimeSpan.Zero)
				client.Timeout = timeout;
			return client;
		}
	}
}
