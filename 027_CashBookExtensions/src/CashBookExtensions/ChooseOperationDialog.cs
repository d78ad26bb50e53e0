/*
 * A picker dialog that lists ConsignmentPreview records within a date range and shows the selected
 * one in a PurchaseOrderPreview pane. EditPurchaseOrder in the menu launcher opens it with
 * DocumentChoiceType.Performed and hands the chosen id to FormHelper.EditOperation. The base
 * ChooseOperation drives the dialog and calls these overrides for the icons, title, annul prompts,
 * partner column and data loading.
 */
using Warehouse.Business.Reporting;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Preview;
using Gtk;
using Warehouse.Business;
using App.Localization;

namespace CashBookExtensions
{
	public class ChooseOperationDialog : ChooseOperation<ConsignmentPreview>
	{
		public ChooseOperationDialog(bool newInstance, DocumentChoiceType choiceType)
			: base(newInstance, choiceType, OperationType.Unknown)
		{
		}

		protected override Image GetIcon()
		{
			return FormHelper.LoadImage(GetIconName(), 32, 32);
		}

		protected override Image GetSmallIcon()
		{
			return FormHelper.LoadImage(StringTable.GetString241(), 32, 32);
		}

		protected override string GetIconName()
		{
			return StringTable.GetString241();
		}

		protected override void InitializeFormStrings()
		{
			base.InitializeFormStrings();
			dlgChoose.Title = Translator.GetString(StringTable.GetString242());
		}

		protected override void GetEntities()
		{
			DataQuery query = GetDateFilter();
			// For the NonPerformed choice, only rows whose OperationNumber equals 0 are kept;
			// other choices use the date filter alone.
			if (choiceType == DocumentChoiceType.NonPerformed)
			{
				query.Filters.Add(new DataFilter(DataFilterLogic.Equal, DataField.OperationNumber)
				{
					Values = new object[1]
					{
						0
					}
				});
			}
			entities = ConsignmentPreview.GetAll(query);
			// entities must be assigned before the base call. The extra FilterProperties entry is
			// added afterwards and uses the same key the partner column binds to.
			base.GetEntities();
			((IFilterable)entities).FilterProperties.Add(StringTable.GetString149());
		}

		protected override void AddPartnerColumn(ColumnController cc)
		{
			cc.Add(new Column(Translator.GetString(StringTable.GetString150()), StringTable.GetString149(), 0.2, StringTable.GetString149())
			{
				MinWidth = 70
			});
		}

		protected override string GetAnnulTitle()
		{
			return Translator.GetString(StringTable.GetString243());
		}

		protected override string GetAnnulQuestion()
		{
			return Translator.GetString(StringTable.GetString244());
		}

		protected override PreviewOperation GetPreviewWidget()
		{
			return new PurchaseOrderPreview();
		}
	}
}
