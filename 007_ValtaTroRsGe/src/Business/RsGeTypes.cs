using System;
using System.Collections.Generic;
using ValtaTro.Addins;

namespace Warehouse.Business.RsGe
{
	/// <summary>What the queue still has to do with a document's waybill.</summary>
	public enum RsGeAction
	{
		None = 0,
		Send = 1,
		Cancel = 2,
		Reactivate = 3
	}

	/// <summary>
	/// The state of a waybill on RS.GE, as the service reports it. The files name some states by two
	/// words (an activated waybill is "sent", a saved draft "temporary", a closed one "confirmed");
	/// the second points at the first.
	/// </summary>
	public enum RsGeState
	{
		Unknown = 0,
		Added = Unknown,
		Saved = 1,
		Temporary = Saved,
		Active = 2,
		Sent = Active,
		Closed = 3,
		Confirmed = Closed,
		Cancelled = 4,
		OnTransit = 5,
		Returned = 6
	}

	/// <summary>An error the RS.GE service answered with: its code and message.</summary>
	public class RsGeException : Exception
	{
		public RsGeException (int code, string message)
			: base (message)
		{
			Code = code;
		}

		public int Code { get; }
	}

	/// <summary>A line of a waybill: the goods, their unit, quantity and price.</summary>
	public class RsGeWaybillGood
	{
		public string Name { get; set; } = string.Empty;

		public string BarCode { get; set; } = string.Empty;

		public int UnitId { get; set; }

		public string UnitName { get; set; } = string.Empty;

		public double Quantity { get; set; }

		public double Price { get; set; }
	}

	/// <summary>A waybill a supplier issued to this company; its lines when read in full.</summary>
	public class RsGeIncomingWaybill
	{
		public long Id { get; set; }

		public string Number { get; set; } = string.Empty;

		public DateTime? Date { get; set; }

		public string SellerName { get; set; } = string.Empty;

		public string SellerTin { get; set; } = string.Empty;

		public double Amount { get; set; }

		public List<RsGeWaybillGood> Goods { get; set; } = new List<RsGeWaybillGood> ();
	}

	/// <summary>Where the RS.GE waybill service is: a program setting (ValtaTro.exe.config).</summary>
	[Extension ("/Warehouse/Business/Config")]
	public class RsGeServiceSettings : IConfigurationAddin
	{
		public const string DefaultUrl = "http://127.0.0.1:8087/WayBillService";

		[ConfigurationMember (DefaultUrl)]
		public string ServiceUrl { get; set; } = DefaultUrl;

		public static string Url =>
			BusinessDomain.AppConfiguration?.Addins.TryGetValue (typeof (RsGeServiceSettings), out IConfigurationAddin settings) == true
				? ((RsGeServiceSettings) settings).ServiceUrl : DefaultUrl;
	}
}
