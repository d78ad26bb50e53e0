/*
 * Exposes the waiter app's JSON endpoints under /web/api/waiter and the files that make it
 * installable from a browser. Every API handler first checks AxisWebSession.Allowed against the
 * Waiter restriction and returns a bare 403 if that fails. It then reads the ordering mode from
 * the current settings, and POST handlers also deserialize the request body. The work is handed to
 * WaiterService on a pool thread. A WaiterException becomes a 400 carrying its message, and any
 * other exception is logged and becomes a translated 500. Printing through
 * DeviceManager.FinalizeOperation always runs via UiThread.Run, and only after the service call
 * has succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using BiometricDevices.Views;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant.Waiter;
using Warehouse.Data;
using Warehouse.Presentation;

namespace AxisService;

/// <summary>
/// Waiter surface of the web host. The handlers here are web/JSON adapters only; the
/// restaurant rules live in WaiterService.
/// </summary>
public static class WaiterWebRoutes {
	/// <summary>
	/// Served as-is by MapInstallable; its start_url and scope stay under /web/, and its icon entry
	/// points at the /web/icon.png route mapped next to it.
	/// </summary>
	const string ManifestJson =
		"{\n  \"name\": \"ValtaTro Restaurant\",\n  \"short_name\": \"Restaurant\",\n  \"start_url\": \"/web/waiter\",\n  \"scope\": \"/web/\",\n  \"display\": \"standalone\",\n  \"orientation\": \"portrait\",\n  \"background_color\": \"#0E1116\",\n  \"theme_color\": \"#0E1116\",\n  \"icons\": [ { \"src\": \"/web/icon.png\", \"sizes\": \"512x512\", \"type\": \"image/png\", \"purpose\": \"any\" } ]\n}";

	/// <summary>
	/// Receipt checks this restriction on top of the Waiter check, so a user must pass both to
	/// print.
	/// </summary>
	const string PrintReceiptRestriction = "resSTPrintReceipt";

	/// <summary>
	/// The group requires authorization, while MapInstallable maps on app directly, so those three
	/// routes sit outside that requirement. The async POST handlers return Task&lt;IResult&gt;, so
	/// each lambda awaits the result and then executes it against the context.
	/// </summary>
	public static void Map (IEndpointRouteBuilder app) {
		RouteGroupBuilder g = PublicZone.AllowFromInternet (app.MapGroup ("/web/api/waiter").RequireAuthorization ());
		g.MapGet ("bootstrap", Bootstrap);
		g.MapGet ("orders", Orders);
		g.MapGet ("partners", Partners);
		g.MapGet ("prices", Prices);
		// The :long constraint means a non-numeric id never reaches the handler; the route simply
		// does not match.
		g.MapGet ("image/{itemId:long}", Image);
		g.MapGet ("ingredients/{itemId:long}", Ingredients);
		g.MapGet ("waiters", Waiters);
		g.MapPost ("quote", async (ctx) => await (await Quote (ctx)).ExecuteAsync (ctx));
		MapInstallable (app);
		g.MapPost ("order", async (ctx) => await (await Save (ctx)).ExecuteAsync (ctx));
		g.MapPost ("transfer", async (ctx) => await (await Transfer (ctx)).ExecuteAsync (ctx));
		g.MapPost ("soldout", async (ctx) => await (await SoldOut (ctx)).ExecuteAsync (ctx));
		g.MapPost ("receipt", async (ctx) => await (await Receipt (ctx)).ExecuteAsync (ctx));
	}

	/// <summary>
	/// No body is sent, unlike Receipt's restriction failure, which returns a JSON error with its
	/// 403.
	/// </summary>
	static IResult Forbidden () => Results.StatusCode (403);

	static WaiterOrderingMode Mode () {
		int raw = SettingsHolder.Current ().WaiterOrderingMode;
		// A stored number that is not a defined member of the enum falls back to Office instead of
		// reaching the service as an unknown mode.
		return Enum.IsDefined (typeof (WaiterOrderingMode), raw) ? (WaiterOrderingMode) raw : WaiterOrderingMode.Office;
	}

	static IResult Bootstrap (HttpContext ctx) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		return Results.Json (WaiterService.Bootstrap (AxisWebSession.UserId (ctx), Mode ()), AxisWebSession.Json);
	}

	static IResult Orders (HttpContext ctx, bool? mine) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		// In Table mode the mine query value is ignored and false is passed. Otherwise a missing
		// mine defaults to true, so no parameter gives true and ?mine=false gives false.
		WaiterOrdersResult result = Mode () == WaiterOrderingMode.Table
			? WaiterService.OrdersAndTables (AxisWebSession.UserId (ctx), false)
			: WaiterService.OrdersAndTables (AxisWebSession.UserId (ctx), mine ?? true);
		return Results.Json (new {
			orders = result.Orders,
			tables = result.Tables,
			soldOut = result.SoldOut
		}, AxisWebSession.Json);
	}

	static IResult Partners (HttpContext ctx, string q) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		return Results.Json (new {
			partners = WaiterService.SearchPartners (q, 40)
		}, AxisWebSession.Json);
	}

	static IResult Prices (HttpContext ctx, long partner) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		return Results.Json (new {
			prices = WaiterService.PricesFor (partner)
		}, AxisWebSession.Json);
	}

	static IResult Waiters (HttpContext ctx) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		return Results.Json (new {
			waiters = WaiterService.Waiters (id => AxisWebSession.Allowed (id, AxisWebSession.Waiter))
		}, AxisWebSession.Json);
	}

	/// <summary>
	/// Parses the same request type as Save but calls WaiterService.Quote, prints nothing and
	/// returns only the quote and totals.
	/// </summary>
	static async Task<IResult> Quote (HttpContext ctx) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		WaiterSaveRequest? request;
		try {
			request = await JsonSerializer.DeserializeAsync<WaiterSaveRequest> (ctx.Request.Body, AxisWebSession.Json);
		} catch (JsonException) {
			// Malformed JSON gets an empty 400. A body of the literal null deserializes without
			// error, so the next check also rejects it.
			return Results.BadRequest ();
		}
		if (request == null)
			return Results.BadRequest ();
		try {
			// The user id and mode are read here so the pool-thread delegate captures plain values
			// and does not touch HttpContext, which is not thread-safe.
			long userId = AxisWebSession.UserId (ctx);
			WaiterOrderingMode mode = Mode ();
			WaiterSaveResult result = await Task.Run (() => WaiterService.Quote (userId, request, mode));
			return Results.Json (new { quote = result.Quote, totals = result.Totals }, AxisWebSession.Json);
		} catch (WaiterException ex) {
			return Results.Json (new { error = ex.Message }, AxisWebSession.Json, statusCode: 400);
		} catch (Exception exception) {
			ErrorHandling.LogException (exception);
			return Results.Json (new { error = Translator.GetString ("Something went wrong. Try again.") },
				AxisWebSession.Json, statusCode: 500);
		}
	}

	/// <summary>
	/// A manifest and a service worker that let the waiter app be added to the home screen
	/// as a standalone app.
	/// </summary>
	static void MapInstallable (IEndpointRouteBuilder app) {
		PublicZone.AllowFromInternet (app.MapGet ("/web/waiter.webmanifest", ctx => {
			ctx.Response.ContentType = "application/manifest+json; charset=utf-8";
			ctx.Response.Headers.CacheControl = "no-cache";
			return ctx.Response.WriteAsync (ManifestJson);
		}));
		PublicZone.AllowFromInternet (app.MapGet ("/web/waiter-sw.js", async ctx => {
			ctx.Response.ContentType = "text/javascript; charset=utf-8";
			ctx.Response.Headers.CacheControl = "no-cache";
			await ctx.Response.WriteAsync (AxisWebSession.ResourceText ("waiter-sw.js"));
		}));
		PublicZone.AllowFromInternet (app.MapGet ("/web/icon.png", ctx => {
			// ResourcesAssembly may be null and the resource may be missing; both leave source
			// null and produce a 404.
			using var source = DataHelper.ResourcesAssembly?.GetManifestResourceStream (FormHelper.GetResourceName ("Icons.Icon.png"));
			if (source == null) {
				ctx.Response.StatusCode = StatusCodes.Status404NotFound;
				return Task.CompletedTask;
			}
			// The resource is copied into memory and written as one array. The response may be
			// cached publicly for 86400 seconds, which is one day.
			using var buffer = new MemoryStream ();
			source.CopyTo (buffer);
			ctx.Response.ContentType = "image/png";
			ctx.Response.Headers.CacheControl = "public, max-age=86400";
			return ctx.Response.Body.WriteAsync (buffer.ToArray ()).AsTask ();
		}));
	}

	static IResult Ingredients (HttpContext ctx, long itemId) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		return Results.Json (new {
			ingredients = WaiterService.Ingredients (itemId)
		}, AxisWebSession.Json);
	}

	/// <summary>
	/// The product's picture: the one from the first lookup when there is one, else the one
	/// from the second.
	/// </summary>
	static IResult Image (HttpContext ctx, long itemId) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		// ItemImage.Get is called with true first and with false only when that returns null.
		ItemImage? image = ItemImage.Get (itemId, 0, true) ?? ItemImage.Get (itemId, 0, false);
		if (image?.Data == null || image.Data.Length == 0)
			return Results.NotFound ();
		string format = (image.Format ?? string.Empty).Trim ().ToLowerInvariant ();
		// A value already starting with image/ is kept as it is. After trimming and lowercasing, "
		// PNG " becomes image/png, and anything else, including an empty format, is sent as
		// image/jpeg.
		string mimeType = format.StartsWith ("image/") ? format
			: format == "png" ? "image/png" : "image/jpeg";
		// The header marks the image private and cacheable for one hour.
		ctx.Response.Headers ["Cache-Control"] = "private, max-age=3600";
		return Results.Bytes (image.Data, mimeType);
	}

	/// <summary>
	/// Hands an order over to another waiter.
	/// </summary>
	static async Task<IResult> Transfer (HttpContext ctx) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		WaiterTransferRequest? request;
		try {
			request = await JsonSerializer.DeserializeAsync<WaiterTransferRequest> (ctx.Request.Body, AxisWebSession.Json);
		} catch (JsonException) {
			return Results.BadRequest ();
		}
		if (request == null)
			return Results.BadRequest ();
		// A ToUserId of zero or less skips this check and goes to the service unchanged; only a
		// positive id must belong to a user with Waiter access.
		if (request.ToUserId > 0 && !AxisWebSession.Allowed (request.ToUserId, AxisWebSession.Waiter))
			return Results.Json (new { error = Translator.GetString ("The waiter does not exist.") }, AxisWebSession.Json, statusCode: 400);
		try {
			long userId = AxisWebSession.UserId (ctx);
			WaiterOrderingMode mode = Mode ();
			await Task.Run (() => WaiterService.Transfer (userId, request, mode));
			return Results.Json (new { ok = true }, AxisWebSession.Json);
		} catch (WaiterException ex) {
			return Results.Json (new { error = ex.Message }, AxisWebSession.Json, statusCode: 400);
		} catch (Exception exception) {
			ErrorHandling.LogException (exception);
			return Results.Json (new { error = Translator.GetString ("Something went wrong. Try again.") },
				AxisWebSession.Json, statusCode: 500);
		}
	}

	/// <summary>
	/// Item-sold-out tap. Returns the full current sold-out set.
	/// </summary>
	static async Task<IResult> SoldOut (HttpContext ctx) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		WaiterSoldOutRequest? request;
		try {
			request = await JsonSerializer.DeserializeAsync<WaiterSoldOutRequest> (ctx.Request.Body, AxisWebSession.Json);
		} catch (JsonException) {
			return Results.BadRequest ();
		}
		// Item ids of zero or less are rejected before the service is called.
		if (request == null || request.ItemId <= 0)
			return Results.BadRequest ();
		try {
			// The service returns the whole current set of sold-out ids, not only the one changed.
			var ids = await Task.Run (() => WaiterService.SetSoldOut (request.ItemId, request.SoldOut));
			return Results.Json (new { soldOut = ids }, AxisWebSession.Json);
		} catch (WaiterException ex) {
			return Results.Json (new { error = ex.Message }, AxisWebSession.Json, statusCode: 400);
		} catch (Exception exception) {
			ErrorHandling.LogException (exception);
			return Results.Json (new { error = Translator.GetString ("Something went wrong. Try again.") },
				AxisWebSession.Json, statusCode: 500);
		}
	}

	/// <summary>
	/// Only TableId is validated by Receipt; a PartnerId of zero is passed through.
	/// </summary>
	sealed class ReceiptRequest {
		public long TableId { get; set; }
		public long PartnerId { get; set; }
	}

	static async Task<IResult> Receipt (HttpContext ctx) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		if (!AxisWebSession.Allowed (ctx, PrintReceiptRestriction))
			return Results.Json (new { error = Translator.GetString ("This user cannot print receipts.") },
				AxisWebSession.Json, statusCode: 403);
		ReceiptRequest? request;
		try {
			request = await JsonSerializer.DeserializeAsync<ReceiptRequest> (ctx.Request.Body, AxisWebSession.Json);
		} catch (JsonException) {
			return Results.BadRequest ();
		}
		if (request == null || request.TableId <= 0)
			return Results.BadRequest ();
		FinalizeOperationOptions options;
		try {
			long userId = AxisWebSession.UserId (ctx);
			// Options are built on a pool thread, and any failure here returns before anything is
			// sent to a device.
			options = await Task.Run (() => WaiterService.PrintReceiptOptions (userId, request.TableId, request.PartnerId));
		} catch (WaiterException ex) {
			return Results.Json (new { error = ex.Message }, AxisWebSession.Json, statusCode: 400);
		} catch (Exception exception) {
			ErrorHandling.LogException (exception);
			return Results.Json (new { error = Translator.GetString ("Something went wrong. Try again.") },
				AxisWebSession.Json, statusCode: 500);
		}
		try {
			// FinalizeOperation is marshalled through UiThread.Run rather than called from the
			// request thread.
			await UiThread.Run (() => {
				BusinessDomain.DeviceManager.FinalizeOperation (options);
				return true;
			});
		} catch (Exception exception) {
			ErrorHandling.LogException (exception);
			// A print failure still answers 200, with ok false and the raw exception message
			// instead of the translated text used elsewhere.
			return Results.Json (new { ok = false, error = exception.Message }, AxisWebSession.Json);
		}
		return Results.Json (new { ok = true }, AxisWebSession.Json);
	}

	static async Task<IResult> Save (HttpContext ctx) {
		if (!AxisWebSession.Allowed (ctx, AxisWebSession.Waiter))
			return Forbidden ();
		WaiterSaveRequest? request;
		try {
			request = await JsonSerializer.DeserializeAsync<WaiterSaveRequest> (ctx.Request.Body, AxisWebSession.Json);
		} catch (JsonException) {
			return Results.BadRequest ();
		}
		if (request == null)
			return Results.BadRequest ();
		WaiterSaveResult result;
		try {
			long userId = AxisWebSession.UserId (ctx);
			WaiterOrderingMode mode = Mode ();
			// The third argument is fixed to true here. Quote calls WaiterService.Quote instead
			// and never prints.
			result = await Task.Run (() => WaiterService.Save (userId, request, true, mode));
		} catch (WaiterException ex) {
			return Results.Json (new { error = ex.Message }, AxisWebSession.Json, statusCode: 400);
		} catch (Exception exception) {
			ErrorHandling.LogException (exception);
			return Results.Json (new { error = Translator.GetString ("Something went wrong. Try again.") },
				AxisWebSession.Json, statusCode: 500);
		}

		// Print is set only when the service asks for printing. A failure does not undo the save:
		// the order is still returned, with printFailed set to true.
		if (result.Print != null) {
			try {
				await UiThread.Run (() => {
					BusinessDomain.DeviceManager.FinalizeOperation (result.Print);
					return true;
				});
			} catch (Exception exception) {
				ErrorHandling.LogException (exception);
				result.PrintFailed = true;
			}
		}

		// missing comes from the service result unchanged, next to the saved order.
		return Results.Json (new {
			order = result.Order,
			printFailed = result.PrintFailed,
			missing = result.Missing
		}, AxisWebSession.Json);
	}
}
