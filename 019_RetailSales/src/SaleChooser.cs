/*
 * Shows a grid of sales within a date range for choosing, limited to the sales the current
 * workstation and user may see. The grid is built in a fixed order: base setup, then loading the
 * entities, then adding columns, then binding the model. After that, the form enables annulling
 * according to authorization and preselects the first row. Subclasses narrow the list by
 * overriding IsSelectable, which GetEntities applies to every loaded sale.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Gdk;
using Gtk;

using App.Text;


namespace Retail.Sales
{
    public class SaleChooser : Warehouse.Presentation.Dialogs.ChooseSale
    {
        /// <summary>
        /// Uses list mode, so the grid set up below does not allow multiple selection.
        /// </summary>
        public SaleChooser()
            : base(true, DocumentChoiceType.List, OperationType.Sale)
        {

        }

        /// <summary>
        /// Initialize the window
        /// </summary>
        protected override void InitializeForm()
        {
            base.InitializeForm();
            // Annulling is enabled only when the authorization check for this key succeeds.
            btnAnnul.Sensitive = AccessRights.Authorize(TextTable.GetString3());
            SelectFirstRow();
        }

        /// <summary>
        /// Initialize the grid of documents
        /// </summary>
        protected override void InitializeGrid()
        {
            base.InitializeGrid();
            // Entities are loaded before the columns are added and the model is assigned, because
            // the assignment uses the list built here.
            GetEntities();
            this.AddColumns();
            grid.Model = entities;
            grid.AllowMultipleSelect = (choiceType == DocumentChoiceType.ListMultiselect);
        }

        /// <summary>
        /// Initialize column properties
        /// </summary>
        protected void AddColumns()
        {
            // Columns appear in the order they are added: number, two date columns, partner, a
            // currency column and a text column.
            var columnController = new ColumnController();
            AddNumberColumn(columnController);
            var cellDateTime2 = new CellTextDateTime(TextTable.GetString4());
            columnController.Add(new Column(Translator.GetString(TextTable.GetString5()), cellDateTime2, 0.1, TextTable.GetString4())
            {
                MinWidth = 100
            });
            var cellDateTime = new CellTextDateTime(TextTable.GetString6());
            columnController.Add(new Column(Translator.GetString(TextTable.GetString6()), cellDateTime, 0.1, TextTable.GetString6())
            {
                MinWidth = 100
            });
            AddPartnerColumn(columnController);
            var cellCurrency = new CellTextCurrency(TextTable.GetString7(), PriceType.Regular);
            columnController.Add(new Column(Translator.GetString(TextTable.GetString8()), cellCurrency, BusinessDomain.AppConfiguration.CurrencyPrecision, TextTable.GetString7())
            {
                MinWidth = 30
            });
            var cellText = new CellText(TextTable.GetString9());
            columnController.Add(new Column(Translator.GetString(TextTable.GetString9()), cellText, BusinessDomain.AppConfiguration.CurrencyPrecision, TextTable.GetString9())
            {
                MinWidth = 80
            });
            // The red style and the cell style callback are set up only when highlighting is on.
            if (highlightEntities)
            {
                highlight = new Warehouse.Component.PangoStyle
                {
                    Color = Warehouse.Component.Colors.Red
                };
                grid.CellStyleProvider = grid_CellStyleProvider;
            }
            grid.ColumnController = columnController;
            // Focus changes in grid cells are routed to the base class handler.
            grid.CellFocusIn += base.grid_CellFocusIn;
        }

        /// <summary>
        /// Get the entities
        /// </summary>
        protected override void GetEntities()
        {
            DataQuery dateFilter = GetDateFilter();
            // IsSelectable is applied to each sale as it is read, so a subclass override decides
            // what reaches the grid.
            entities = new BindingListModel<Sale>(Warehouse.Business.Operations.Sale<SaleDetail>.GetAll(dateFilter, operationType).Where(IsSelectable), true);
            entities.FilterProperties.Add(TextTable.GetString10());
            entities.FilterProperties.Add(TextTable.GetString11());
            entities.FilterProperties.Add(TextTable.GetString12());
            entities.FilterProperties.Add(TextTable.GetString7());
            entities.FilterProperties.Add(TextTable.GetString4());
            // Sorted descending on the first filter property.
            entities.Sort(TextTable.GetString10(), SortDirection.Descending);
            // Stores a newly built date filter under queryStateKey once the list is loaded.
            Warehouse.Business.Entities.DocumentQueryState.SetByClass(queryStateKey, GetDateFilter());
        }

        /// <summary>
        /// Defines which sale should be displayed on choosing sale
        /// </summary>
        /// <param name="sale">SAle entity</param>
        /// <returns>bool</returns>
        protected virtual bool IsSelectable(Sale sale)
        {
            // Sales waiting for transport are excluded here; PrintableSaleChooser reverses this
            // rule.
            if (sale.State == State.WaitingForTransport)
            {
                return false;
            }
            // Location is compared by name. The profile's location key is looked up in the cache,
            // and that location's name must equal the sale's location.
            if (sale.Location != Location.Cache.GetById(Workstation.RetailProfile.DiscountFromLocation.Key).Name)
            {
                return false;
            }
            return (AccessRights.RecentAccessPrivilege(AccessRights.SeeOperationsFromAnotherUsers, false, false) ? sale.UserId == BusinessDomain.LoggedUser.Id : true);
        }
    }
}
