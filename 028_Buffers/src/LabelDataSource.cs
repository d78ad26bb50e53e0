/*
 * Turns stored goods-in operations into label rows, one string dictionary per operation keyed by
 * StringTable entries. RegisterLabelSource hooks BuildLabelRows into LabelRowSource for the
 * GoodsInOperation source. BuildLabelRows collects ids from the filter, loads each operation with
 * its partner and details, and flattens them into text fields plus the company name.
 */
namespace Buffers
{
    using App.Text;
    using Warehouse.Business.Entities;
    using Warehouse.Business.Labels;
    using Warehouse.Business.Operations;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public static class LabelDataSource
    {
	    public static void RegisterLabelSource()
	    {
		    LabelRowSource.Register(LabelSource.GoodsInOperation, BuildLabelRows);
	    }

	    public static IList<IDictionary<string, string>> BuildLabelRows(LabelFilter filter)
	    {
		    var items = new List<IDictionary<string, string>>();
		    // A null filter is replaced by a default one, so the calls below always have an
		    // instance to read.
		    filter = filter ?? new LabelFilter();

		    var ids = new List<Int64>();
		    if (filter.OperationId > 0)
			    ids.Add(filter.OperationId);
		    ids.AddRange(filter.PickedIds());

		    var company = LabelRowSource.CompanyName();

		    // Duplicates are dropped in first-seen order and at most 2000 rows are built. For
		    // example, OperationId 5 with picked ids 5 and 7 gives 5, 5, 7, which yields rows for
		    // 5 and then 7.
		    foreach (var id in ids.Distinct().Take(2000))
		    {
			    InventoryAdjustment operation;
			    // An id whose lookup throws or returns null is skipped instead of aborting the
			    // batch.
			    try { operation = InventoryAdjustment.GetById(id); }
			    catch { continue; }
			    if (operation == null) continue;

			    var supplier = Partner.GetById(operation.PartnerId);
			    int detailCount = 0;
			    // If loading the details fails, the row is still built with a detail count of 0.
			    try { operation.LoadDetails(); detailCount = operation.DetailsBase == null ? 0 : operation.DetailsBase.Count; } catch { }

			    items.Add(new Dictionary<string, string>
			    {
				    {StringTable.GetString58(), Operation.GetFormattedOperationNumber(operation.Id)},
				    {StringTable.GetString59(), operation.Date.ToString(StringTable.GetString60(), CultureInfo.CurrentCulture)},
				    {StringTable.GetString61(), supplier?.Name ?? operation.PartnerName ?? string.Empty},
				    {StringTable.GetString62(), supplier?.LiablePerson ?? string.Empty},
				    {StringTable.GetString6(), supplier?.Address ?? string.Empty},
				    {StringTable.GetString63(), supplier?.City ?? string.Empty},
				    {StringTable.GetString64(), supplier?.Telephone ?? string.Empty},
				    {StringTable.GetString65(), supplier?.Email ?? string.Empty},
				    {StringTable.GetString66(), detailCount.ToString(System.Globalization.CultureInfo.InvariantCulture)},
				    {StringTable.GetString67(), (operation.Note ?? string.Empty).Trim()},
				    {StringTable.GetString68(), company},
			    });
		    }

		    return items;
	    }
    }
}
