using System.Collections.Generic;
using System.Linq;
using Localization;
using Warehouse.Business.Labels;
using Warehouse.Business.Operations;

namespace LabelPrinting
{
    /// <summary>
    /// The narrowing the rows are picked by: a thin UI model over <see cref="LabelFilter"/>
    /// plus the picked ids and an optional document.
    /// </summary>
    public sealed class LabelSearchCriteria
    {
        /// <summary>Narrows rows by name.</summary>
        public string Text { get; set; }

        /// <summary>Narrows rows to one group.</summary>
        public long GroupId { get; set; }

        /// <summary>Keeps only rows that have a barcode.</summary>
        public bool OnlyWithBarcode { get; set; }

        /// <summary>A document whose lines the work list is made from, instead of a table.</summary>
        public Operation Operation { get; set; }

        /// <summary>Ticked boxes, in the lookup's own order.</summary>
        public List<long> PickedIds { get; } = new List<long>();

        /// <summary>
        /// A document counts as a criterion even when every filter field is empty.
        /// </summary>
        public bool IsEmpty => Operation == null && ToLabelFilter().IsEmpty;

        public LabelFilter ToLabelFilter()
        {
            return new LabelFilter
            {
                Ids = string.Join(StringTable.CachedString321(), PickedIds),
                Text = Text,
                GroupId = GroupId,
                OnlyWithBarcode = OnlyWithBarcode,
            };
        }

        /// <summary>Back to "no filter".</summary>
        public void Reset()
        {
            Text = null;
            GroupId = 0;
            OnlyWithBarcode = false;
            PickedIds.Clear();
            Operation = null;
        }
    }

    /// <summary>
    /// Expands search criteria into <i>rows</i> for the picker's list.
    /// </summary>
    public static class LabelRowQuery
    {
        public const int MaxRows = 2000;
        public static List<IDictionary<string, string>> QueryRows(LabelSource source, LabelSearchCriteria filter,
            bool withPrice = false, int limit = MaxRows)
        {
            // No criteria returns an empty list rather than every row in a table.
            if (filter == null || filter.IsEmpty)
                return new List<IDictionary<string, string>>();

            // A document wins over the table filters for items too, so its lines are listed and
            // the text, group and id filters are not applied.
            if (filter.Operation != null && (source == LabelSource.Operation || source == LabelSource.Items))
            {
                // Document prices come from the document's location; item prices below use -1.
                var pricing = withPrice ? new LabelPricing(filter.Operation.LocationId) : null;
                return LabelRowSource.OperationRows(filter.Operation, pricing, limit).ToList();
            }
            if (source == LabelSource.Items)
            {
                var pricing = withPrice ? new LabelPricing(-1) : null;
                return LabelRowSource.ItemRows(filter.ToLabelFilter(), pricing, limit).ToList();
            }
            // Sources that are not available give no rows instead of querying.
            if (!LabelSources.IsAvailable(source))
                return new List<IDictionary<string, string>>();

            return LabelRowSource.Rows(source, filter.ToLabelFilter(), false)
                .Take(System.Math.Max(1, limit)).ToList();
        }
    }
}
