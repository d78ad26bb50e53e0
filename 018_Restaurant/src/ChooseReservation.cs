/*
 * Gives the restaurant module two choosers: a group picker whose search inputs are all switched
 * off, and a dialog listing reservations in the current date range. The reservation dialog loads
 * rows through ReservationScheduler and offers Add, Edit, Start, Delete and Preview buttons, each
 * enabled only when the user holds the matching access right. Add and Edit hide the dialog and run
 * the shared reservation editor from AppState modally, and Start turns the selected reservation
 * into an order. Whenever the grid's selection, sort or filter changes, the button states are
 * computed again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GLib;
using Gtk;
using Pango;
using Warehouse.Business;
using Warehouse.AxisWidgets;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Preview;
using Warehouse.Presentation.Widgets;

namespace Restaurant
{
	/// <summary>
	/// Picker over a fixed list of groups. Text lookup never finds an element, key releases and
	/// barcode refreshes do nothing, and every element is accepted when groups are marked.
	/// </summary>
	public class AxisGroupChooser: EntityPicker<AxisGroup>
	{
		public AxisGroupChooser (List<AxisGroup> elements) : base (elements)
		{}

		protected override void LoadElements ()
		{
			// Copies the whole list with no filtering, so index i in GetLabel is the i-th element
			// passed to the constructor.
			elementsArray = allElements.ToArray ();
		}

		protected override void OnSaleCompleted ()
		{
			// Fills the base picker's prompt and not-found strings with translated text.
			strChooseElement = Translator.GetString ("Choose element", null);
			strElementNotFound = Translator.GetString ("Element not found", null);
		}

		protected override void HideSearchButton ()
		{
			base.HideSearchButton ();
			// NoShowAll is set before hiding, so a later ShowAll on a parent container does not
			// bring the search entry back.
			searchElement.NoShowAll = true;
			searchElement.Hide ();
		}

		protected override string GetLabel (int index)
		{
			return elementsArray [index].Label;
		}

		protected override AxisGroup FindElement (string strElement)
		{
			return null;
		}

		protected override void RefreshBarcodeSubscription (object o, EventArgs args)
		{
			// No search
		}

		protected override void OnKeyReleased (object o, KeyReleaseEventArgs args)
		{
			// No search
		}

		protected override bool MarkGroup (AxisGroup elm)
		{
			// No search
			return true;
		}
	}	
	public partial class ReservationChooser : ChooseOperation<Reservation>
	{
		#region Components
		/// <summary>
		/// Built by RefreshPreview; LoadOperation is called on it only while the preview toggle is
		/// active.
		/// </summary>
		PreviewOperation previewWidget;
		PictureButton btnNew;
		PictureButton btnEdit;
		PictureButton btnStart;
		/// <summary>
		/// Shared editor taken from AppState and reused by both Add and Edit, so each handler
		/// resets every field it shows.
		/// </summary>
		ReservationEditor reservationsWindow;
		#endregion

		#region Constructors
		public ReservationChooser ()
			: base (true, DocumentChoiceType.Choose, OperationType.Reservation)
		{
			highlightEntities = true;
		}
		#endregion

		#region Operation methods
		protected override void InitializeForm ()
		{
			base.InitializeForm ();

			// OK stays hidden, so reservations are handled through the action buttons rather than
			// returned as a choice.
			btnOK.Visible = false;

			// Delete and Preview are taken out and packed again after the new buttons, which gives
			// the order Add, Edit, Start, Delete, Preview.
			AdditionalButtons.Remove (btnAnnul);
			AdditionalButtons.Remove (btnPreview);

			btnNew = new PictureButton ();
			btnNew.Show ();
			btnNew.SetImage (FormHelper.LoadImage (Resources.Reservations, 24, 24));
			btnNew.SetText (Translator.GetString ("Add", null));
			btnNew.Clicked += new EventHandler (btnNew_Clicked);
			btnNew.Sensitive = AccessRights.IsGranted (AccessRights.NewReservation);
			AdditionalButtons.PackStart (btnNew, false, true, 0);
			
			btnEdit = new PictureButton ();
			btnEdit.Show ();
			btnEdit.SetImage (FormHelper.LoadImage (Resources.File, 24, 24));
			btnEdit.SetText (Translator.GetString ("Edit", null));
			btnEdit.Clicked += new EventHandler (btnEdit_Clicked);
			btnEdit.Sensitive = AccessRights.IsGranted (AccessRights.EditReservation);
			AdditionalButtons.PackStart (btnEdit, false, true, 0);
			
			btnStart = new PictureButton();
			btnStart.Show();
			btnStart.SetImage(FormHelper.LoadImage(Resources.Play, 24, 24));
			btnStart.SetText(Translator.GetString("Start", null));
			btnStart.Clicked += new EventHandler(btnStart_Clicked);
			btnStart.Sensitive = AccessRights.IsGranted (AccessRights.StartReservation);
			AdditionalButtons.PackStart(btnStart, false, true, 0);
			
			btnAnnul.Sensitive = AccessRights.IsGranted (AccessRights.DeleteReservation);
			AdditionalButtons.PackStart (btnAnnul, false, true, 0);
			AdditionalButtons.PackStart (btnPreview, false, true, 0);
			JoinGrid ();

			// The preview is rebuilt before SelectFirstRow, because SelectFirstRow may load the
			// selected row into it.
			RefreshPreview ();
			SelectFirstRow ();
			AdditionalButtons.Sensitive = true;
			btnNew.Sensitive = AccessRights.IsGranted (AccessRights.NewReservation);
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();

			dlgChoose.Title = Translator.GetString ("Reservation", null);
			btnPreview.SetChildLabelText (Translator.GetString ("Preview", null));
		}

		void InitializeColumns ()
		{
			ColumnController cc = new ColumnController ();
			AddPartnerColumn (cc);
			// Column widths are ratios of 0.2 or 0.1, with MinWidth as a floor in pixels.
			cc.Add (new Warehouse.Component.ListView.Column (Translator.GetString (FOIntegration.Reservation.ReservationPartnerName, null), FOIntegration.Reservation.ReservationPartnerName,  0.2, FOIntegration.Reservation.ReservationPartnerName) { MinWidth = 70 });
			cc.Add (new Warehouse.Component.ListView.Column (Translator.GetString ("Telephone", null), FOIntegration.Reservation.ReservationPhoneNumber, 0.2, FOIntegration.Reservation.ReservationPhoneNumber) { MinWidth = 70 });
			cc.Add (new Warehouse.Component.ListView.Column (Translator.GetString ("Email", null), FOIntegration.Reservation.ReservationEmail, 0.2, FOIntegration.Reservation.ReservationEmail) { MinWidth = 70 });
			cc.Add (new Warehouse.Component.ListView.Column (Translator.GetString ("Persons", null), FOIntegration.Reservation.Persons, 0.2, FOIntegration.Reservation.Persons) { MinWidth = 30 });
			CellTextDateTime cellDate = new CellTextDateTime (FOIntegration.Reservation.DateTime); 
			cc.Add (new Warehouse.Component.ListView.Column (Translator.GetString ("When", null), cellDate, 0.1, FOIntegration.Reservation.DateTime) { MinWidth = 140 });
			CellText cellLocation = new CellText (FOIntegration.Reservation.Location); 
			cc.Add (new Warehouse.Component.ListView.Column (Translator.GetString ("Location", null), cellLocation, 0.1, FOIntegration.Reservation.Location) { MinWidth = 220 });
			// Maps the stored activity flag for the Active column: 1 shows as Active and -1 as
			// Inactive.
			Dictionary<int, string> lookupOp = new Dictionary<int, string> {{1, Translator.GetString("Active", null)}, {-1, Translator.GetString("Inactive", null)}};
			CellTextLookup<int> cellAnnuled = new CellTextLookup<int> (FOIntegration.Reservation.ReservationIsActive) { Lookup = lookupOp, Alignment = Pango.Alignment.Center };
			var colAnnuled = new Warehouse.Component.ListView.Column (Translator.GetString ("Activ", null), cellAnnuled, 0.1, FOIntegration.Reservation.ReservationIsActive) { MinWidth = 30 };
			// Only users allowed to delete reservations see the activity column.
			if (AccessRights.IsGranted (AccessRights.DeleteReservation))
			{
				cc.Add (colAnnuled);
			}
			// Green style that grid_CellStyleProvider applies to inactive or past reservations.
			highlight = new PangoStyle { Color = Colors.Green };
			grid.ColumnController = cc;
		}

		protected override void GetEntities ()
		{
			DataQuery dqfilter = GetDateFilter ();
			
			// Reads the first filter's values as a two-element array [from, to]; the casts throw
			// if the date filter has any other shape.
			DateTime dateFrom = (DateTime) ((object [])dqfilter.Filters [0].Values) [0];
			DateTime dateTo = (DateTime) ((object [])dqfilter.Filters [0].Values) [1];
			
			entities = ReservationScheduler.LoadReservations (dateFrom, dateTo);

			// Name, phone, email and location are registered as filter properties; persons and
			// date are not.
			entities.FilterProperties.Add( FOIntegration.Reservation.ReservationPartnerName );
			entities.FilterProperties.Add( FOIntegration.Reservation.ReservationPhoneNumber );
			entities.FilterProperties.Add( FOIntegration.Reservation.ReservationEmail );
			entities.FilterProperties.Add( FOIntegration.Reservation.Location );
			// Each newly loaded list gets its own sort handler, so sorting selects the first row
			// again.
			entities.SortChanged += new EventHandler<Warehouse.Data.Model.SortChangedEventArgs> (entities_SortChanged);
			// Saves the current date filter under queryStateKey.
			Warehouse.Presentation.Reporting.DocumentQueryState.SetByClass(queryStateKey, GetDateFilter ());
		}

		protected override string GetAnnulTitle()
		{
			return Translator.GetString("Delete", null);
		}

		protected override string GetAnnulQuestion()
		{
			return Translator.GetString("Are you sure that you want to delete this reservation?", null);
		}

		protected override Gtk.Image GetIcon ()
		{
			return RestaurantSession.LoadImage (GetIconName (), 32, 32);
		}

		protected override Gtk.Image GetSmallIcon ()
		{
			return RestaurantSession.LoadImage (GetIconName (), 16, 16);
		}

		protected override string GetIconName ()
		{
			return Resources.Reservations;
		}
		#endregion

		#region Events
		/// <summary>
		/// Public way to open the editor on the current selection; it behaves like pressing Edit,
		/// hiding the chooser too.
		/// </summary>
		public void EditSelected ()
		{
			btnEdit_Clicked (null, EventArgs.Empty);
		}

		/// <summary>
		/// Destroys and rebuilds the grid, reloads the rows, then enables the button box again.
		/// </summary>
		public void ReloadGrid ()
		{
			grid.Destroy ();
			InitializeGrid ();
			RefreshEntities ();
			AdditionalButtons.Sensitive = true;
			btnNew.Sensitive = AccessRights.IsGranted (AccessRights.NewReservation);
		}
		#endregion

		#region Handlers
		void btnNew_Clicked (object o, EventArgs e)
		{
			// add new reservation
			this.Hide ();
			reservationsWindow = AppState.ReservationsWidget;
			// Loading null starts an empty reservation, which is then set to 2 persons, today's
			// date and a time 15 minutes from now. For example, at 19:50 the time becomes 20:05.
			reservationsWindow.LoadReservation (null);
			reservationsWindow.Persons = 2;
			reservationsWindow.ChosenDate = BusinessDomain.Now;
			reservationsWindow.ChosenTime = BusinessDomain.Now.AddMinutes (15);
			reservationsWindow.ChosenPartner = null;
			reservationsWindow.ChosenLocation = null;
			reservationsWindow.PreOrder = null;
			reservationsWindow.Note = string.Empty;
			reservationsWindow.ShowWindow (false);
			reservationsWindow.RunWindowModal ();
		}
		
		/// <summary>
		/// Selects and focuses row 0 when there are rows, or removes cell focus when there are
		/// none, then enables each action button from the row count and the user's rights.
		/// </summary>
		protected override void SelectFirstRow ()
		{
			grid.Selection.Clear ();
			int c = grid.Model.Count;
			if (c > 0) {
				grid.Selection.Select (0);
				grid.FocusRow(0);
			}
			else {
				grid.DefocusCell();
			}
			if (btnEdit == null)
				return; // the base form selects before this form's buttons exist; InitializeForm selects again
			btnEdit.Sensitive = c > 0 && AccessRights.IsGranted (AccessRights.EditReservation);
			btnPreview.Sensitive = c > 0;
			btnStart.Sensitive = c > 0 && AccessRights.IsGranted (AccessRights.StartReservation);
			btnAnnul.Sensitive = c > 0 && AccessRights.IsGranted (AccessRights.DeleteReservation);
			
			// The preview pane shows only when there is a row and the Preview toggle is pressed.
			algPreview.Visible = (c > 0) && btnPreview.Active;
			if ((c > 0) && btnPreview.Active)
				previewWidget.LoadOperation (SelectedItem);
			AdditionalButtons.Sensitive = true;
			btnNew.Sensitive = AccessRights.IsGranted (AccessRights.NewReservation);
		}
		
		void btnEdit_Clicked (object o, EventArgs e)
		{
			// edit reservation
			this.Hide ();
			Reservation news = SelectedItem;
			// Details are loaded before the editor and the pre-order are filled from this
			// reservation.
			news.LoadDetails();
			reservationsWindow = AppState.ReservationsWidget;
			reservationsWindow.LoadReservation (news);
			reservationsWindow.Persons = (int)news.Persons;
			reservationsWindow.ChosenDate = news.DateTime;
			// Both date and time come from the reservation's single DateTime.
			reservationsWindow.ChosenTime = news.DateTime;
			Partner partner = (Partner) Partner.Cache.GetById (news.PartnerId)?.Clone ();
			// The partner name is taken from the reservation and written onto a copy of the cached
			// partner, so the editor shows the name stored with the reservation. With no such
			// partner the editor shows the default one.
			if (partner != null)
				partner.Name = news.PartnerName;
			reservationsWindow.ChosenPartner = partner;
			Location location = Location.Cache.GetById (news.LocationId);
			reservationsWindow.ChosenLocation = location;
			reservationsWindow.PreOrder = ReservationScheduler.BuildOrderFromReservation (news);
			reservationsWindow.Note = news.Description;
			// Each detail note is split on the restaurant-item marker, and the text after the
			// first marker is kept. "A"+marker+"B" becomes "B"; a note that begins with the marker
			// has its empty part dropped, leaves one part and becomes empty.
			foreach (RestaurantOrderDetail rod in reservationsWindow.PreOrder.Details)
			{
				string[] notes = rod.Note.Split(new [] {FOIntegration.Resources.IsRestaurantItem}, StringSplitOptions.RemoveEmptyEntries);
				rod.Note = notes.Length > 1? notes[1] : string.Empty;
			}
			// OK is enabled at once, since an existing reservation is already complete.
			reservationsWindow.OkButton.Enabled = true;
			reservationsWindow.ShowWindow (false);
			reservationsWindow.RunWindowModal ();
		}
		
		protected void btnStart_Clicked(object o, EventArgs e)
		{
			// start reservation - start order
			if( !ReservationScheduler.ConvertReservationToOrder(SelectedItem) )
			{
				return;
			}

			AppState.WbpRestaurant.MarkCurrentOrder();
			Hide();
		}

		protected override void btnAnnul_Clicked (object o, EventArgs args)
		{
			ResponseType answer = Warehouse.Presentation.Dialogs.Message.ShowDialog (GetAnnulTitle (), string.Empty, GetAnnulQuestion (),
			                                                                "Yes", MessageButtons.YesNo);

			if (answer != ResponseType.Yes) {
				return;
			}

			string msg;
			string msgDetails;
			if (!BusinessDomain.CanAnnulOperation (SelectedItem, out msg, out msgDetails))
			{
				// When annulling is refused with details, the user can still go ahead by answering
				// Yes; with only a message, deletion stops.
				if (msgDetails != null)
				{
					if (Warehouse.Presentation.Dialogs.MessageError.ShowDialog(msgDetails, ErrorSeverity.Warning, null, MessageButtons.YesNo) != ResponseType.Yes)
						return;
				}
				else
				{
					Warehouse.Presentation.Dialogs.MessageError.ShowDialog(msg, ErrorSeverity.Warning, 	null, MessageButtons.OK);
					return ;
				}

			}

			// Any exception from annulling or refreshing is caught and dropped without a message.
			try {
				// The person count is set to zero on the selected reservation before the base
				// annul runs.
				SelectedItem.Persons = 0;
				base.AnnulOperation ();
				RefreshEntities ();
			} catch (Exception) {
			}
		}

		protected void grid_CellFocusIn (object sender, CellEventArgs args)
		{
			if (btnPreview.Active)
				previewWidget.LoadOperation (SelectedItem);
			
			btnNew.Sensitive = AccessRights.IsGranted (AccessRights.NewReservation);
			
			// Edit and Start need a row with LotId above zero, as well as the matching right.
			btnEdit.Sensitive = SelectedItem.LotId > 0 && AccessRights.IsGranted (AccessRights.EditReservation);
			btnStart.Sensitive = SelectedItem.LotId > 0 && AccessRights.IsGranted (AccessRights.StartReservation);
		}

		protected void grid_AutoFilterChanged (object sender, EventArgs e)
		{
			// The flag blocks re-entry while txtFilter is set to the grid's auto-filter text.
			if (changingFilter)
				return;

			changingFilter = true;
			this.txtFilter.Text = grid.AutoFilterValue;
			changingFilter = false;
		}

		protected void grid_AutoFilterApplied (object sender, EventArgs e)
		{
			SelectFirstRow ();
			AdditionalButtons.Sensitive = true;
			btnNew.Sensitive = AccessRights.IsGranted (AccessRights.NewReservation);
		}

		protected void grid_SelectionChanged (object o, EventArgs e)
		{
			if (this.SelectedItem == null)
			{
				// With nothing selected, Start and Edit are both turned off.
				btnStart.Sensitive = btnEdit.Sensitive = false;
				return;
			}

			btnNew.Sensitive = AccessRights.IsGranted (AccessRights.NewReservation);
			btnStart.Sensitive = SelectedItem.LotId > 0 && AccessRights.IsGranted (AccessRights.StartReservation);
			// Here Edit depends on the access right alone, while Start also needs LotId above
			// zero.
			btnEdit.Sensitive = AccessRights.IsGranted (AccessRights.EditReservation);
		}
		
		protected void grid_CellStyleProvider(object sender, CellStyleQueryEventArgs args)
		{
			int active = (int)entities [args.Cell.Row, FOIntegration.Reservation.ReservationIsActive];
			DateTime reservationD = (DateTime)entities [args.Cell.Row, FOIntegration.Reservation.DateTime];
			// A row is highlighted when its flag is negative or its time has passed. An active
			// reservation at 18:00 is green from 18:00:01 on.
			if (active < 0 || BusinessDomain.Now > reservationD)
			{
				args.Style = highlight;
			}
		}

		protected override void grid_RowActivated (object o, Warehouse.Data.RowActivatedArgs args)
		{
			// The base handler runs first; the editor opens only when a row is selected.
			base.grid_RowActivated (o, args);
			
			if (SelectedItem == null)
				return;
			btnEdit_Clicked (o,null);
		}

		protected void entities_SortChanged(object o, Warehouse.Data.Model.SortChangedEventArgs e)
		{
			// The first row is selected again only when the grid has rows, but the button box is
			// enabled either way.
			if (grid.Model != null && grid.Model.Count > 0)
			{
				SelectFirstRow();
			}
		
			AdditionalButtons.Sensitive = true;
			btnNew.Sensitive = AccessRights.IsGranted (AccessRights.NewReservation);
}
		#endregion

		#region Methods
		protected void RefreshPreview ()
		{
			// The old preview is destroyed before a new one is added; with no preview widget, the
			// Preview button is hidden.
			algPreviewWidget.DestroyChild ();
			previewWidget = GetPreviewWidget ();
			if (previewWidget != null) {
				previewWidget.Show ();
				algPreviewWidget.Add (previewWidget);
				btnPreview.Visible = true;
			} else {
				btnPreview.Visible = false;
			}
			
			btnNew.Sensitive = AccessRights.IsGranted (AccessRights.NewReservation);
		}

		protected override PreviewOperation GetPreviewWidget ()
		{
			return new ReservationOrderPreview ();
		}

		protected override void SetPreviewVisible (bool value)
		{
			// Preview visibility is stored in the add-in setting ShowReservationsPreview, which
			// GetPreviewVisible reads back.
			AddinHost.Addin.ShowReservationsPreview = value;
		}

		protected override bool GetPreviewVisible ()
		{
			return AddinHost.Addin.ShowReservationsPreview;
		}
		#endregion

	}

}
