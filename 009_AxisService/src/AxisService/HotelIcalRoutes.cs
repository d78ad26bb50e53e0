using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Warehouse.Business.Resv;

namespace AxisService
{
	/// <summary>
	/// The hotel's export links (<see cref="HotelIcalExport.PathFor"/>): the nights a room is held, as the iCal
	/// feed a booking channel reads; reachable from the internet through the tunnel.
	/// </summary>
	public static class HotelIcalRoutes
	{
		public static void Map (WebApplication web)
		{
			PublicZone.AllowFromInternet (web.MapGet ("/hotel/ical/{token}/{key}/{room:long}.ics", (string token, string key, long room) => {
				string feed = HotelIcalExport.Feed (token, key, room);
				return feed == null ? Results.NotFound () : Results.Text (feed, "text/calendar; charset=utf-8");
			}));
		}
	}
}
