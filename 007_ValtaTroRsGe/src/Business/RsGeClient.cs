using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Warehouse.Business.RsGe
{
	/// <summary>
	/// The calls of the RS.GE waybill service. Each is a POST of a JSON object to
	/// <c>{ServiceUrl}/{method}</c> with the service user ("su") and password ("sp"); the answer is
	/// JSON, or an error object {code, message} with a status other than 200.
	/// </summary>
	public class RsGeClient
	{
		private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds (60) };
		private readonly string user;
		private readonly string password;

		public RsGeClient (string user, string password)
		{
			this.user = user ?? string.Empty;
			this.password = password ?? string.Empty;
		}

		private async Task<HttpResponseMessage> PostAsync (string method, JObject args, CancellationToken ct)
		{
			args ??= new JObject ();
			args ["su"] = user;
			args ["sp"] = password;
			HttpResponseMessage response;
			try {
				response = await http.PostAsync (RsGeServiceSettings.Url.TrimEnd ('/') + "/" + method,
					new StringContent (args.ToString (Formatting.None), Encoding.UTF8, "application/json"), ct);
			} catch (HttpRequestException ex) {
				throw new RsGeException (-1, string.Format (Translator.GetString ("RS.GE cannot be reached: {0}"), ex.Message));
			} catch (TaskCanceledException) when (!ct.IsCancellationRequested) {
				throw new RsGeException (-1, Translator.GetString ("RS.GE did not answer in time."));
			}
			if (response.IsSuccessStatusCode)
				return response;

			string body = await response.Content.ReadAsStringAsync (ct);
			JObject error = null;
			try {
				error = JObject.Parse (body);
			} catch (JsonException) {
			}
			throw new RsGeException ((int?) error?["code"] ?? (int) response.StatusCode,
				(string) error?["message"] ?? string.Format (Translator.GetString ("RS.GE answered {0}."), (int) response.StatusCode));
		}

		private async Task<JToken> CallAsync (string method, JObject args = null, CancellationToken ct = default)
		{
			using HttpResponseMessage response = await PostAsync (method, args, ct);
			return JToken.Parse (await response.Content.ReadAsStringAsync (ct));
		}

		private async Task<List<KeyValuePair<int, string>>> GetListAsync (string method)
		{
			return (await CallAsync (method)).Select (t => new KeyValuePair<int, string> ((int) t ["id"], (string) t ["name"])).ToList ();
		}

		/// <summary>The taxpayer's id on RS.GE (Item1) and the service user's id (Item2).</summary>
		public async Task<(long, long)> CheckServiceUserAsync ()
		{
			JToken answer = await CallAsync ("chek_service_user");
			return ((long) answer ["un_id"], (long) answer ["s_user_id"]);
		}

		public Task<List<KeyValuePair<int, string>>> GetWaybillTypesAsync () => GetListAsync ("get_waybill_types");

		public Task<List<KeyValuePair<int, string>>> GetTransportTypesAsync () => GetListAsync ("get_trans_types");

		public Task<List<KeyValuePair<int, string>>> GetWaybillUnitsAsync () => GetListAsync ("get_waybill_units");

		/// <summary>The name of the taxpayer or person of the tax number; empty when RS.GE knows none.</summary>
		public async Task<string> GetNameFromTinAsync (string tin)
		{
			return (string) (await CallAsync ("get_name_from_tin", new JObject { ["tin"] = tin })) ["name"] ?? string.Empty;
		}

		/// <summary>The waybills suppliers issued to this taxpayer in the period, without their lines.</summary>
		public async Task<List<RsGeIncomingWaybill>> GetBuyerWaybillsAsync (DateTime from, DateTime to)
		{
			JToken answer = await CallAsync ("get_buyer_waybills", new JObject { ["create_date_s"] = from, ["create_date_e"] = to });
			return answer.ToObject<List<RsGeIncomingWaybill>> ();
		}

		/// <summary>A waybill with its lines.</summary>
		public async Task<RsGeIncomingWaybill> GetWaybillAsync (long id)
		{
			return (await CallAsync ("get_waybill", new JObject { ["waybill_id"] = id })).ToObject<RsGeIncomingWaybill> ();
		}

		/// <summary>The printable waybill.</summary>
		public async Task<byte []> GetPdfAsync (long id, CancellationToken ct)
		{
			using HttpResponseMessage response = await PostAsync ("get_print_pdf", new JObject { ["waybill_id"] = id }, ct);
			return await response.Content.ReadAsByteArrayAsync (ct);
		}

		/// <summary>Saves the waybill (a new one when its "id" is 0) and answers its id.</summary>
		public async Task<long> SaveWaybillAsync (JObject waybill)
		{
			return (long) (await CallAsync ("save_waybill", new JObject { ["waybill"] = waybill })) ["id"];
		}

		/// <summary>Activates a saved waybill and answers the number RS.GE gave it.</summary>
		public async Task<string> SendWaybillAsync (long id)
		{
			return (string) (await CallAsync ("send_waybill", new JObject { ["waybill_id"] = id })) ["number"];
		}

		public Task CloseWaybillAsync (long id) => CallAsync ("close_waybill", new JObject { ["waybill_id"] = id });

		public Task CancelWaybillAsync (long id) => CallAsync ("ref_waybill", new JObject { ["waybill_id"] = id });

		/// <summary>Confirms, as the buyer, that the goods of the waybill were received.</summary>
		public Task ConfirmWaybillAsync (long id) => CallAsync ("confirm_waybill", new JObject { ["waybill_id"] = id });
	}
}
