/*
 * Edits one restaurant reservation in a GTK window: date, time, party size, customer, table
 * location, an optional pre-order and a free-text note. Each property setter raises
 * OnPropertyChanged with a StringTable key as the sender, and OnUpdateView matches that key to
 * refresh the widgets and rebuild the combined reservation date. Picking a location hands control
 * to the restaurant locations widget; IsActive gates the shared LocationChosen handler, and the
 * widget's Hidden event brings the editor back. OK checks the date and the table, copies the
 * pre-order lines, commits the reservation and returns to the reservation chooser.
 */
using System;
using System.Linq;
using Gtk;
using Localization;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace Restaurant
{
	/// <summary>
	/// The constructor must run before any other member is used, because it builds the window that
	/// OkButton, HideButton, ShowWindow and CloseWindow all read.
	/// </summary>
	public class ReservationEditor
	{
   	                                      		 /// <summary>
   	                                      		 /// Holds the party size that OK copies into the
   	                                      		 /// reservation; spinPersons writes it through the
   	                                      		 /// Persons setter.
   	                                      		 /// </summary>
   	                                      		 int persons;
                                                         /// <summary>
                                                         /// Holds the note text, capped at 240 characters by
                                                         /// OnNoteChanged, which writes this field directly.
                                                         /// </summary>
                                                         string note;
    /// <summary>
    /// True once this editor has opened an order group through the pre-order button; OK and
    /// confirmed cancel then remove that group.
    /// </summary>
    bool preOrderClicked;
   		  /// <summary>
   		  /// reservationDate is rebuilt only in OnUpdateView, from the day of chosenDate and the
   		  /// hour and minute of chosenTime. Until then it keeps the DateTime default, so the
   		  /// spinners first show 00:00.
   		  /// </summary>
   		  DateTime reservationDate
        		, chosenDate, chosenTime;
        Partner chosenPartner;
        Location chosenLocation;
        Reservation reservation;
        RestaurantOrder preOrder;
       readonly TextView txtNote;
        /// <summary>
        /// Not readonly, because descriptionDate creates a new label each time it runs.
        /// </summary>
        Label lbDate;
       /// <summary>
       /// Readonly, so OnUpdateView and UpdatePreReservation can change their text after the
       /// buttons that hold them are built.
       /// </summary>
       readonly Label lbCustomer, lbLocation, lbPreOrder;
		  string caption;
        /// <summary>
        /// Created in BuildWindow and HDate, so they are null until the window exists.
        /// </summary>
        AxisSpinBox spinHours, spinMinutes, spinPersons;
       readonly AxisButton btnPreOrder;
        AxisButton btnLocation;
        AxisWindow window;

        /// <summary>
        /// Raised by every setter with a StringTable key as the sender object; OnUpdateView
        /// switches on that key.
        /// </summary>
        public event EventHandler OnPropertyChanged;
        /// <summary>
        /// Raised by CloseEditor. OnCancelEvent is attached to it, so closing always clears
        /// IsActive.
        /// </summary>
        public event EventHandler OnClosingEvent;
        public bool IsActive { get; set; }                  // indica daca aceasta clasa este utilizata
        public AxisWindow Window => window;


        #region get-set...

        public int Persons
        {
            get => persons;
            set
            {
                // This guard stops a loop: OnUpdateView writes the same value back into
                // spinPersons, and if that raises ValueChanged again the setter returns here.
                if (persons == value) return;
                persons = value;
                OnPropertyChanged?.Invoke(StringTable.GetString228(), EventArgs.Empty);
            }
        }

        /// <summary>
        /// OnNoteChanged writes the field, not this property, so typing never raises the event.
        /// Assigning Note from outside pushes the text into txtNote through OnUpdateView.
        /// </summary>
        public string Note
        {
            get => note;
            set
            {
                if (note == value) return;
                note = value;
                OnPropertyChanged?.Invoke(StringTable.GetString229(), EventArgs.Empty);
            }
        }

        public DateTime ReservationDate => reservationDate;

        /// <summary>
        /// Only the date part is used: OnUpdateView takes year, month and day from this value and
        /// the time from ChosenTime.
        /// </summary>
        public DateTime ChosenDate
        {
            get => chosenDate;
            set
            {
                if (chosenDate == value) return;
                chosenDate = value;
                OnPropertyChanged?.Invoke(StringTable.GetString230(), EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only hour and minute are used. The spinner handlers change it by adding the difference,
        /// so its date part has no effect on the result.
        /// </summary>
        public DateTime ChosenTime
        {
            get => chosenTime;
            set
            {
                if (chosenTime == value) return;
                chosenTime = value;
                OnPropertyChanged?.Invoke(StringTable.GetString231(), EventArgs.Empty);
            }
        }

        public Partner ChosenPartner
        {
            get => chosenPartner;
            set
            {
                // A null assignment always raises the event, even when the partner is already
                // null, so OnUpdateView replaces null with the default restaurant partner.
                if (chosenPartner == value && chosenPartner != null) return;
                chosenPartner = value;
                OnPropertyChanged?.Invoke(StringTable.GetString232(), EventArgs.Empty);
            }
        }

        public Location ChosenLocation
        {
            get => chosenLocation;
            set
            {
                // As with the partner, null always raises the event, so OnUpdateView can show the
                // empty-location text and disable OK and the pre-order button.
                if (chosenLocation == value && chosenLocation != null) return;
                chosenLocation = value;
                OnPropertyChanged?.Invoke(StringTable.GetString233(), EventArgs.Empty);
            }
        }

        /// <summary>
        /// When this changes, OnUpdateView calls UpdatePreReservation, which refreshes the portion
        /// count on the pre-order button.
        /// </summary>
        public RestaurantOrder PreOrder
        {
            get => preOrder;
            set
            {
                if (preOrder == value) return;
                preOrder = value;
                OnPropertyChanged?.Invoke(StringTable.GetString234(), EventArgs.Empty);
            }
        }
        #endregion

 

        public ReservationEditor()
        {
            // IsActive stays false until the user opens the location or pre-order flow, so
            // LocationChosen events from other callers are ignored.
            IsActive = false;
            preOrderClicked = false;

            // This subscription lasts as long as the editor and is never removed, so
            // OnLocationChosen checks IsActive before it acts.
            AppState.WbpRestaurant.StLocations.LocationChosen += OnLocationChosen;

            // The readonly widgets must exist before BuildWindow, because descriptionPreOrder,
            // descriptionLocation and descriptionPartner only style and pack them.
            txtNote = new TextView();
            btnPreOrder = new AxisButton();
            lbCustomer = new Label(string.Empty);
            lbLocation = new Label(string.Empty);
            lbPreOrder = new Label(StringTable.GetString159());

            // Attached before LoadReservation and BuildWindow, so any setter used from here on
            // updates the view.
            OnPropertyChanged += OnUpdateView;

            // Runs while window is still null, so it only sets caption, which BuildWindow then
            // uses as the window heading.
            LoadReservation();

            BuildWindow();
        }

        /// <summary>
        /// A null argument starts a new reservation; anything else edits the given instance
        /// directly. Only the reservation, its caption and preOrderClicked are reset here; persons,
        /// note, the chosen partner, location and pre-order keep their earlier values.
        /// </summary>
        public void LoadReservation(Reservation reservationToEdit = null)
        {
            preOrderClicked = false;
            if (reservationToEdit == null) {
                reservation = new Reservation();
                caption = Translator.GetString(StringTable.GetString235());
            }
            else {
                reservation = reservationToEdit;
                caption = Translator.GetString(StringTable.GetString236());
            }

            // On a reused editor, the window already exists, so the heading has to be updated
            // here.
            if (window != null) window.Heading = caption;
        }

        /// <summary>
        /// Lays out three parts: date button, time spinners and party size on the first row;
        /// customer, location and pre-order buttons on the second; the note editor below. The OK
        /// button starts disabled and is enabled only when a location is chosen in OnUpdateView.
        /// </summary>
        public void BuildWindow()
        {
            // vars
            AxisButton btnDate = new AxisButton{DrawBackground = true, CustomWidget = descriptionDate()};
            btnDate.ButtonPressEvent += BtnDateOnButtonPressEvent;


            btnDate.SetSizeRequest(200, 80);
            Box hChooseDate = HDate();
            Label lbPersons = new Label(Translator.GetString(StringTable.GetString90()) + StringTable.GetString181());
            lbPersons.Xalign = 1f;
            lbPersons.Yalign = 0.5f;
            lbPersons.Markup = AppGlobals.CreatePangoStyle(lbPersons.Text, PangoStyle.TextSize.Medium, null, true, false, false, false);
            // Party size ranges from 1 to 100 in steps of 1 and starts from the current persons
            // field.
            spinPersons = new AxisSpinBox(persons, 1, 100, 1, 0, false, false, AxisOrientation.Vertical
                , ValtaTroition.Undescribed) {Caption = Translator.GetString(StringTable.GetString90())};
            spinPersons.SetSizeRequest(70, 30);
            spinPersons.ValueChanged += OnPersonsValueChanged;
            
            Box hPersons = new Box(Orientation.Horizontal, 2);
            hPersons.PackStart(new Label(), true, true, 0);
            hPersons.PackStartClassic(lbPersons, true, false, 0);
            hPersons.PackStart(spinPersons.Container, false, false, 0);
            
            AxisButton btnPartner = new AxisButton{DrawBackground = true};
            
            btnPartner.SetSizeRequest(200, 80);
            btnPartner.CustomWidget = descriptionPartner();
            btnPartner.Clicked += OnPartnerEvent;
            AxisButton btnEvent = new AxisButton(Translator.GetString(StringTable.GetString237()));
            btnEvent.GtkLabel.Markup = AppGlobals.CreatePangoStyle(btnEvent.Label, PangoStyle.TextSize.Medium, null, true, false, false, false);
            // The customer button gets a drop-down with one item that calls OnDescriptionEvent, so
            // a name can be typed in without picking a stored partner.
            Menu menuEvent = new Menu();
            MenuItem myCat = new MenuItem();
            myCat.SetSizeRequest(150, 50);
            myCat.Activated += OnDescriptionEvent;
            myCat.Child = btnEvent;
            menuEvent.Append(myCat);
            btnPartner.DropDownMenu = menuEvent;
            btnLocation = new AxisButton{DrawBackground = true};
            btnLocation.SetSizeRequest(200, 80);
            btnLocation.CustomWidget = descriptionLocation();
            btnLocation.Clicked += OnLocationEvent;
            

            // Reflects only whether a pre-order existed when the window was built; after that, the
            // button follows the chosen location (OnUpdateView) and the pre-order
            // (UpdatePreReservation).
            this.btnPreOrder.Enabled = preOrder != null;
            this.btnPreOrder.DrawBackground = true;
            
            
            this.btnPreOrder.SetSizeRequest(200, 80);
            this.btnPreOrder.CustomWidget = descriptionPreOrder();
            this.btnPreOrder.Clicked += OnPreOrderEvent;
            Label lbNote = new Label(Translator.GetString(StringTable.GetString238()) + StringTable.GetString181());
            lbNote.Xalign = 0f;
            lbNote.Yalign = 0.5f;
            lbNote.SetSizeRequest(150, -1);
            lbNote.Markup = AppGlobals.CreatePangoStyle(lbNote.Text, PangoStyle.TextSize.Medium, null, true, false, false, false);

            txtNote.BorderWidth = 3;
            txtNote.SetSizeRequest(-1, 120);
            txtNote.Editable = txtNote.CursorVisible = true;
            CssHelper.SetFontCss(txtNote, ExtraFonts.FromString(StringTable.GetString239()));
            txtNote.WrapMode = WrapMode.Word;
            // Every edit to the note goes through OnNoteChanged, which applies the length cap.
            txtNote.Buffer.Changed += OnNoteChanged;
            
            // root
            Box vMainRoot = new Box(Orientation.Vertical, 5);
            
            Box hFirstRowRoot = new Box(Orientation.Horizontal, 5) {Homogeneous = true};
            Box hSecondRowRoot = new Box(Orientation.Horizontal, 5) {Homogeneous = true};
            Box vNoteRoot = new Box(Orientation.Vertical, 5);
            hFirstRowRoot.PackStart(btnDate, true, true, 0);
            hFirstRowRoot.PackStart(hChooseDate, true, true, 0);
            hFirstRowRoot.PackStart(hPersons, true, true, 0);
            
            hSecondRowRoot.PackStart(btnPartner, true, true, 0);
            hSecondRowRoot.PackStart(btnLocation, true, true, 0);
            hSecondRowRoot.PackStart(btnPreOrder, true, true, 0);

            vNoteRoot.PackStart(lbNote, false, true, 0);
            vNoteRoot.PackStart(txtNote, true, true, 0);
            
            vMainRoot.PackStart(hFirstRowRoot, false, false, 0);
            vMainRoot.PackStart(hSecondRowRoot, false, false, 0);
            vMainRoot.PackStart(vNoteRoot, true, true, 0);

            // The note editor gets the initial focus, and CloseOnLoseFocus is off so the window
            // stays open while other dialogs (date, partner, messages) are shown over it.
            window = new AxisWindow(vMainRoot, StringTable.GetString240()) {Focus = txtNote, Heading = caption, CloseOnLoseFocus = false};
            window.SetSizeRequest(800 ,600);
            OkButton.GtkLabel.Markup = AppGlobals.CreatePangoStyle(Translator.GetString(StringTable.GetString241()), PangoStyle.TextSize.Medium, null, true, false, false, false);
            HideButton.GtkLabel.Markup = AppGlobals.CreatePangoStyle(Translator.GetString(StringTable.GetString187()), PangoStyle.TextSize.Medium, null, true, false, false, false);
            // Stays disabled until the location case in OnUpdateView enables it, so a reservation
            // cannot be confirmed without a table.
            OkButton.Enabled = false;
            OkButton.Clicked += OnOkPressed;
            HideButton.Clicked += OnCancel;
            // Closing through CloseEditor then also clears IsActive.
            OnClosingEvent += OnCancelEvent;
        }

        /// <summary>
        /// The second line shows the total quantity of all pre-order lines, cut to a whole number:
        /// quantities 2 and 1.5 add up to 3.5 and show as 3. Without a pre-order it shows the same
        /// empty text the location label uses.
        /// </summary>
        private Box descriptionPreOrder()
        {
            Box boxButton = new Box(Orientation.Vertical, 0);
            Label lbPreOrderText = new Label(Translator.GetString(StringTable.GetString242()) + StringTable.GetString181());
            lbPreOrderText.Xalign = 0.05f;
            lbPreOrderText.Yalign = 0.5f;
            lbPreOrderText.Markup = AppGlobals.CreatePangoStyle(lbPreOrderText.Text, PangoStyle.TextSize.Medium, null, true, false, false, false);

            string final = preOrder != null ? ((int) preOrder.Details.Sum(d => d.Quantity)) + StringTable.GetString244() + Translator.GetString(StringTable.GetString245()) : Translator.GetString(StringTable.GetString243());


            lbPreOrder.Text = final;
            lbPreOrder.Xalign = 0.95f;
            lbPreOrder.Yalign = 0.5f;
            lbPreOrder.Markup = AppGlobals.CreatePangoStyle(lbPreOrder.Text, PangoStyle.TextSize.Medium, null, true, false, true, false);

            boxButton.PackStart(lbPreOrderText, true, true, 0);
            boxButton.PackStart(lbPreOrder, true, true, 0);
            return boxButton;
        }

        /// <summary>
        /// lbLocation is only aligned here; its text comes later from the location case in
        /// OnUpdateView.
        /// </summary>
        private Box descriptionLocation()
        {
            Box boxButton = new Box(Orientation.Vertical, 0);
            Label lbLblLocation = new Label(Translator.GetString(StringTable.GetString85()) + StringTable.GetString181());
            lbLblLocation.Xalign = 0.05f;
            lbLblLocation.Yalign = 0.5f;
            lbLblLocation.Markup = AppGlobals.CreatePangoStyle(lbLblLocation.Text, PangoStyle.TextSize.Medium, null, true, false, false, false);

            lbLocation.Xalign = 0.95f;
            lbLocation.Yalign = 0.5f;

            boxButton.PackStart(lbLblLocation, true, true, 0);
            boxButton.PackStart(lbLocation, true, true, 0);
            return boxButton;
        }

        /// <summary>
        /// lbCustomer is only aligned here; its text comes from the partner case in OnUpdateView.
        /// </summary>
        private Box descriptionPartner()
        {
            Box boxButton = new Box(Orientation.Vertical, 0);
            Label lbLblCustomer = new Label(Translator.GetString(StringTable.GetString86()) + StringTable.GetString181());
            lbLblCustomer.Xalign = 0.05f;
            lbLblCustomer.Yalign = 0.5f;
            lbLblCustomer.Markup = AppGlobals.CreatePangoStyle(lbLblCustomer.Text, PangoStyle.TextSize.Medium, null, true, false, false, false);

            lbCustomer.Xalign = 0.95f;
            lbCustomer.Yalign = 0.5f;

            boxButton.PackStart(lbLblCustomer, true, true, 0);
            boxButton.PackStart(lbCustomer, true, true, 0);
            return boxButton;
        }

        /// <summary>
        /// Hours run from 0 to 23 and minutes from 0 to 59 in steps of 5. When the minute spinner
        /// goes past either end, its MinReached and MaxReached handlers move the hour spinner by
        /// one.
        /// </summary>
        private Box HDate()
        {
            Label lbTimeDate = new Label(Translator.GetString(StringTable.GetString246()) + StringTable.GetString181());
            lbTimeDate.Xalign = 1;
            lbTimeDate.Yalign = 0.5f;
            lbTimeDate.Markup = AppGlobals.CreatePangoStyle(lbTimeDate.Text, PangoStyle.TextSize.Medium, null, true, false, false, false);

            spinHours = new AxisSpinBox(reservationDate.Hour, 0, 23, 1, 0, true, true, AxisOrientation.Vertical, ValtaTroition.End)
            {
                Caption = Translator.GetString(StringTable.GetString247())
            };
            spinHours.SetSizeRequest(50,30);
            spinHours.ValueChanged += OnHourValueChanged;
            
            Label lbTwoDots = new Label(StringTable.GetString181());
            lbTwoDots.Xalign = 0.5f;
            lbTwoDots.Yalign = 0.5f;
            lbTwoDots.Markup = AppGlobals.CreatePangoStyle(lbTwoDots.Text, PangoStyle.TextSize.Medium, null, true, false, false, false);

            spinMinutes = new AxisSpinBox(reservationDate.Minute, 0, 59, 5, 0, true, true, AxisOrientation.Vertical
                , ValtaTroition.Undescribed) {Caption = Translator.GetString(StringTable.GetString248())};
            spinMinutes.SetSizeRequest(50,30);
            spinMinutes.ValueChanged += OnMinutesValueChange;
            spinMinutes.MinReached += OnSpinMinutesMinimum;
            spinMinutes.MaxReached += OnSpinMinutesMaximum;
            
            Box hCustomer = new Box(Orientation.Horizontal, 5);
            hCustomer.PackStartClassic(lbTimeDate, true, false, 0);
            hCustomer.PackStart(spinHours.Container, false, false, 0);
            hCustomer.PackStart(lbTwoDots, false, false, 0);
            hCustomer.PackStart(spinMinutes.Container, false, false, 0);

            return hCustomer;
        }
        /// <summary>
        /// Builds the label of the date button; lbDate is replaced by the formatted date whenever
        /// the date or time changes.
        /// </summary>
        private Box descriptionDate()
        {
            Box boxButton = new Box(Orientation.Vertical, 0);
            Label lbLblTimeDate = new Label(Translator.GetString(StringTable.GetString93()) + StringTable.GetString181());
            lbLblTimeDate.Xalign = 0.05f;
            lbLblTimeDate.Yalign = 0.5f;
            lbLblTimeDate.Markup = AppGlobals.CreatePangoStyle(lbLblTimeDate.Text, PangoStyle.TextSize.Medium, null, true, false, false, false);

            lbDate = new Label(BusinessDomain.GetFormattedDate(reservationDate));
            lbDate.Xalign = 0.95f;
            lbDate.Yalign = 0.5f;
            lbDate.Markup = AppGlobals.CreatePangoStyle(BusinessDomain.GetFormattedDate(reservationDate), PangoStyle.TextSize.Medium, null, true, false, false, false);

            boxButton.PackStart(lbLblTimeDate, true, true, 0);
            boxButton.PackStart(lbDate, true, true, 0);
            return boxButton;
        }
        
        
        

        // - Events
        void OnUpdateView(object obj, EventArgs args)
        {
            // Each case matches the StringTable key that one setter sends, so a setter and its
            // case must use the same key to stay linked.
            switch (obj.ToString())
            {
                case var str when str == StringTable.GetString228():
                    spinPersons.Value = persons;
                    break;
                case var str when str == StringTable.GetString229():
                    txtNote.Buffer.Text = note;
                    break;
                case var str when str == StringTable.GetString230() || str == StringTable.GetString231():
                    // Seconds are always set to zero. For example, chosenDate of 12 May and
                    // chosenTime of 19:40 give 12 May 19:40:00.
                    reservationDate = new DateTime(chosenDate.Year, chosenDate.Month, chosenDate.Day,
                        chosenTime.Hour, chosenTime.Minute, 0);
                    reservation.TimeStamp = reservationDate;
                    lbDate.Markup = AppGlobals.CreatePangoStyle(BusinessDomain.GetFormattedDate(reservationDate), PangoStyle.TextSize.Medium, null, true, false, false, false);
                   
                    spinHours.Value = reservationDate.Hour;
                    // The minute spinner steps by 5, so odd minutes are rounded up to the next
                    // multiple: 7 becomes 7 + 5 - 2 = 10.
                    if (reservationDate.Minute % 5 != 0)
                    {
                        spinMinutes.Value = reservationDate.Minute + 5 - reservationDate.Minute % 5;
                    }
                    else
                    {
                        spinMinutes.Value = reservationDate.Minute;
                    }
                    break;
                case var str when str == StringTable.GetString232():
                    // Uses the configured default restaurant partner when the partner was cleared,
                    // so OK can always read an Id and a Name.
                    chosenPartner ??= Partner.Cache.GetById(AppGlobals.RestaurantDefaultPartner.Id);
                    lbCustomer.Text = chosenPartner.Name;
                    lbCustomer.Markup = AppGlobals.CreatePangoStyle(chosenPartner.Name, PangoStyle.TextSize.Medium, null, true, false, true, false);
                    break;
                case var str when str == StringTable.GetString233():
                    if (chosenLocation != null)
                    {
                        lbLocation.Text = chosenLocation.Name;
                        reservation.LocationId = chosenLocation.Id;
                    }
                    else
                    {
                        lbLocation.Text = Translator.GetString(StringTable.GetString243());
                    }

                    lbLocation.Markup = AppGlobals.CreatePangoStyle(lbLocation.Text, PangoStyle.TextSize.Medium, null, true, false, true, false);
                    // The pre-order button and OK are enabled only while a location is set.
                    // OkButton reads window, which is null during construction, hence the check.
                    btnPreOrder.Enabled = chosenLocation != null;
                    if (window != null) OkButton.Enabled = btnPreOrder.Enabled;
                    break;
                case var str when str == StringTable.GetString234():
                    UpdatePreReservation(null, args);
                    break;
            }
        }

        /// <summary>
        /// Order of checks: first the past-date question for reservations with a lot, then copying
        /// the fields, then the table conflict check, then details, commit and logging. Any refusal
        /// shows the window again and runs it modally instead of closing.
        /// </summary>
        void OnOkPressed(object sender, EventArgs args)
        {
            // A reservation already linked to a lot (LotId > 0) whose time is now in the past
            // needs confirmation; if the user agrees, the lot link is cleared by setting it to -1.
            if (reservation.LotId > 0 && reservationDate < BusinessDomain.Now)
            {
                if ((ResponseType) MessageError.ShowDialog(Translator.GetString(StringTable.GetString249()),
                        ErrorSeverity.Error, null, MessageButtons.YesNo) != ResponseType.Yes)
                {
                    ShowWindow();
                    RunWindowModal();
                    return;
                }

                reservation.LotId = -1;
            }
            
            reservation.DateTime = reservationDate;
            reservation.Persons = persons;
            reservation.PartnerId = (long) chosenPartner.Id;
            reservation.PartnerName = chosenPartner.Name;
            reservation.LocationId = chosenLocation.Id;
            // The logged-in user is recorded as both the logged user and the user of the
            // reservation.
            reservation.LoggedUserId = reservation.UserId = BusinessDomain.LoggedUser.Id;

            // Set while the conflict check runs and cleared just before CloseEditor on the success
            // path.
            IsActive = true;

            foreach (Reservation res in AppState.Reservations.FindReservations(reservationDate))
            {
                // The reservation's own Id is skipped, so editing an existing reservation does not
                // clash with itself. Any other reservation at that time on the same location
                // blocks saving.
                if (res.LocationId == reservation.LocationId && res.Id != reservation.Id)
                {
                    MessageError.ShowDialog(Translator.GetString(StringTable.GetString250()), ErrorSeverity.Report,
                        null, MessageButtons.Ok);
                    ShowWindow();
                    RunWindowModal();
                    return;
                }
            }

            string lastNote = note;
            reservation.Description = lastNote;
            // Old detail lines are cleared so that the lines copied from the current pre-order
            // replace them rather than add to them.
            reservation.ClearDetails(true);

            // add preorder
            if (preOrder != null)
            {
                foreach (RestaurantOrderDetail orderDetail in preOrder.Details)
                {
                    RestaurantOrderDetail detail = reservation.AddNewDetail();
                    // Removes a previous prefix from the pre-order note: with "A", the separator
                    // and "B", only "B" is kept. A note that starts with the separator leaves one
                    // token after empty entries are removed, so it becomes empty. This changes the
                    // pre-order line itself.
                    if (orderDetail.Note.Contains(StringTable.GetString103()))
                    {
                        string[] noteSplit = {StringTable.GetString103()};
                        noteSplit = orderDetail.Note.Split(noteSplit, StringSplitOptions.RemoveEmptyEntries);
                        orderDetail.Note = noteSplit.Length > 1 ? noteSplit[1] : string.Empty;
                    }

                    detail.LocationId = orderDetail.LocationId;
                    detail.ItemId = orderDetail.ItemId;
                    detail.Quantity = orderDetail.Quantity;
                    // Each copied line gets the reservation note, the separator and the stripped
                    // line note, so saving again does not pile up prefixes.
                    detail.Note = reservation.Note + StringTable.GetString103() + orderDetail.Note;
                    detail.VatGroup = orderDetail.VatGroup;
                    detail.IsVATExempt = orderDetail.IsVATExempt;
                    detail.PriceIn = orderDetail.PriceIn;
                    detail.PriceOut = orderDetail.PriceOut;
                    // Price and VAT fields were copied one by one, so VAT and output price are
                    // evaluated again from them.
                    detail.VATEvaluate();
                    detail.PriceOutEvaluate();
                }
            }

            // The same configuration flag is passed for both logging arguments.
            reservation.CommitChanges(AppGlobals.AppConfig.LogAllChangesInOperations, AppGlobals.AppConfig.LogAllChangesInOperations);
            ApplicationLogEntry.AddNewDetailedMessage(string.Format(Translator.GetString(StringTable.GetString251()),
				reservation.Location, 
				reservation.PartnerName, 
				reservation.UserName, 
				reservation.DateTime, 
				reservation.Persons));

            // Each pre-order line is also logged with its item name and quantity.
            if (preOrder != null)
                foreach (OperationDetail detail in preOrder.Details)
                    ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString252()), detail.ItemName, detail.Quantity));

            // The order group opened by OnPreOrderEvent was only a working copy for the pre-order,
            // so it is removed once the lines are stored on the reservation.
            if (preOrder != null && preOrderClicked)
                AppState.WbpRestaurant.RemoveOrderGroup(null, true);
            
            IsActive = false;
            CloseEditor();
        }

        void OnCancel(object sender, EventArgs args)
        {
            // A reservation without changes closes at once. Otherwise the user must confirm: a
            // refusal shows the window again, and acceptance also removes any order group opened
            // for the pre-order.
            if (reservation.IsDirty)
            {
                if ((ResponseType) Message.ShowQuestionDialog(Translator.GetString(StringTable.GetString187())
                        , Translator.GetString(StringTable.GetString253()), StringTable.GetString159()
                        , StringTable.GetString104(), MessageButtons.YesNo) !=
                    ResponseType.Yes)
                {
                    ShowWindow();
                    return;
                }

                if (preOrder != null && preOrderClicked)
                    AppState.WbpRestaurant.RemoveOrderGroup(null, true);
            }

            IsActive = false;
            CloseEditor();
        }

        /// <summary>
        /// Hides the editor and opens an order group built from the reservation, so items can be
        /// added in the normal order screen. preOrderClicked makes OK or a confirmed cancel remove
        /// that group later.
        /// </summary>
        void OnPreOrderEvent(object obj, EventArgs args)
        {
            preOrderClicked = true;
            CloseWindow();
            IsActive = true;
            AxisGroup group = null;
            // A new group is created only when there is no current order group or when the current
            // group's label contains the marker string; otherwise nothing is created and the
            // button states are left as they are.
            if (AppState.WbpRestaurant.OrdersWidget.Current() == null || AppState.WbpRestaurant.OrdersWidget.Current().Label.Contains(StringTable.GetString219()))
            {
                // The current location is switched to the chosen table before the group is
                // created.
                AppGlobals.CurrentLocation = chosenLocation;
                group = AppState.WbpRestaurant.StOrders.CreateOrderGroup(chosenLocation, ReservationScheduler.BuildOrderFromReservation(reservation), true);
                AppState.WbpRestaurant.OrdersWidget.Append(@group, true);
                AppState.WbpRestaurant.UpdateTotals();
            }

            if (@group != null)
                AppState.WbpRestaurant.UpdateButtonStates(@group.CustomData as RestaurantOrder);
        }

        /// <summary>
        /// Only enables the pre-order button and never disables it; disabling is left to the
        /// location case in OnUpdateView.
        /// </summary>
        void UpdatePreReservation(object obj, EventArgs args)
        {
            if (preOrder != null)
            {
                int portions = (int) preOrder.Details.Sum(d => d.Quantity);
                lbPreOrder.Text = portions + StringTable.GetString244() + Translator.GetString(StringTable.GetString245());
                btnPreOrder.Enabled = true;
            }
            else
            {
                lbPreOrder.Text = Translator.GetString(StringTable.GetString243());
            }

            lbPreOrder.Markup = AppGlobals.CreatePangoStyle(lbPreOrder.Text, PangoStyle.TextSize.Medium, null, true, false, true, false);
            
        }

        /// <summary>
        /// Hides the editor and opens the locations view at the reservation time. IsActive lets
        /// OnLocationChosen react, and the Hidden handler brings the editor back if the view is
        /// closed without a choice.
        /// </summary>
        void OnLocationEvent(object obj, EventArgs args)
        {
            CloseWindow();
            AppState.WbpRestaurant.StLocations.LocationsWidget.Hidden += OnLocationCancel;
            IsActive = true;
            TimeSpan difference = reservationDate - BusinessDomain.Now;
            // True when the reservation is at most the configured number of minutes ahead, or
            // already past. For example, now 18:00, reservation 18:20 and a limit of 30 give 20 <=
            // 30, so true.
            bool nextReservation = difference.TotalMinutes <= AppState.Reservations.GetMinutesBeforeReservation();

            AppState.WbpRestaurant.StLocations.RefreshLocations(reservationDate, nextReservation, false);
        }

        void OnLocationChosen(object sender, EventArgs args)
        {
            // The event is shared with other users of the locations widget; only an editor that
            // opened the picker reacts.
            if (!IsActive) return;
            object[] obj = sender as object[];
            // The sender is read as an object array whose second item, when set, is a reservation
            // already on the picked location.
            if (obj != null && obj[1] != null)
            {
                Reservation res = obj[1] as Reservation;
                // The clashing reservation is on the table already chosen for this reservation, so
                // the editor is shown again without changes.
                if (res != null && ChosenLocation != null && res.LocationId == ChosenLocation.Id)
                {
                    ShowWindow();
                    return;
                }

                // The Hidden handler is detached before the widget is killed, so closing it here
                // does not act as a cancel; it is attached again below.
                AppState.WbpRestaurant.StLocations.LocationsWidget.Hidden -= OnLocationCancel;
                AppState.WbpRestaurant.StLocations.LocationsWidget.KillWindow(false);
                
                using (Message dialog = new Message(Translator.GetString(StringTable.GetString254()), null, Translator.GetString(StringTable.GetString255()), null))
                {
                    dialog.Run();
                }
                OkButton.Enabled = ChosenLocation != null;
                if (res != null)
                    AppState.WbpRestaurant.StLocations.RefreshLocations(res.TimeStamp, true, false);
                
                AppState.WbpRestaurant.StLocations.LocationsWidget.Hidden += OnLocationCancel;
            }
            else
            {
                // Without a clash, the location that the locations widget placed in
                // AppGlobals.CurrentLocation becomes the chosen table, and control returns to the
                // editor.
                ChosenLocation = AppGlobals.CurrentLocation;
                IsActive = false;
                ShowWindow();
            }
        }

        /// <summary>
        /// Runs when the locations view is closed without a choice. It detaches itself so it fires
        /// once per opening, then shows the editor again.
        /// </summary>
        void OnLocationCancel(object sender, EventArgs args)
        {
            AppState.WbpRestaurant.StLocations.LocationsWidget.Hidden -= OnLocationCancel;
            IsActive = false;
            ShowWindow();
        }

        void OnFocusOut(object o, FocusOutEventArgs args)
        {
            DialogBase.PushModalDialog(window, StringTable.GetString256());
            window.ShowAll();
        }

        /// <summary>
        /// The picker lists the partner group set in the restaurant profile. A null result still
        /// goes through the setter and falls back to the default partner.
        /// </summary>
        void OnPartnerEvent(object obj, EventArgs args)
        {
            PartnerPicker gr = new PartnerPicker(AppGlobals.RestaurantProfile.PartnersGroupToShow
            .Key);
            
            ChosenPartner = gr.ShowDialog();
        }
        /// <summary>
        /// Cancelling or entering an empty text leaves the partner unchanged. Otherwise a new
        /// Partner with Id 1 is made, its name being the typed text passed through
        /// ToFirstUpperWord.
        /// </summary>
        void OnDescriptionEvent(object obj, EventArgs args)
        {
            AxisMessageEntry axisMessageEntry =
                new AxisMessageEntry(Translator.GetString(StringTable.GetString257()),null,
                    Translator.GetString(StringTable.GetString258()), StringTable.GetString162(), false);
            if ((ResponseType) axisMessageEntry.Run() != ResponseType.Ok || axisMessageEntry.Text.Equals(string.Empty)) return;
            Partner degault = new Partner()
            {
                Id = 1,
                Name = axisMessageEntry.Text.ToFirstUpperWord()
            };
            ChosenPartner = degault;
        }

        /// <summary>
        /// The dialog opens on today's date, and cancelling keeps the old date. The ChosenDate
        /// setter has already refreshed lbDate from the combined date and time; the next line then
        /// formats chosenDate alone.
        /// </summary>
        void BtnDateOnButtonPressEvent(object sender, ButtonPressEventArgs e)
        {
            using (ChooseDate dateDialog = new ChooseDate(BusinessDomain.Today))
            {
                if ((ResponseType) dateDialog.Run() != ResponseType.Ok)
                    return;
                ChosenDate = dateDialog.Selection;
                lbDate.Markup = AppGlobals.CreatePangoStyle(BusinessDomain.GetFormattedDate(chosenDate), PangoStyle.TextSize.Medium, null, true, false, false, false);
            }
        }

        // - Public

        public void CloseWindow()
        {
            window.KillWindow(false);
        }

        public void ShowWindow(bool reinit = false)
        {
            window.ShowAll();
        }

        /// <summary>
        /// Starts the window with Run(false), then processes UI events until the window's Result is
        /// no longer Undefined. It returns true whenever it returns.
        /// </summary>
        public bool RunWindowModal()
        {
            window.Run(false);
            while (true)
            {
                if (window.Result != AxisDialogResult.Undefined) return true;
                PresentationDomain.ProcessUIEvents();
            }
        }

        /// <summary>
        /// Both read window, so they can only be used once BuildWindow has run.
        /// </summary>
        public AxisButton OkButton => window.OptionsButton;
        public AxisButton HideButton => window.HideButton;

        /// <summary>
        /// Detaches the cancel handler, raises OnClosingEvent (which clears IsActive), hides the
        /// window and reopens the reservation chooser with a fresh list.
        /// </summary>
        public void CloseEditor()
        {
            AppState.WbpRestaurant.StLocations.LocationsWidget.Hidden -= OnLocationCancel;
            OnClosingEvent?.Invoke(null, EventArgs.Empty);
            window.Hide();
            AppState.WbpRestaurant.ChooseEditReservationsWindow.LoadReservations();
            AppState.WbpRestaurant.ChooseEditReservationsWindow.Run();
        }

        void OnPersonsValueChanged(object sender, EventArgs args) => Persons = (int) spinPersons.Value;

        void OnNoteChanged(object obj, EventArgs args)
        {
            // Limits the note to 240 characters. Setting the buffer raises Changed once more, and
            // that second call finds the text short enough.
            if (txtNote.Buffer.Text.Length > 240) txtNote.Buffer.Text = txtNote.Buffer.Text.Substring(0, 240);
            // Writing the field directly skips OnPropertyChanged, so OnUpdateView does not set the
            // buffer text again while the user types.
            note = txtNote.Buffer.Text;
        }

        void OnCancelEvent(object obj, EventArgs args) => IsActive = false;
        
        /// <summary>
        /// Adds the difference in hours, so only the hour changes: 14:30 with the spinner at 16
        /// gives AddHours(2), which is 16:30.
        /// </summary>
        void OnHourValueChanged(object obj, EventArgs args) => ChosenTime = chosenTime.AddHours(spinHours.Value - chosenTime.Hour);

        void OnMinutesValueChange(object sender, EventArgs args)
        {
            // Reaching the top value of 59 falls back to 55, the last step of 5. Then the minute
            // difference is added: 14:30 with the spinner at 35 gives 14:35.
            if (spinMinutes.Value == spinMinutes.MaxValue) spinMinutes.Value = 55;
            ChosenTime = chosenTime.AddMinutes(spinMinutes.Value - chosenTime.Minute);
        }
        
        /// <summary>
        /// Moves the hour spinner by one when the minute spinner passes its lower or upper end.
        /// </summary>
        void OnSpinMinutesMinimum(object obj, EventArgs args) => spinHours.Value -= 1;
        void OnSpinMinutesMaximum(object obj, EventArgs args) => spinHours.Value += 1;
    }
}
