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
		GoodsInOperation
	}

	/// <summary>Which rows a label source gives: one document, and the ids picked.</summary>
	public class LabelFilter
	{
		public long OperationId { get; set; }

		public List<long> Ids { get; } = new List<long> ();

		public IEnumerable<long> PickedIds ()
		{
			return Ids;
		}
	}

	/// <summary>The readers of label rows by source; each row is the label's fields by name.</summary>
	public static class LabelRowSource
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
