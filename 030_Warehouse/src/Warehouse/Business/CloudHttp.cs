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

		/// <summary>One step of a connection test: what was tried and whether it worked.</summary>
		public class TestStep
		{
			public string Name { get; set; }

			public bool Ok { get; set; }

			public string Detail { get; set; }
		}

		/// <summary>Tries the address: that it is one, that the server answers (any HTTP status counts).</summary>
		public static async System.Threading.Tasks.Task<System.Collections.Generic.List<TestStep>> TestAsync (string baseUrl)
		{
			var steps = new System.Collections.Generic.List<TestStep> ();
			bool valid = Uri.TryCreate (baseUrl, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
			steps.Add (new TestStep { Name = Translator.GetString ("Address"), Ok = valid, Detail = baseUrl });
			if (!valid)
				return steps;
			try {
				using HttpClient client = CreateClient (baseUrl, TimeSpan.FromSeconds (15));
				using HttpResponseMessage response = await client.GetAsync (string.Empty);
				steps.Add (new TestStep { Name = Translator.GetString ("Server"), Ok = true, Detail = ((int) response.StatusCode).ToString () });
			} catch (Exception ex) when (ex is HttpRequestException || ex is System.Threading.Tasks.TaskCanceledException) {
				steps.Add (new TestStep { Name = Translator.GetString ("Server"), Ok = false, Detail = Describe (ex, baseUrl) });
			}
			return steps;
		}

		/// <summary>The steps one a line: name, OK or failed, detail.</summary>
		public static string Format (System.Collections.Generic.IEnumerable<TestStep> steps)
		{
			return string.Join (Environment.NewLine, System.Linq.Enumerable.Select (steps, s =>
				$"{s.Name}: {(s.Ok ? Translator.GetString ("OK") : Translator.GetString ("failed"))} {s.Detail}".TrimEnd ()));
		}

		/// <summary>The error of a request to the service, in words for the user.</summary>
		public static string Describe (Exception error, string baseUrl)
		{
			Exception inner = error;
			while (inner is AggregateException || (inner is HttpRequestException && inner.InnerException != null))
				inner = inner.InnerException;
			if (error is System.Threading.Tasks.TaskCanceledException)
				return string.Format (Translator.GetString ("The service at {0} did not answer in time."), baseUrl);
			if (error is HttpRequestException)
				return string.Format (Translator.GetString ("The service at {0} can't be reached: {1}"), baseUrl, inner.Message);
			return inner.Message;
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
