using System;
using System.Threading.Tasks;
using BiometricDevices.Views;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace AxisService
{
	/// <summary>
	/// The endpoints that may be reached from the internet, through the remote gateway's tunnel; every other
	/// endpoint answers only on the local network.
	/// </summary>
	public static class PublicZone
	{
		private sealed class Marker
		{
		}

		public static TBuilder AllowFromInternet<TBuilder> (TBuilder builder) where TBuilder : IEndpointConventionBuilder
		{
			return builder.WithMetadata (new Marker ());
		}

		/// <summary>
		/// Middleware: a request relayed by the tunnel carries the gateway's hostname as its host; it gets 404
		/// from an endpoint not marked public.
		/// </summary>
		internal static Task Filter (HttpContext ctx, Func<Task> next)
		{
			string host = TunnelClient.Hostname;
			bool remote = !string.IsNullOrEmpty (host) && string.Equals (ctx.Request.Host.Host, host, StringComparison.OrdinalIgnoreCase);
			if (remote && ctx.GetEndpoint ()?.Metadata.GetMetadata<Marker> () == null) {
				ctx.Response.StatusCode = StatusCodes.Status404NotFound;
				return Task.CompletedTask;
			}
			return next ();
		}
	}
}
