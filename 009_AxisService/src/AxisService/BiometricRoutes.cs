using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Warehouse.Business.Biometrics;

namespace AxisService
{
	/// <summary>
	/// Where the biometric readers on the local network send their readings: the reader's serial number, the
	/// device user id read and whether it was an exit; the answer is the reading's result.
	/// </summary>
	public static class BiometricRoutes
	{
		public static void Map (WebApplication web)
		{
			web.MapPost ("/biometric/reading", (HttpContext ctx, string serial, string user, bool? exit) =>
				Results.Text (BiometricReadings.Receive (serial, user, DateTime.Now, exit ?? false, ctx.Connection.RemoteIpAddress?.ToString ()).Result.ToString ()));
		}
	}
}
