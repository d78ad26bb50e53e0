using System;
using System.Collections.Generic;

namespace Warehouse.Business.Labels
{
	/// <summary>What a label's rows are read from.</summary>
	public enum LabelSource
	{
		Items,
		Operation,
		Partners,
		GoodsInOperation,
		Item = Items,
		Partner = Partners,
		Document = Operation,
		FirstItem = 4,
		Remission,
		Audit,
		Project,
		Service,
		CashOrder,
		BankAccounts
	}

	/// <summary>Which rows a label source gives: one document, and the ids picked.</summary>
	public class LabelFilter
	{
		public long OperationId { get; set; }

		/// <summary>The picked ids joined with commas.</summary>
		public string Ids { get; set; }

		/// <summary>Name, code or barcode contains it.</summary>
		public string Text { get; set; }

		public long GroupId { get; set; }

		public bool OnlyWithBarcode { get; set; }

		public bool IsEmpty => OperationId <= 0 && string.IsNullOrWhiteSpace (Ids) && string.IsNullOrWhiteSpace (Text) && GroupId <= 0 && !OnlyWithBarcode;

		public IEnumerable<long> PickedIds ()
		{
			foreach (string id in (Ids ?? string.Empty).Split (',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
				if (long.TryParse (id, out long value))
					yield return value;
		}
	}

	/// <summary>The readers of label rows by source; each row is the label's fields by name.</summary>
	public static partial class LabelRowSource
	{
		private static readonly Dictionary<LabelSource, Func<LabelFilter, IList<IDictionary<string, string>>>> sources =
			new Dictionary<LabelSource, Func<LabelFilter, IList<IDictionary<string, string>>>> ();

		public static void Register (LabelSource source, Func<LabelFilter, IList<IDictionary<string, string>>> reader)
		{
			sources [source] = reader;
		}

		/// <summary>The name of the program's company.</summary>
		public static string CompanyName ()
		{
			return BusinessDomain.CurrentCompany?.Name ?? string.Empty;
		}
	}
}
