/*
 * Lists recent sales for the user to pick one by number. It loads sales from the last two days at
 * the retail profile's location, filters them and keeps the newest sixty. The list is held both as
 * allElements, which lookups search, and as elementsArray, which row formatting indexes by
 * position. Typed text is matched against the sale number, partner name or note. An exact number
 * can also reach a sale outside the loaded list through a database lookup.
 */
using System;
using System.Linq;

using App.Text;

using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.FrontOffice.Common.Dialogs;


namespace Retail.Sales
{
    public class RecentSalesChooser : ChooserBase<Sale>
    {
        /// <summary>
        /// Upper bound on listed sales; when more sales match, those with the highest ids are kept.
        /// </summary>
        private const int MaxSales = 60;

        public RecentSalesChooser() : base(-1, -1)
        {
        }

        protected override void LoadElements()
        {
            // With today as the 10th, sales dated the 8th or later are loaded.
            var recentTimeStamp = BusinessDomain.Today.AddDays(-2);

            var filter = new Warehouse.Data.DataQuery
            {
                Filters =
                {
                    new Warehouse.Data.DataFilter(Warehouse.Data.DataFilterLogic.GreaterThanOrEqual,
                        new Warehouse.Data.DbField(Warehouse.Data.DataField.OperationDate))
                    {
                        Values = new object[] { recentTimeStamp }
                    },
                    new Warehouse.Data.DataFilter(Warehouse.Data.DataFilterLogic.Equal,
                        new Warehouse.Data.DbField(Warehouse.Data.DataField.OperationLocationId))
                    {
                        Values = new object[] { Workstation.RetailProfile.DiscountFromLocation.Key }
                    }
                }
            };

            using (var allSales = Warehouse.Business.Operations.Sale<Warehouse.Business.Operations.SaleDetail>.GetAll(
                filter, Warehouse.Data.OperationType.Sale))
            {
                // Filter runs before ordering and taking, so excluded sales never use up any of
                // the sixty places.
                allElements = System.Linq.Enumerable.ToList(
                    System.Linq.Enumerable.Take(
                        System.Linq.Enumerable.OrderByDescending(
                            System.Linq.Enumerable.Where(allSales, Filter), sale => sale.Id),
                        MaxSales));
            }

            elementsArray = allElements.ToArray();
        }


        /// <summary>
        /// Decides whether a sale may be listed
        /// </summary>
        /// <param name="sale">Element</param>
        private static bool Filter(Sale sale)
        {
            // Sales with a non-positive id and sales waiting for transport are never listed.
            if (sale.Id <= 0 || sale.State == OperationState.WaitingForTransport)
            {
                return false;
            }

            // When the privilege check returns true, only the logged-in user's own sales pass;
            // otherwise every sale passes.
            return (AccessRights.RecentAccessPrivilege(AccessRights.SeeOperationsFromAnotherUsers, false, false)
                ? sale.UserId == BusinessDomain.LoggedUser.Id
                : true);
        }

        /// <summary>
        /// Initialize strings
        /// </summary>
        protected override void SetPromptStrings()
        {
            strChooseElement = Warehouse.Business.Translator.GetString(TextTable.GetString35());
            strElementNotFound = Warehouse.Business.Translator.GetString(TextTable.GetString36());
        }

        /// <summary>
        /// Format elements for displaying on suggestion
        /// </summary>
        protected override string FormatRow(int position)
        {
            // The position indexes elementsArray, so it must lie within the array filled by
            // LoadElements.
            var currentSale = elementsArray[position];
            return string.Format(TextTable.GetString37(),
                currentSale.Id,
                currentSale.TimeStamp,
                currentSale.PartnerName,
                Warehouse.Business.Entities.Currency.ToString(currentSale.TotalDB));
        }

        /// <summary>
        /// Find element by search string
        /// </summary>
        protected override Sale FindElement(string searchStr)
        {
            long documentId;
            // Only whole numbers are accepted; text such as a partner name returns null here.
            if (!long.TryParse(searchStr.Trim(), out documentId))
            {
                return null;
            }
            // The loaded list is searched first, so a sale already shown needs no database query.
            var localSale = allElements.FirstOrDefault(sale => sale.Id == documentId);
            if (localSale != null)
            {
                return localSale;
            }
            try
            {
                // This lookup by id still applies Filter but not the date and location limits, so
                // an older sale can still be found. Any failure is logged and treated as not
                // found.
                var sale = Warehouse.Business.Operations.Sale<Warehouse.Business.Operations.SaleDetail>.GetById(documentId);
                return (sale != null && Filter(sale)) ? sale : null;
            }
            catch (Exception ex)
            {
                Warehouse.Business.ErrorHandling.LogException(ex, Warehouse.Business.ErrorSeverity.Error);
                return null;
            }
        }

        /// <summary>
        /// Filter customer orders by string for searching
        /// </summary>
        protected override bool MatchesSearchText(Sale so)
        {
            var searchText = this.searchElement.Text.Trim();

            // Id matching is a plain substring test, so 12 matches sale 1205. An empty search text
            // matches every sale.
            if (!so.Id.ToString().Contains(searchText) &&
                (so.PartnerName ?? string.Empty).IndexOf(searchText, System.StringComparison.CurrentCultureIgnoreCase) < 0 &&
                (so.Note ?? string.Empty).IndexOf(searchText, System.StringComparison.CurrentCultureIgnoreCase) < 0)
            {
                return false;
            }
            return true;
        }
    }
}
