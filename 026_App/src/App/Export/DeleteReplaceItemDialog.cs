/*
 * Dialog for choosing an item to delete and a replacement item, each through its own item chooser.
 * The two picker handlers keep the selections distinct: picking an item with the same Id as the
 * other selection shows an error and clears the one just picked. OK checks the license and that
 * both items are set, then responds Ok so the caller can read deleteItem and replacementItem.
 * Nothing is deleted or replaced in this dialog itself.
 */
using Gtk;
using System;
using System.Data;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
	public class DeleteReplaceItemDialog: DialogBase
	{
        /// <summary>
        /// Set only by the pickers; null until a valid pick is made, and reset to null when a pick
        /// would equal the other item.
        /// </summary>
        public Item deleteItem;
        public Item replacementItem;

		#region Components
		#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value null
		#pragma warning disable 169
		[Builder.Object] protected Dialog dlgDeleteReplaceItem;
		[Builder.Object] protected Label lblItemDelete;
		[Builder.Object] protected Entry txtItemDelete;
        [Builder.Object] protected Button btnPickItemDelete;
		[Builder.Object] protected Label lblItemReplacement;
		[Builder.Object] protected Entry txtItemReplacement;
        [Builder.Object] protected Button btnPickItemReplacement;
		[Builder.Object] protected Button btnOK;
		[Builder.Object] protected Button btnCancel;
		#endregion

        public DeleteReplaceItemDialog()
		{
			// build the form
			//
			ComponentHelper.LoadLocalGlade(this, DialogXmlId, DialogXmlGladeFile);

			// set the button icons
			//
			btnOK.SetChildImage(FormHelper.LoadImage("save-24.png", 24, 24));
			btnCancel.SetChildImage(FormHelper.LoadImage("close-24.png", 24, 24));

            dlgDeleteReplaceItem.Title = Translator.GetString("Delete and replace item");
			// initialize the form
			//
			base.Initialize();
			dlgDeleteReplaceItem.SetSizeRequest(500, 120);
		}

		public override Dialog DialogControl
		{
			get { return this.dlgDeleteReplaceItem; }
		}

		protected override void InitializeForm()
		{
			// attach the handlers
			//
			btnPickItemDelete.Clicked += delegate(object o, EventArgs args) {
				// create the item selection dialog
				//
				using (ChooseEditItem dlgItem = new ChooseEditItem(true))
				{
					// Only the first selected item is used; an empty selection sets deleteItem to
					// null, which OK then rejects.
					if (dlgItem.Run() == (Int32)Gtk.ResponseType.Ok)
					{
						// store the new item
						//
	                    deleteItem = (dlgItem.SelectedItems.Length > 0 ? dlgItem.SelectedItems[0] : null);
	                    if (deleteItem != null)
	                    {
	                        // Items are compared by Id. For example, choosing item Id 7 here while
	                        // replacementItem has Id 7 rejects the pick and clears this side,
	                        // leaving the replacement as it was.
	                        if(replacementItem != null && replacementItem.Id == deleteItem.Id)
	                        {
	                            MessageError.ShowDialog(string.Format(Translator.GetString("Items can not be same")), ErrorSeverity.Error, null, MessageButtons.OK);
	                            deleteItem = null;
	                            txtItemDelete.Text = string.Empty;
	                        }
	                        else
	                            txtItemDelete.Text = this.deleteItem.Name;
	                    }
					}
				}
			};
			btnPickItemReplacement.Clicked += delegate(object o, EventArgs args) {
				// create the item selection dialog
				//
				using (ChooseEditItem dlgItem = new ChooseEditItem(true))
				{
					if (dlgItem.Run() == (Int32)Gtk.ResponseType.Ok)
					{
						// store the new item
						//
	                    replacementItem = (dlgItem.SelectedItems.Length > 0 ? dlgItem.SelectedItems[0] : null);
	                    if (replacementItem != null)
	                    {
	                        // Mirror of the check in the other picker: the side being picked is
	                        // the one that gets cleared.
	                        if (deleteItem != null && deleteItem.Id == replacementItem.Id)
	                        {
	                            MessageError.ShowDialog(string.Format(Translator.GetString("Items can not be same")), ErrorSeverity.Error, null, MessageButtons.OK);
	                            replacementItem = null;
	                            txtItemReplacement.Text = string.Empty;
	                        }
	                        else
							    txtItemReplacement.Text = this.replacementItem.Name;
	                    }
					}
				}
			};

			// initialize the parent
			//
			base.InitializeForm();

			// translate the dialog interface
			//
			InitializeFormStrings();
		}

		protected override void InitializeFormStrings()
		{
			dlgDeleteReplaceItem.Title = Translator.GetString("Delete and replace item");
			lblItemDelete.Text = Translator.GetString("Item to delete");
            lblItemReplacement.Text = Translator.GetString("Replacement item");
			btnOK.SetChildLabelText(Translator.GetString("OK"));
			btnCancel.SetChildLabelText(Translator.GetString("Cancel"));
		}

		protected void btnOK_Clicked(object o, EventArgs args)
		{
			BackOfficeLicenseConsumer license = new BackOfficeLicenseConsumer();
			// License expiry closes the dialog as Cancel before the selections are even checked.
			if (license.Status == LicenseConsumerStatus.Expired)
			{
				MessageError.ShowDialog(Translator.GetString("Software license expired. Action not allowed."), ErrorSeverity.Error, null, MessageButtons.OK);
				dlgDeleteReplaceItem.Respond(ResponseType.Cancel);
				return;
			}

			//
			// Data validation
			//
			if (this.deleteItem == null || this.replacementItem == null)
			{
				// Both items are required; the dialog stays open so the user can fill in the
				// missing one.
				MessageError.ShowDialog(Translator.GetString("Please select items to delete and replace."), ErrorSeverity.Error, null, MessageButtons.OK);
				return;
			}

			// done, close the dialog
			//
			dlgDeleteReplaceItem.Respond(ResponseType.Ok);
		}

		protected void btnCancel_Clicked(object o, EventArgs args)
		{
			dlgDeleteReplaceItem.Respond(ResponseType.Cancel);
		}
    }
}
