/*
 * Runs a full-screen self-ordering page where a customer picks items, reviews a cart and then
 * either places a restaurant order to pay at the counter or pays through the external SelveTor
 * payment manager shown as a QR code. The page builds five screens once in BuildPage and swaps
 * them inside one host box through Show, which also rebuilds the cart or the payment tiles on
 * entry and stops payment polling when the QR screen is left. All cart edits go to the inherited
 * saleOperation, and every change ends in RefreshTotals so the counters and the next buttons
 * follow the cart. An external payment runs as GLib timers on the UI thread, tagged with
 * paymentAttempt so that older timers stop. A confirmed payment sets paidWith, which locks the QR
 * screen until the sale is committed or reset. A one-second idle timer, a thank-you timer and the
 * dialog counter decide when the sale resets by itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cairo;
using Gdk;
using GLib;
using Gtk;
using Resources;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant;
using Warehouse.Business.Restaurant.Combo;
using Warehouse.Component;
using Warehouse.Component.WorkBook;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;

namespace Kiosk
{
    /// <summary>Customer-facing self ordering screen: browse the catalogue, review the cart and pay through an
    /// external payment provider or at the counter.</summary>
    public class KioskScreen : WorkPageBase
    {
        #region Construction and visual state
        /// <summary>
        /// Kiosk settings loaded in the constructor; they drive layout, availability checks,
        /// payment choices, printing and timeouts.
        /// </summary>
        readonly KioskConfig profile;
        /// <summary>
        /// Scaling and orientation helper; every size in the page goes through its Scaled method,
        /// and Vertical picks between the stacked and side-by-side footers.
        /// </summary>
        readonly ScreenLayout layout;
        /// <summary>
        /// Catalogue grid; it raises the tap, plus and group-change events handled below and is
        /// also stored in the inherited stItems.
        /// </summary>
        readonly ItemGrid kioskItems;
        /// <summary>
        /// Location the sale is booked to and whose price group and id are used for pricing and
        /// discounts.
        /// </summary>
        readonly Location saleLocation;
        /// <summary>
        /// Fallback location for counter orders when no order locations group is configured.
        /// </summary>
        readonly Location orderLocation;
        /// <summary>
        /// Current customer; the retail partner until a card or code identifies someone else.
        /// </summary>
        Partner partner;
        /// <summary>
        /// Price group derived from partner and sale location in AssignPartner; used for every
        /// price evaluation in the cart and in orders.
        /// </summary>
        PriceGroup priceGroup;
        /// <summary>
        /// Container that holds exactly one of the five screens at a time.
        /// </summary>
        Box screenHost;
        /// <summary>
        /// Screen now inside screenHost; null only before the first Show.
        /// </summary>
        Widget current;
        /// <summary>
        /// Screens built once in BuildPage and reused; Show compares against these references to
        /// decide what to refresh.
        /// </summary>
        Widget catalogScreen, cartScreen, paymentScreen, qrScreen, doneScreen;
        /// <summary>
        /// These labels stay null until BuildPage runs, which is why RefreshTotals and
        /// AssignPartner check them.
        /// </summary>
        Label lblGroupCaption, lblCount, lblTotal, lblCartTotal, lblQrTotal, lblQrStatus, lblDoneNumber, lblDoneText, lblCustomer;
        Box cartList;
        Box paymentTiles;
        Button btnGoCart, btnCartNext;
        Button btnQrRetry;
        QrCodeWidget qr;
        Spinner qrSpinner;
        /// <summary>How long the customer has to complete an external payment.</summary>
        const int SelveTorWaitMinutes = 15;
        /// <summary>Interval between successive payment verifications.</summary>
        const uint SelveTorPollMs = 5000;
        /// <summary>Timer of the active payment request or verification; 0 when none is running.</summary>
        uint paymentTimer;
        /// <summary>Increased for every order attempt so that stale payment callbacks and timers are recognized and ignored.</summary>
        int paymentAttempt;
        /// <summary>True while waiting for the customer to pay.</summary>
        bool awaitingPayment;
        /// <summary>Payment type of a confirmed external payment whose sale is not committed yet.</summary>
        PaymentType paidWith;
        /// <summary>Interval timer that resets the sale after inactivity.</summary>
        uint idleTimer;
        /// <summary>Timer of the brief thank you screen.</summary>
        uint thanksTimer;
        /// <summary>Last user interaction, used for the inactivity timeout.</summary>
        DateTime lastTouch = DateTime.Now;
        /// <summary>Five taps on the title within three seconds sign out; taps are counted from the first one.</summary>
        int titleTaps;
        /// <summary>
        /// Starts as DateTime.MinValue, so the first tap after start always opens a new
        /// three-second window.
        /// </summary>
        DateTime firstTitleTap;
        /// <summary>True once the page is closing.</summary>
        bool closing;
        /// <summary>Number of dialogs currently shown over the page; the inactivity timeout waits while any is open.</summary>
        int dialogsOpen;

        /// <summary>
        /// Help topic passed to FormHelper in OnHelpRequested.
        /// </summary>
        public override string HelpFile
        {
            get { return StringResources.GetString166(); }
        }
        protected override string PageDescription
        {
            get { return Translator.GetString(StringResources.GetString77()); }
        }
        public override string PageTitle
        {
            get { return Translator.GetString(StringResources.GetString77()); }
        }
        /// <summary>The kiosk runs full screen, without toolbar, tabs or status bar.</summary>
        public override ViewProfile ViewProfile
        {
            get
            {
                // The stored view profile of that name is used when present; otherwise a new one
                // is built on each access and this getter does not store it.
                ViewProfile viewProfile = ViewProfile.GetByName(StringResources.GetString77());
                if (viewProfile == null)
                {
                    viewProfile = new ViewProfile
                    {
                        Name = StringResources.GetString77(),
                        ShowToolbar = false,
                        ShowTabs = false,
                        ShowStatusBar = false,
                        ShowFullScreen = true
                    };
                }
                return viewProfile;
            }
        }

        public KioskConfig Profile
        {
            get { return profile; }
        }

        public ScreenLayout Layout
        {
            get { return layout; }
        }

        /// <summary>
        /// Sets the fields in dependency order: profile and layout, then locations and partner,
        /// then the grid, and only then the sale, which reads all of them.
        /// </summary>
        public KioskScreen()
        {
            KioskConfig configured = KioskConfig.LoadDefaultProfile();
            // With no saved profiles under this key, the loaded defaults are saved and the default
            // profile selected again, so a later start finds a stored one.
            if (CustomConfig.GetAllProfiles(StringResources.GetString27()).Length == 0)
            {
                configured.SaveCurrentProfile();
                configured = configured.SelectDefaultProfile();
            }
            profile = configured;
            layout = new ScreenLayout(profile);
            // Scale is applied before the item grid and any screen widget are created.
            KioskStyles.ApplyScale(layout.Scale);
            ShiftContext.ShiftSettingProfile = ShiftSettingsProfileDB.CurrentProfile(true);
            ShiftContext.ShiftSettingsGlobal = ShiftSettingsGlobalDB.CurrentProfile(true);

            // Must be set before GetRetailPartner, which reads this inherited field to pick the
            // retail partner.
            partnersGroupId = profile.PartnersGroupToShow.Key;
            // Falls back to the location with id 1 when the configured one is not in the cache;
            // orderLocation in turn falls back to this sale location.
            saleLocation = Location.Cache.GetById(profile.DiscountFromLocation.Key) ?? Location.Cache.GetById(1);
            orderLocation = Location.Cache.GetById(profile.OrderLocation.Key) ?? saleLocation;
            partner = GetRetailPartner();
            // Hidden groups default to an empty list so the grid never receives null.
            kioskItems = new ItemGrid(layout)
            {
                CheckAvailability = profile.CheckAvailability,
                DiscountLocationId = saleLocation.Id,
                ItemsGroupsToHide = profile.ItemsGroupsToHide ?? new List<long>(),
                WbpType = App.ItemImages.SaleChannel.Kiosk
            };
            stItems = kioskItems;
            kioskItems.ItemTapped += KioskItems_ItemTapped;
            kioskItems.ItemPlusTapped += KioskItems_ItemPlusTapped;
            kioskItems.ItemsGroupChanged += KioskItems_ItemsGroupChanged;
            // NewSale needs saleLocation and partner, both assigned above.
            NewSale();
            CreateModels();

            // Subscribes to a static event; OnPageClose removes the handler, otherwise the event
            // would keep the page reachable and still call it.
            PresentationDomain.BarcodeRecognized += PresentationDomain_BarcodeRecognized;
        }

        /// <summary>Builds the window and shows the catalogue with an empty cart.</summary>
        protected override void BuildPage()
        {
            // The base page creates mainWidget and the inherited group rail widgets used by
            // BuildCatalogScreen.
            base.BuildPage();

            Box root = new Box(Gtk.Orientation.Vertical, 0);
            root.AddCssClass(StringResources.GetString167());
            root.Append(BuildHeader());
            screenHost = new Box(Gtk.Orientation.Vertical, 0) { Vexpand = true, Hexpand = true };
            root.Append(screenHost);

            // All screens are built up front; only the one passed to Show is attached to
            // screenHost.
            catalogScreen = BuildCatalogScreen();
            cartScreen = BuildCartScreen();
            paymentScreen = BuildPaymentScreen();
            qrScreen = BuildQrScreen();
            doneScreen = BuildDoneScreen();

            mainWidget.PackStart(root, true, true, 0);
            Add(mainWidget);
            mainWidget.ShowAll();
            ShowAll();
            // Show attaches the catalogue; RefreshTotals then disables the cart and next buttons
            // while the cart is empty.
            Show(catalogScreen);
            RefreshTotals();

            // Button 0 matches any mouse button and the capture phase runs before child widgets,
            // so every press anywhere on the page refreshes lastTouch even when a child consumes
            // it.
            GestureClick global = new GestureClick { Button = 0, PropagationPhase = PropagationPhase.Capture };
            global.Pressed += Global_Pressed;
            AddController(global);
            // Checks inactivity every 1000 ms; IdleCheck returns true to keep the timer and false
            // once the page is closing.
            idleTimer = GLib.Timeout.Add(1000, IdleCheck);
        }
        #endregion

        #region Header and catalogue
        Widget BuildHeader()
        {
            Box header = new Box(Gtk.Orientation.Horizontal, layout.Scaled(12));
            header.AddCssClass(StringResources.GetString168());
            // The home button returns to the catalogue; Show ignores it while a confirmed payment
            // waits on the QR screen.
            Button home = KioskStyles.CreateNamedButton(StringResources.GetString169(), StringResources.GetString170(), StringResources.GetString171());
            home.TooltipText = Translator.GetString(StringResources.GetString172());
            home.Clicked += (_, __) => Show(catalogScreen);
            header.Append(home);
            // Uses the configured welcome text when it has any non-blank character, otherwise a
            // translated format filled with the product name.
            Label title = KioskStyles.CreateLabel(StringResources.GetString173(),
                string.IsNullOrWhiteSpace(profile.WelcomeText)
                    ? string.Format(Translator.GetString(StringResources.GetString102()), DataHelper.ProductName)
                    : profile.WelcomeText, 0f);
            title.Hexpand = true;
            title.Ellipsize = Pango.EllipsizeMode.End;
            // five quick taps on the title sign out
            GestureClick titleTapsGesture = new GestureClick();
            titleTapsGesture.Released += Title_Released;
            title.AddController(titleTapsGesture);
            header.Append(title);
            // Empty until AssignPartner finds an identified customer.
            lblCustomer = KioskStyles.CreateLabel(StringResources.GetString174(), string.Empty, 1f);
            lblCustomer.Ellipsize = Pango.EllipsizeMode.End;
            header.Append(lblCustomer);
            return header;
        }

        Widget BuildCatalogScreen()
        {
            // Gap between the rail and the items panel, scaled like every other size.
            int content = layout.Scaled(16);
            Box screen = new Box(Gtk.Orientation.Vertical, layout.Scaled(12));
            screen.MarginStart = screen.MarginEnd = layout.Scaled(20);
            screen.MarginTop = layout.Scaled(12);
            if (layout.ShowBanner)
            {
                screen.Append(BuildBanner());
            }
            Box body = new Box(Gtk.Orientation.Horizontal, content) { Vexpand = true };
            Box rail = new Box(Gtk.Orientation.Vertical, layout.Scaled(8)) { Hexpand = false };
            // The rail keeps a fixed scaled width and takes whatever height the body gives it.
            rail.SetSizeRequest(layout.RailWidth, -1);
            rail.Append(KioskStyles.CreateAccentLabelRow(KioskStyles.CreateLabel(string.Empty, Translator.GetString(StringResources.GetString175()), 0f)));
            itemsGroupRail.Spacing = layout.Scaled(10);
            itemsGroupRail.MarginTop = itemsGroupRail.MarginBottom = itemsGroupRail.MarginStart = itemsGroupRail.MarginEnd = 0;
            // Each group button gets the same fixed size as the rail so the tiles line up in one
            // column.
            foreach (AxisButton groupButton in kioskItems.BuildGroupButtons(layout.RailWidth, layout.RailTileHeight))
            {
                groupButton.SetSizeRequest(layout.RailWidth, layout.RailTileHeight);
                AddToItemsRail(groupButton);
            }
            // A GTK widget has one parent, so the scroll holding the group buttons is taken out of
            // the inherited tabs before it is appended to the rail.
            itemsGroupTabs.Remove(itemsGroupScroll);
            itemsGroupScroll.Vexpand = true;
            itemsGroupScroll.PropagateNaturalWidth = false;
            rail.Append(itemsGroupScroll);
            body.Append(rail);
            Box panel = new Box(Gtk.Orientation.Vertical, layout.Scaled(8)) { Hexpand = true };
            // Starts with the caption of the selected group; KioskItems_ItemsGroupChanged keeps it
            // current.
            lblGroupCaption = KioskStyles.CreateLabel(string.Empty, CurrentGroupCaption(), 0f);
            panel.Append(KioskStyles.CreateAccentLabelRow(lblGroupCaption));
            kioskItems.ItemsView.Vexpand = true;
            kioskItems.ItemsView.Hexpand = true;
            panel.Append(kioskItems.ItemsView);
            body.Append(panel);
            screen.Append(body);
            screen.Append(BuildCatalogFooter());
            return screen;
        }

        /// <summary>The caption of the items group selected in the rail, used also after the active group changes.</summary>
        string CurrentGroupCaption()
        {
            // Falls back to the first button when none is selected, and to an empty caption when
            // there are no buttons or the button carries no ItemsGroup.
            AxisButton active = kioskItems.groupButtons.FirstOrDefault(button => button.Selected)
                                ?? kioskItems.groupButtons.FirstOrDefault();
            ItemsGroup group = active?.CustomData as ItemsGroup;
            return group?.Name.ToFirstUpperWord() ?? string.Empty;
        }

        Widget BuildBanner()
        {
            Box banner = new Box(Gtk.Orientation.Vertical, layout.Scaled(4));
            banner.AddCssClass(StringResources.GetString176());
            // Only the height is fixed at 200 scaled units; the width follows the screen.
            banner.SetSizeRequest(-1, layout.Scaled(200));
            banner.Valign = Align.Start;
            Box text = new Box(Gtk.Orientation.Vertical, layout.Scaled(4)) { Valign = Align.Center, Vexpand = true };
            text.MarginStart = layout.Scaled(40);
            text.Append(KioskStyles.CreateLabel(StringResources.GetString177(), DataHelper.ProductName, 0f));
            text.Append(KioskStyles.CreateLabel(StringResources.GetString178(), Translator.GetString(StringResources.GetString179()).ToUpperInvariant(), 0f));
            banner.Append(text);
            return banner;
        }

        Widget BuildCatalogFooter()
        {
            Box footer = new Box(Gtk.Orientation.Vertical, layout.Scaled(12));
            footer.AddCssClass(StringResources.GetString180());
            // Negative margins cancel the screen's scaled 20 margins on both sides, so the footer
            // spans the full width; at scale 1 the screen insets by 20 and the footer pulls back
            // by 20.
            footer.MarginStart = footer.MarginEnd = -layout.Scaled(20);
            Box counters = new Box(Gtk.Orientation.Vertical, layout.Scaled(4)) { Hexpand = true, Valign = Align.Center };
            counters.AddCssClass(StringResources.GetString181());
            Box countLine = new Box(Gtk.Orientation.Horizontal, 8);
            Label countCaption = KioskStyles.CreateLabel(StringResources.GetString182(), Translator.GetString(StringResources.GetString183()), 0f);
            countCaption.Hexpand = true;
            lblCount = KioskStyles.CreateLabel(StringResources.GetString184(), StringResources.GetString162(), 1f);
            countLine.Append(countCaption);
            countLine.Append(lblCount);
            counters.Append(countLine);
            Box totalLine = new Box(Gtk.Orientation.Horizontal, 8);
            Label totalCaption = KioskStyles.CreateLabel(StringResources.GetString185(), Translator.GetString(StringResources.GetString186()), 0f);
            totalCaption.Hexpand = true;
            // Shows a zero total until RefreshTotals formats the real cart total.
            lblTotal = KioskStyles.CreateLabel(StringResources.GetString187(), Currency.ToString(0, PriceType.NoPrice), 1f);
            totalLine.Append(totalCaption);
            totalLine.Append(lblTotal);
            counters.Append(totalLine);
            Box buttons = new Box(Gtk.Orientation.Horizontal, layout.Scaled(12)) { Homogeneous = true };
            // The identify button exists only when customer cards are enabled; barcode
            // identification follows the same setting.
            if (profile.AskCustomerCard)
            {
                Button identify = KioskStyles.CreateContentButton(
                    ShiftContext.CreateResizableIcon(StringResources.GetString188(), 32, 32),
                    Translator.GetString(StringResources.GetString189()), false, StringResources.GetString190());
                identify.Clicked += (_, __) => AskCustomerCard();
                buttons.Append(identify);
            }
            Button startOver = KioskStyles.CreateContentButton(
                ShiftContext.CreateResizableIcon(StringResources.GetString191(), 32, 32),
                Translator.GetString(StringResources.GetString192()), false, StringResources.GetString193());
            // Starting over discards the whole cart and partner through ResetSale without asking.
            startOver.Clicked += (_, __) => ResetSale();
            buttons.Append(startOver);
            btnGoCart = KioskStyles.CreateContentButton(
                ShiftContext.CreateResizableIcon(StringResources.GetString194(), 32, 32),
                Translator.GetString(StringResources.GetString195()), true, StringResources.GetString196());
            // Stays disabled through RefreshTotals while the cart count is zero.
            btnGoCart.Clicked += (_, __) => Show(cartScreen);
            buttons.Append(btnGoCart);
            // Portrait stacks totals over buttons; landscape puts a fixed-width totals block
            // beside the buttons, which take the remaining width.
            if (layout.Vertical)
            {
                footer.Append(counters);
                footer.Append(buttons);
            }
            else
            {
                Box line = new Box(Gtk.Orientation.Horizontal, layout.Scaled(16));
                ((Widget)counters).SetSizeRequest(layout.Scaled(560), -1);
                line.Append(counters);
                (buttons).Hexpand = true;
                line.Append(buttons);
                footer.Append(line);
            }
            return footer;
        }

        /// <summary>
        /// Builds the common frame of the cart, payment and QR screens: a back button, a title, an
        /// optional subtitle and a vertically expanding content box returned through the out
        /// parameter for the caller to fill.
        /// </summary>
        Box BuildScreenHeader(string title, string text, out Box content)
        {
            Box screen = new Box(Gtk.Orientation.Vertical, layout.Scaled(12));
            screen.MarginStart = screen.MarginEnd = layout.Scaled(20);
            screen.MarginTop = layout.Scaled(12);
            Box line = new Box(Gtk.Orientation.Horizontal, layout.Scaled(8));
            Button back = KioskStyles.CreateNamedButton(StringResources.GetString197(), StringResources.GetString170(), StringResources.GetString198());
            back.Valign = Align.Center;
            // Back follows GoBack, which steps one screen back in the flow rather than always to
            // the catalogue.
            back.Clicked += (_, __) => GoBack();
            line.Append(back);
            Box header = new Box(Gtk.Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center };
            Label heading = KioskStyles.CreateLabel(StringResources.GetString173(), title, 0f);
            heading.Ellipsize = Pango.EllipsizeMode.End;
            header.Append(heading);
            // A null or empty subtitle adds no second label, so the cart screen has a title only.
            if (!string.IsNullOrEmpty(text))
            {
                header.Append(KioskStyles.CreateLabel(StringResources.GetString174(), text, 0f));
            }
            line.Append(header);
            screen.Append(line);
            content = new Box(Gtk.Orientation.Vertical, layout.Scaled(12)) { Vexpand = true };
            screen.Append(content);
            return screen;
        }

        Widget BuildCartScreen()
        {
            Box content;
            Box screen = BuildScreenHeader(Translator.GetString(StringResources.GetString199()), null, out content);
            // Rows are added by RefreshCart each time the cart screen is shown or changed.
            cartList = new Box(Gtk.Orientation.Vertical, layout.Scaled(10));
            cartList.AddCssClass(StringResources.GetString200());
            cartList.Valign = Align.Start;
            ScrolledWindow scroll = AxisLayout.VerticalScroll(cartList, false);
            scroll.Vexpand = true;
            content.Append(scroll);

            Box footer = new Box(Gtk.Orientation.Vertical, layout.Scaled(12));
            footer.AddCssClass(StringResources.GetString180());
            // Same negative-margin trick as the catalogue footer so the bar spans the full width.
            footer.MarginStart = footer.MarginEnd = -layout.Scaled(20);
            Box totalLine = new Box(Gtk.Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center };
            totalLine.AddCssClass(StringResources.GetString181());
            totalLine.Append(KioskStyles.CreateLabel(StringResources.GetString182(), Translator.GetString(StringResources.GetString186()), 0.5f));
            lblCartTotal = KioskStyles.CreateLabel(StringResources.GetString187(), Currency.ToString(0, PriceType.NoPrice), 0.5f);
            totalLine.Append(lblCartTotal);
            Button back = KioskStyles.CreateContentButton(ShiftContext.CreateResizableIcon(StringResources.GetString201(), 28, 28), Translator.GetString(StringResources.GetString53()), false, StringResources.GetString202());
            back.Clicked += (_, __) => Show(catalogScreen);
            btnCartNext = KioskStyles.CreateContentButton(ShiftContext.CreateResizableIcon(StringResources.GetString203(), 28, 28), Translator.GetString(StringResources.GetString204()), true, StringResources.GetString205());
            // GoToPayment refuses an empty cart and a configuration with no payment route.
            btnCartNext.Clicked += (_, __) => GoToPayment();
            // Portrait puts the total above two equal buttons; landscape places back, total and
            // next on one line with the buttons fixed at 160 scaled units.
            if (layout.Vertical)
            {
                footer.Append(totalLine);
                Box line = new Box(Gtk.Orientation.Horizontal, layout.Scaled(12)) { Homogeneous = true };
                line.Append(back);
                line.Append(btnCartNext);
                footer.Append(line);
            }
            else
            {
                Box line = new Box(Gtk.Orientation.Horizontal, layout.Scaled(16));
                ((Widget)back).SetSizeRequest(layout.Scaled(160), -1);
                ((Widget)btnCartNext).SetSizeRequest(layout.Scaled(160), -1);
                line.Append(back);
                line.Append(totalLine);
                line.Append(btnCartNext);
                footer.Append(line);
            }
            screen.Append(footer);
            return screen;
        }

        Widget BuildPaymentScreen()
        {
            Box content;
            Box screen = BuildScreenHeader(Translator.GetString(StringResources.GetString206()), Translator.GetString(StringResources.GetString207()), out content);
            // Tiles stack in portrait and sit side by side in landscape; they are filled by
            // BuildPaymentTiles each time the screen is shown.
            paymentTiles = new Box(layout.Vertical ? Gtk.Orientation.Vertical : Gtk.Orientation.Horizontal, layout.Scaled(24))
            {
                Homogeneous = true,
                Valign = Align.Start,
                MarginTop = layout.Scaled(24)
            };
            content.Append(paymentTiles);
            return screen;
        }

        /// <summary>Builds the payment choices: pay at the counter when it is allowed, then the external payment.</summary>
        void BuildPaymentTiles()
        {
            // Empties the box first, so each visit shows only the current choices and never
            // duplicates tiles.
            while (paymentTiles.FirstChild != null) { paymentTiles.Remove(paymentTiles.FirstChild); }
            if (profile.AllowPayAtCounter)
            {
                Button counter = KioskStyles.CreateContentButton(
                    ShiftContext.CreateResizableIcon(StringResources.GetString208(), 56, 56),
                    Translator.GetString(StringResources.GetString209()), true, StringResources.GetString210());
                counter.AddCssClass(StringResources.GetString211());
                counter.Clicked += PayAtCounter_Clicked;
                paymentTiles.Append(counter);
            }
            // SelveTor is looked up on every build, so enabling or disabling the manager takes
            // effect at the next visit to this screen.
            if (SelveTor != null)
            {
                Button register = KioskStyles.CreateContentButton(
                    ShiftContext.CreateResizableIcon(StringResources.GetString212(), 56, 56),
                    Translator.GetString(StringResources.GetString213()), true, StringResources.GetString214());
                register.AddCssClass(StringResources.GetString211());
                register.Clicked += SelveTor_Clicked;
                paymentTiles.Append(register);
            }
        }

        Widget BuildQrScreen()
        {
            Box content;
            Box screen = BuildScreenHeader(Translator.GetString(StringResources.GetString213()), Translator.GetString(StringResources.GetString215()), out content);
            Box qrBox = new Box(Gtk.Orientation.Vertical, 0) { Halign = Align.Center, Valign = Align.Center, Vexpand = true };
            qrBox.AddCssClass(StringResources.GetString216());
            // The QR image is 420 scaled units in portrait and 340 in landscape.
            qr = new QrCodeWidget(layout.Scaled(layout.Vertical ? 420 : 340));
            qrBox.Append(qr);
            content.Append(qrBox);
            Box statusLine = new Box(Gtk.Orientation.Horizontal, layout.Scaled(12)) { Halign = Align.Center };
            // The spinner and the status text are switched by ShowWaiting as the payment request
            // moves on.
            qrSpinner = new Spinner { Spinning = true };
            qrSpinner.SetSizeRequest(layout.Scaled(32), layout.Scaled(32));
            statusLine.Append(qrSpinner);
            lblQrStatus = KioskStyles.CreateLabel(StringResources.GetString174(), string.Empty, 0.5f);
            lblQrStatus.Wrap = true;
            lblQrStatus.Justify = Justification.Center;
            statusLine.Append(lblQrStatus);
            content.Append(statusLine);
            Box footer = new Box(Gtk.Orientation.Vertical, layout.Scaled(12));
            footer.AddCssClass(StringResources.GetString180());
            footer.MarginStart = footer.MarginEnd = -layout.Scaled(20);
            Box totalLine = new Box(Gtk.Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center };
            totalLine.AddCssClass(StringResources.GetString181());
            totalLine.Append(KioskStyles.CreateLabel(StringResources.GetString182(), Translator.GetString(StringResources.GetString186()), 0.5f));
            lblQrTotal = KioskStyles.CreateLabel(StringResources.GetString187(), Currency.ToString(0, PriceType.NoPrice), 0.5f);
            totalLine.Append(lblQrTotal);
            footer.Append(totalLine);
            Box line = new Box(Gtk.Orientation.Horizontal, layout.Scaled(12)) { Homogeneous = true };
            Button cancel = KioskStyles.CreateActionButton(Translator.GetString(StringResources.GetString217()), false, StringResources.GetString218());
            // Cancel goes back to the payment choices; Show leaving the QR screen stops the
            // payment timers, but does nothing while a confirmed payment awaits commit.
            cancel.Clicked += (_, __) => GoBack();
            line.Append(cancel);
            // Hidden by ShowWaiting and shown by CommitRegisteredSale only when committing a paid
            // sale failed.
            btnQrRetry = KioskStyles.CreateActionButton(Translator.GetString(StringResources.GetString219()), true, StringResources.GetString220());
            btnQrRetry.Clicked += (_, __) => RetryCommit();
            line.Append(btnQrRetry);
            footer.Append(line);
            screen.Append(footer);
            return screen;
        }

        Widget BuildDoneScreen()
        {
            Box screen = new Box(Gtk.Orientation.Vertical, layout.Scaled(16)) { Valign = Align.Center, Vexpand = true };
            screen.MarginStart = screen.MarginEnd = layout.Scaled(40);
            screen.Append(KioskStyles.CreateLabel(StringResources.GetString221(), StringResources.GetString222(), 0.5f));
            screen.Append(KioskStyles.CreateLabel(StringResources.GetString223(), Translator.GetString(StringResources.GetString224()), 0.5f));
            // Filled by ShowThanks and hidden when no number or location is given.
            lblDoneNumber = KioskStyles.CreateLabel(StringResources.GetString225(), string.Empty, 0.5f);
            screen.Append(lblDoneNumber);
            lblDoneText = KioskStyles.CreateLabel(StringResources.GetString226(), string.Empty, 0.5f);
            lblDoneText.Wrap = true;
            lblDoneText.Justify = Justification.Center;
            screen.Append(lblDoneText);
            Button again = KioskStyles.CreateActionButton(Translator.GetString(StringResources.GetString227()), true, StringResources.GetString228());
            again.Halign = Align.Center;
            again.SetSizeRequest(layout.Scaled(320), -1);
            again.MarginTop = layout.Scaled(24);
            // Lets the customer skip the thank-you timeout and start a new sale at once.
            again.Clicked += (_, __) => ResetSale();
            screen.Append(again);
            return screen;
        }
        #endregion

        #region Screen flow and transaction
        /// <summary>
        /// Swaps the visible screen and runs per-screen setup. Passing null or the screen already
        /// shown does nothing, so re-showing the current screen refreshes nothing.
        /// </summary>
        void Show(Widget screen)
        {
            if (screen == null || current == screen) { return; }
            if (current == qrScreen)
            {
                // A confirmed but uncommitted payment (paidWith set) keeps the customer on the QR
                // screen; only the done screen may replace it. ResetSale clears paidWith first, so
                // it can still leave.
                if (paidWith != null && screen != doneScreen)
                {
                    return;
                }
                // Leaving the QR screen stops link generation or verification and invalidates
                // their attempt number.
                CancelTimer();
            }
            if (current != null)
            {
                screenHost.Remove(current);
            }
            screenHost.Append(screen);
            screen.Show();
            current = screen;
            // Every screen change counts as activity, so the idle timeout restarts.
            EnterActivity();
            if (screen == cartScreen)
            {
                RefreshCart();
            }
            else if (screen == paymentScreen)
            {
                BuildPaymentTiles();
            }
        }

        /// <summary>
        /// Steps back one stage: QR to payment choices, payment choices to cart, and anything else
        /// to the catalogue.
        /// </summary>
        void GoBack()
        {
            if (current == qrScreen)
            {
                Show(paymentScreen);
            }
            else if (current == paymentScreen)
            {
                Show(cartScreen);
            }
            else
            {
                Show(catalogScreen);
            }
        }

        /// <summary>The partner to whom the self ordered items are sold; the configured retail customer when present.</summary>
        Partner GetRetailPartner()
        {
            // Picks the partner with the lowest code, compared without case, in the configured
            // partners group; each call queries the group again.
            try
            {
                using (var partners = Partner.GetAll(partnersGroupId))
                {
                    Partner retail = partners.OrderBy(p => p.Code, StringComparer.OrdinalIgnoreCase).FirstOrDefault();
                    if (retail != null)
                    {
                        return retail;
                    }
                }
            }
            catch { }
            // When the group yields nobody or the query throws, the partner with id 1 is used.
            return Partner.Cache.GetById(1);
        }

        /// <summary>
        /// Replaces the inherited saleOperation with an empty sale booked to the sale location, the
        /// current partner and the logged user, dated now.
        /// </summary>
        void NewSale()
        {
            saleOperation = new Sale();
            saleOperation.LocationId = saleLocation.Id;
            saleOperation.Location = saleLocation.Name;
            saleOperation.LocationCode = saleLocation.Code;
            AssignPartner();
            saleOperation.LoggedUserId = saleOperation.UserId = BusinessDomain.LoggedUser.Id;
            saleOperation.LoggedUserName = saleOperation.UserName = BusinessDomain.LoggedUser.Name;
            saleOperation.LoggedUserName2 = saleOperation.UserName2 = BusinessDomain.LoggedUser.Name2;
            saleOperation.Date = BusinessDomain.Today;
            saleOperation.TimeStamp = BusinessDomain.Now;
            // Prices entered in this sale are treated as including VAT.
            saleOperation.BasePricesOnPricePlusVAT = true;
        }

        /// <summary>
        /// Copies the partner onto the sale and derives the price group from the partner's and the
        /// sale location's groups; callers re-evaluate existing lines when the partner changes.
        /// </summary>
        void AssignPartner()
        {
            saleOperation.PartnerId = partner.Id;
            saleOperation.PartnerName = partner.Name;
            saleOperation.PartnerName2 = partner.Name2;
            saleOperation.PartnerCode = partner.Code;
            priceGroup = Operation.GetPriceGroup(partner.PriceGroup, saleLocation.PriceGroup);
            // The label is null when this runs from the constructor, before BuildPage.
            if (lblCustomer != null)
            {
                // The name is shown only for a partner other than id 1 and the retail partner, so
                // the default customer leaves the label blank.
                bool identified = partner.Id != 1 && partner.Id != GetRetailPartner().Id;
                lblCustomer.Text = identified ? partner.Name : string.Empty;
            }
        }

        /// <summary>
        /// Sums UnitQuantity over every detail line of the sale; zero means the cart counts as
        /// empty for the next buttons, payment and idle logic.
        /// </summary>
        double CartCount
        {
            get
            {
                return saleOperation.Details.Sum(d => d.UnitQuantity);
            }
        }

        /// <summary>Adds an item to the cart, merging it with an existing line of the same item and note.</summary>
        public void AddItemToCart(Item item, double quantity, IList<string> notes, ComboSelection selection = null)
        {
            // A null item or a quantity of zero or less adds nothing.
            if (item == null || quantity <= 0)
            {
                return;
            }
            // With availability checks on, the grid decides whether the quantity can be sold; a
            // refusal adds nothing.
            if (profile.CheckAvailability && !kioskItems.CheckItemAvailability(item, quantity, true))
            {
                return;
            }
            // Notes become a single string so that equal note sets compare equal when lines are
            // merged.
            string note = RestaurantNote.Compose(notes, string.Empty, string.Empty);
            // A combo is built only when the dialog supplied a selection and the item has a combo
            // definition; otherwise the item is added as a plain line.
            ComboDefinition combo = selection != null ? ComboDefinition.Cache.Get(item.Id) : null;
            if (combo != null)
            {
                // Combo lines are never merged; each combo added creates its own parent and
                // component lines.
                ComboService.Build<SaleDetail>(saleOperation, item, combo, selection, priceGroup, (int)saleLocation.Id, quantity, note);
                EnterActivity();
                RefreshTotals();
                if (current == cartScreen) { RefreshCart(); }
                return;
            }
            // Merges into a line of the same item (the unit item when the line uses a
            // presentation) with the same note, treating a null note as empty, that is neither a
            // combo component nor a combo parent. Adding 2 of an item with no notes to an existing
            // plain line of 1 gives one line of 3.
            SaleDetail existing = saleOperation.Details.FirstOrDefault(d =>
                (d.UsesPresentation ? d.UnitItemId : d.ItemId) == item.Id && (d.Note ?? string.Empty) == note &&
                !d.IsComboChild && !ComboService.HasChildren(saleOperation.Details, d));
            if (existing != null)
            {
                existing.UnitQuantity += quantity;
            }
            else
            {
                SaleDetail detail = saleOperation.AddNewDetail();
                // If the item cannot be evaluated for the price group, the new empty detail is
                // taken out again so no blank line stays in the sale.
                if (!detail.ItemEvaluate(item, priceGroup, true))
                {
                    saleOperation.Details.Remove(detail);
                    return;
                }
                detail.UnitQuantity = quantity;
                detail.Note = note;
            }
            EnterActivity();
            RefreshTotals();
            // The cart rows are rebuilt only when the cart is on screen; Show rebuilds them on the
            // next entry otherwise.
            if (current == cartScreen) { RefreshCart(); }
        }

        /// <summary>
        /// Applies a step to a line's quantity. Reaching zero or less removes the line (quantity 1
        /// with step -1 gives 0, so the line goes), combos through ComboService so their components
        /// are handled with them.
        /// </summary>
        void ChangeLineQuantity(SaleDetail detail, int step)
        {
            double quantity = detail.UnitQuantity + step;
            bool combo = ComboService.HasChildren(saleOperation.Details, detail);
            if (quantity <= 0)
            {
                if (combo)
                {
                    ComboService.Remove(saleOperation, detail);
                }
                else
                {
                    saleOperation.Details.Remove(detail);
                }
                // Removal changes the row set, so the whole list is rebuilt.
                RefreshCart();
            }
            else
            {
                // A combo parent's quantity is set through ComboService, plain lines directly.
                if (combo)
                {
                    ComboService.SetParentQuantity(saleOperation, detail, quantity);
                }
                else
                {
                    detail.UnitQuantity = quantity;
                }
                // When the line stays, only the rows showing this detail refresh their values in
                // place instead of rebuilding the list.
                foreach (SaleLineRow row in cartList.ChildWidgets().OfType<SaleLineRow>())
                {
                    if (row.Detail == detail)
                    {
                        row.RefreshValues();
                    }
                }
            }
            RefreshTotals();
        }

        /// <summary>
        /// Drops a line at once, whatever its quantity; combo parents go through ComboService.
        /// </summary>
        void RemoveLine(SaleDetail detail)
        {
            if (ComboService.HasChildren(saleOperation.Details, detail))
            {
                ComboService.Remove(saleOperation, detail);
            }
            else
            {
                saleOperation.Details.Remove(detail);
            }
            RefreshCart();
            RefreshTotals();
        }

        void EditLineNote(SaleDetail detail)
        {
            EnterActivity();
            // The dialog edits a note for the given line; the modifiers setting decides what it
            // offers.
            ItemNoteDialog dialog = new ItemNoteDialog(detail, layout, profile.UseModifiers);
            // Counting the open dialog stops the inactivity reset while the customer is typing;
            // finally keeps the counter balanced even when the dialog throws.
            dialogsOpen++;
            try
            {
                if (dialog.ShowDialog() != AxisDialogResult.Ok)
                {
                    return;
                }
            }
            finally
            {
                dialogsOpen--;
                // Activity is refreshed on close so the idle timeout counts from the end of the
                // dialog.
                EnterActivity();
            }
            // The note is written only after OK; cancelling leaves the line unchanged.
            detail.Note = dialog.Note;
            RefreshCart();
        }

        /// <summary>
        /// Rebuilds the cart rows from the sale. It does nothing before BuildPage has created the
        /// list.
        /// </summary>
        void RefreshCart()
        {
            if (cartList == null) { return; }
            while (cartList.FirstChild != null) { cartList.Remove(cartList.FirstChild); }
            // Only item lines that are not combo components get a row; ToList snapshots them
            // because the row handlers can change the details collection.
            foreach (SaleDetail detail in saleOperation.Details.Where(d => d.ItemId > 0 && !d.IsComboChild).ToList())
            {
                SaleLineRow row = new SaleLineRow(detail, layout, saleOperation.Details);
                // Handlers read row.Detail, the detail this row was created for.
                row.StepRequested += (_, step) => ChangeLineQuantity(row.Detail, step);
                row.DropRequested += (_, __) => RemoveLine(row.Detail);
                row.EditRequested += (_, __) => EditLineNote(row.Detail);
                cartList.Append(row);
            }
            // With no rows a translated empty-cart message is shown instead.
            if (cartList.FirstChild == null)
            {
                Label empty = KioskStyles.CreateLabel(StringResources.GetString174(), Translator.GetString(StringResources.GetString229()), 0.5f);
                empty.MarginTop = empty.MarginBottom = layout.Scaled(24);
                cartList.Append(empty);
            }
            cartList.ShowAll();
        }

        /// <summary>
        /// Copies the count and the VAT-inclusive total to every label that exists and enables the
        /// cart and next buttons only when the count is above zero.
        /// </summary>
        void RefreshTotals()
        {
            double count = CartCount;
            string totals = Currency.ToString(saleOperation.TotalPlusVAT, PriceType.NoPrice);
            if (lblCount != null) { lblCount.Text = KioskStyles.FormatQuantity(count); }
            if (lblTotal != null) { lblTotal.Text = totals; }
            if (lblCartTotal != null) { lblCartTotal.Text = totals; }
            if (lblQrTotal != null) { lblQrTotal.Text = totals; }
            if (btnGoCart != null) { btnGoCart.Sensitive = count > 0; }
            if (btnCartNext != null) { btnCartNext.Sensitive = count > 0; }
        }

        /// <summary>
        /// Starts a new customer from scratch: stops a pending thank-you timer, clears a confirmed
        /// payment, restores the retail partner, replaces the sale and returns to the catalogue.
        /// </summary>
        public void ResetSale()
        {
            if (thanksTimer != 0)
            {
                GLib.Source.Remove(thanksTimer);
                thanksTimer = 0;
            }
            // Cleared before Show, because a set paidWith would keep Show from leaving the QR
            // screen.
            paidWith = null;
            partner = GetRetailPartner();
            NewSale();
            RefreshTotals();
            RefreshCart();
            Show(catalogScreen);
        }
        #endregion

        #region Events
        /// <summary>Item activation opens the item dialog; quick add remains available from a tile's plus control.</summary>
        void KioskItems_ItemTapped(object item, EventArgs sender)
        {
            // Taps that do not carry an Item are ignored.
            Item catalogItem = item as Item;
            if (catalogItem == null)
            {
                return;
            }
            EnterActivity();
            // The dialog starts from the item's price in the current price group and returns
            // quantity, modifiers and any combo selection.
            ComboItemDialog focus = new ComboItemDialog(
                catalogItem, catalogItem.GetPriceGroupPrice(priceGroup), layout, profile.UseModifiers, priceGroup);
            // Counted as an open dialog so IdleCheck does not reset the sale underneath it.
            dialogsOpen++;
            AxisDialogResult result;
            try
            {
                result = focus.ShowDialog();
            }
            finally
            {
                dialogsOpen--;
                EnterActivity();
            }
            if (result != AxisDialogResult.Ok)
            {
                return;
            }
            // AddItemToCart applies the availability check and the merge rules to the dialog's
            // result.
            AddItemToCart(catalogItem, focus.Quantity, focus.SelectedModifiers, focus.Selection);
        }

        void KioskItems_ItemPlusTapped(object o, EventArgs t)
        {
            Item item = o as Item;
            // Combos need choices, so the quick plus control opens the full dialog for them.
            if (item != null && ComboDefinition.Cache.IsCombo(item.Id))
            {
                KioskItems_ItemTapped(o, t);
                return;
            }
            // Plain items are added one at a time without notes; a null from a non-Item sender is
            // ignored by AddItemToCart.
            AddItemToCart(o as Item, 1, null);
        }

        void KioskItems_ItemsGroupChanged(object o, EventArgs t)
        {
            if (lblGroupCaption != null)
            {
                // Shows the new group's name with its first word capitalised, or an empty caption
                // when the sender is not an ItemsGroup.
                lblGroupCaption.Text = (o as ItemsGroup)?.Name.ToFirstUpperWord() ?? string.Empty;
            }
        }

        /// <summary>
        /// Runs for every press captured at the page level.
        /// </summary>
        void Global_Pressed(object sender, PressedArgs args)
        {
            EnterActivity();
        }

        void AskCustomerCard()
        {
            EnterActivity();
            dialogsOpen++;
            try
            {
                using (AxisMessageEntry dialog = new AxisMessageEntry(
                    Translator.GetString(StringResources.GetString230()), StringResources.GetString188(), Translator.GetString(StringResources.GetString231()), string.Empty, false))
                {
                    // A cancelled dialog or blank entry leaves the customer unchanged.
                    if ((ResponseType)dialog.Run() != ResponseType.Ok || string.IsNullOrWhiteSpace(dialog.Text))
                    {
                        return;
                    }
                    // Surrounding spaces are trimmed, and a card that matches nobody shows a
                    // warning.
                    IdentifyCustomer(dialog.Text.Trim(), true);
                }
            }
            finally
            {
                dialogsOpen--;
                EnterActivity();
            }
        }

        /// <summary>
        /// Looks the text up as a card number first and then as a partner code. Returns false
        /// without touching the sale when neither matches; the warning appears only when asked for,
        /// so silent barcode scans do not raise dialogs.
        /// </summary>
        bool IdentifyCustomer(string card, bool alertOnNotFound)
        {
            Partner identified = Partner.GetByCard(card) ?? Partner.GetByCode(card);
            if (identified == null)
            {
                if (alertOnNotFound) { MessageError.ShowDialog(Translator.GetString(StringResources.GetString232()), ErrorSeverity.Warning, null, MessageButtons.Ok); }
                return false;
            }
            partner = identified;
            AssignPartner();
            // Every priced line but a combo's components, which keep their option price, is
            // re-evaluated for the new partner's price group while its quantity is kept.
            // ItemEvaluate may reset the quantity, which is why it is saved
            // first and restored afterwards.
            foreach (SaleDetail detail in saleOperation.Details.Where(d => d.ItemId > 0 && !d.IsComboChild).ToList())
            {
                Item item = detail.PickedItem;
                if (item != null)
                {
                    // Quantity is saved here and written back after evaluation.
                    double quantity = detail.Quantity;
                    detail.ItemEvaluate(item, priceGroup, true);
                    detail.Quantity = quantity;
                }
            }
            RefreshTotals();
            if (current == cartScreen)
            {
                RefreshCart();
            }
            return true;
        }

        /// <summary>Advances from the cart only when a payment route exists.</summary>
        void GoToPayment()
        {
            // Called both from the cart button and from OnPayRequested, so the empty-cart and
            // no-route checks are repeated here.
            if (CartCount <= 0) { return; }
            // Without counter payment and without an enabled SelveTor manager there is nothing to
            // offer, so a warning is shown instead of an empty payment screen.
            if (!profile.AllowPayAtCounter && SelveTor == null)
            {
                MessageError.ShowDialog(Translator.GetString(StringResources.GetString233()), ErrorSeverity.Warning, null, MessageButtons.Ok);
                return;
            }
            Show(paymentScreen);
        }
        #endregion

        #region Restaurant orders
        /// <summary>The location where the order is placed: the configured order location, or the first location of
        /// the configured group that has no open order.</summary>
        Location FindOrderLocation()
        {
            // With no group configured, or a group id missing from the cache, the fixed order
            // location is returned without checking for open orders.
            long groupId = profile.OrderLocationsGroup.Key;
            if (groupId <= 0)
            {
                return orderLocation;
            }
            LocationsGroup group = LocationsGroup.Cache.GetById(groupId);
            if (group == null)
            {
                return orderLocation;
            }
            // Subgroups are matched by code prefix, ignoring case: a group coded 01 takes in
            // groups 01, 0102 and 010203.
            List<long> groupIds = LocationsGroup.GetAllFlat()
                .Where(g => g.Code.StartsWith(group.Code, StringComparison.OrdinalIgnoreCase)).Select(g => g.Id).ToList();
            IEnumerable<Location> candidates = Location.GetAll().Where(l => groupIds.Contains(l.GroupId));
            // Candidates are tried in code order and the first one with no open restaurant order
            // wins; null means every location is busy.
            foreach (Location location in candidates.OrderBy(l => l.Code, StringComparer.OrdinalIgnoreCase).ToList())
            {
                using (var open = RestaurantOrder.Get(location.Id))
                {
                    if (open.Count == 0)
                    {
                        return location;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the cart into a restaurant order at the given location, priced with the current
        /// price group and stamped with the current partner and logged user.
        /// </summary>
        RestaurantOrder BuildOrder(Location location)
        {
            RestaurantOrder order = new RestaurantOrder
            {
                PartnerId = partner.Id,
                PartnerCode = partner.Code,
                PartnerName = partner.Name,
                PartnerName2 = partner.Name2,
                TimeStamp = BusinessDomain.Now,
                LocationId = location.Id,
                Location = location.Name
            };
            order.LoggedUserId = order.UserId = BusinessDomain.LoggedUser.Id;
            order.LoggedUserName = order.UserName = BusinessDomain.LoggedUser.Name;
            order.SetVATExempt(false);
            // Only item lines with a positive quantity are copied, and combo components are
            // skipped because each combo is rebuilt from its parent.
            foreach (SaleDetail sold in saleOperation.Details.Where(d => d.ItemId > 0 && d.Quantity > 0 && !d.IsComboChild))
            {
                Item item = sold.PickedItem;
                if (item != null)
                {
                    // Combo parents are rebuilt on the order from the selection inferred from the
                    // sale's component lines; a parent without a definition in the cache is
                    // skipped entirely.
                    if (ComboService.HasChildren(saleOperation.Details, sold))
                    {
                        ComboDefinition definition = ComboDefinition.Cache.Get(sold.ItemId);
                        if (definition != null)
                        {
                            RestaurantOrderDetail comboLine = ComboService.Build<RestaurantOrderDetail>(order, item, definition,
                                ComboService.InferSelection(definition, saleOperation.Details, sold), priceGroup, (int)location.Id, sold.UnitQuantity, sold.Note);
                            comboLine.TimeStamp = BusinessDomain.Now;
                            // Components get the parent's timestamp so the whole combo carries one
                            // time.
                            foreach (RestaurantOrderDetail child in ComboService.Children(order.Details, comboLine))
                            {
                                child.TimeStamp = comboLine.TimeStamp;
                            }
                        }
                        continue;
                    }
                    // Plain lines get the item, quantity and note from the sale, then buying
                    // price, group selling price, VAT, price and total are evaluated in that order
                    // on the order detail.
                    OperationDetail converted = (OperationDetail)order.AddNewDetail();
                    converted.LocationId = (int)location.Id;
                    Item assigned = converted.AssignItem(item);
                    converted.Quantity = sold.Quantity;
                    converted.Note = sold.Note;
                    converted.SetVATExempt(false);
                    converted.PriceIn = converted.GetItemPriceIn(assigned);
                    converted.PriceOut = converted.GetGroupPriceOut(priceGroup);
                    converted.VATEvaluate();
                    converted.PriceOutEvaluate();
                    converted.TotalEvaluate();
                    converted.TimeStamp = BusinessDomain.Now;
                }
            }
            return order;
        }

        /// <summary>
        /// Places the cart as a restaurant order on a free location and prints what the profile
        /// asks for; the sale itself is paid later at the counter.
        /// </summary>
        void PayAtCounter_Clicked(object o, EventArgs t)
        {
            EnterActivity();
            if (CartCount <= 0) { return; }
            Location freeLocation = FindOrderLocation();
            if (freeLocation == null)
            {
                MessageError.ShowDialog(Translator.GetString(StringResources.GetString234()), ErrorSeverity.Warning, null, MessageButtons.Ok);
                return;
            }
            RestaurantOrder order = BuildOrder(freeLocation);
            // An order with no copyable lines is dropped without a message.
            if (order.Details.Count == 0)
            {
                return;
            }
            HardwareErrorResponse response;
            do
            {
                // The retry flag is reset on each pass; only HandleHardwareError can set it to run
                // the loop again.
                response.Retry = false;
                try
                {
                    // The order is always placed; kitchen and customer prints are added as flags
                    // from the profile.
                    FinalizeAction action = FinalizeAction.Order;
                    if (profile.PrintKitchenOrder) { action |= FinalizeAction.Kitchen; }
                    if (profile.PrintCustomerOrder) { action |= FinalizeAction.Customer; }
                    FinalizeOperationOptions message = new FinalizeOperationOptions()
                    {
                        Sale = order.CreateSale(),
                        DeltaSale = order.CreateDeltaSale(),
                        CustomerOrderSale = order.CreateSale(),
                        CustomerOrderDeltaSale = order.CreateDeltaSale(true),
                        RestaurantOrder = order,
                        CustomerOrderTitle = Translator.GetString(StringResources.GetString235()),
                        KitchenSale = order.CreateSale(true),
                        KitchenDeltaSale = order.CreateDeltaSale(),
                        KitchenTitle = Translator.GetString(StringResources.GetString236()),
                        Action = action
                    };
                    BusinessDomain.DeviceManager.FinalizeOperation(message);
                }
                catch (HardwareErrorException ex)
                {
                    // The device manager decides on a hardware error; without a retry the order is
                    // abandoned and the customer stays on the payment screen.
                    response = BusinessDomain.DeviceManager.HandleHardwareError(ex);
                    if (!response.Retry)
                    {
                        return;
                    }
                }
                catch (InsufficientItemAvailabilityException availabilityException)
                {
                    // Stock shortages name the item; any other failure shows a generic error. Both
                    // end the attempt.
                    MessageError.ShowDialog(string.Format(Translator.GetString(StringResources.GetString237()), availabilityException.ItemName), ErrorSeverity.Warning, availabilityException, MessageButtons.Ok);
                    return;
                }
                catch (Exception ex)
                {
                    MessageError.ShowDialog(Translator.GetString(StringResources.GetString238()), ErrorSeverity.Error, ex, MessageButtons.Ok);
                    return;
                }
            }
            while (response.Retry);
            ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringResources.GetString239()), order.Location, order.PartnerName));
            // After the order is stored, a data download is requested through the base page.
            RequestDataDownload();
            // Ids below -10 are mapped back to a positive number and others are kept: id -15 gives
            // 5, id 7 stays 7, id -5 stays -5.
            long number = order.Id < -10 ? -(order.Id + 10) : order.Id;
            bool hasOrderLocationsGroup = profile.OrderLocationsGroup.Key > 0;
            // With an order locations group, or a number of zero or less, the location name is
            // shown; otherwise the number is. Id -5 gives -5, so the location name is used.
            string where = hasOrderLocationsGroup || number <= 0 ? order.Location : number.ToString();
            ShowThanks(where, Translator.GetString(StringResources.GetString240()));
        }
        #endregion

        #region SelveTor payment
        /// <summary>
        /// Finds, on every access, the first payment manager that is enabled and whose runtime type
        /// name equals the configured resource name; null when there is none.
        /// </summary>
        static EPaymentManager SelveTor
        {
            get
            {
                return PresentationDomain.ePaymentsManagers
                    .FirstOrDefault(m => m.GetType().Name == StringResources.GetString256() && m.IsEnable());
            }
        }

        /// <summary>Starts an external payment operation and shows the provider reference as a scannable QR image.</summary>
        void SelveTor_Clicked(object o, EventArgs t)
        {
            EnterActivity();
            if (CartCount <= 0) { return; }
            EPaymentManager manager = SelveTor;
            if (manager == null)
            {
                MessageError.ShowDialog(Translator.GetString(StringResources.GetString241()), ErrorSeverity.Warning, null, MessageButtons.Ok);
                return;
            }
            // The manager names the payment type it books to; the payment is refused when that
            // type is not found.
            PaymentType paymentType = PaymentType.GetById(manager.GetPaymentTypeUsed());
            if (paymentType == null)
            {
                MessageError.ShowDialog(Translator.GetString(StringResources.GetString242()), ErrorSeverity.Warning, null, MessageButtons.Ok);
                return;
            }
            // When payment types must map to cashbooks, a type without a mapping is refused before
            // anything starts.
            if (ShiftSettingsGlobalDB.CurrentProfile(false).EnablePaymentTypeToCashbook &&
                 !ShiftSettingsGlobalDB.CurrentProfile(false).PaymentsTypeCashBookEntity.ContainsKey(paymentType.Id))
            {
                MessageError.ShowDialog(Translator.GetString(StringResources.GetString243()), ErrorSeverity.Warning, null, MessageButtons.Ok);
                return;
            }
            // The currency named in resources must exist and have a positive exchange rate,
            // otherwise the payment does not start.
            Currency currency = Currency.GetByName(StringResources.GetString244());
            if (currency == null)
            {
                MessageError.ShowDialog(Translator.GetString(StringResources.GetString245()), ErrorSeverity.Warning, null, MessageButtons.Ok);
                return;
            }
            if (currency.ExchangeRate <= 0)
            {
                MessageError.ShowDialog(Translator.GetString(StringResources.GetString246()), ErrorSeverity.Warning, null, MessageButtons.Ok);
                return;
            }
            // Any earlier payment polling is stopped and a new attempt number is captured; timers
            // from older attempts see a different number and stop.
            CancelTimer();
            int attempt = ++paymentAttempt;
            awaitingPayment = true;
            paidWith = null;
            // Clears an earlier QR image so a stale code is never shown while the new link is
            // generated.
            qr.Text = null;
            ShowWaiting(Translator.GetString(StringResources.GetString247()), true);
            RefreshTotals();
            Show(qrScreen);
            // Lets GTK draw the QR screen and spinner before the generation call, which may block
            // the UI thread.
            PresentationDomain.ProcessUIEvents();
            BusinessDomain.DeviceManager.QrUrl = null; // a URL left by an earlier payment of this session must not count as the new one
            Task<bool> generating;
            try
            {
                generating = manager.GeneratePaymentLink(new Dictionary<string, object>
                {
                    [StringResources.GetString248()] = saleOperation,
                    [StringResources.GetString249()] = null
                });
            }
            catch (Exception ex)
            {
                // A synchronous throw from starting generation is reported the same way as a
                // failed task.
                SelveTor_Finished(ex);
                return;
            }
            // Poll the generation task on the UI thread and pick the URL up as soon as it is available.
            paymentTimer = GLib.Timeout.Add(200, () =>
            {
                // Stops silently when the page is closing or a newer attempt, or CancelTimer, has
                // replaced this one.
                if (closing || attempt != paymentAttempt) { return false; }
                // Returning true keeps the 200 ms timer running until the task ends.
                if (!generating.IsCompleted) { return true; }
                paymentTimer = 0;
                string url = BusinessDomain.DeviceManager.QrUrl;
                // A faulted or cancelled task, a false result or a blank URL all count as failure;
                // the reported exception is null unless the task faulted.
                if (generating.Status != TaskStatus.RanToCompletion || !generating.Result || string.IsNullOrWhiteSpace(url))
                {
                    SelveTor_Finished(generating.Exception?.GetBaseException());
                    return false;
                }
                qr.Text = url;
                ShowWaiting(Translator.GetString(StringResources.GetString257()), true);
                // The lot of the first item line is passed on as the reference the verification
                // asks about.
                string lotRef = saleOperation.Details.FirstOrDefault(d => d.ItemId > 0)?.Lot;
                SelveTorAwait(manager, paymentType, lotRef, attempt);
                return false;
            });
        }

        /// <summary>Confirms the payment with an interval timer run on the UI thread. A failed request is ignored until the
        /// payment period expires; polling never creates overlapping requests.</summary>
        void SelveTorAwait(EPaymentManager manager, PaymentType paymentType, string lotRef, int attempt)
        {
            // The customer gets 15 minutes; with 5000 ms between ticks that is at most about 180
            // verification requests.
            DateTime deadline = DateTime.Now.AddMinutes(SelveTorWaitMinutes);
            // Holds the running verification; a new one starts only after the previous finished,
            // so requests never overlap.
            Task<bool> checking = null;
            paymentTimer = GLib.Timeout.Add(SelveTorPollMs, () =>
            {
                if (closing || attempt != paymentAttempt) { return false; }
                if (checking != null)
                {
                    // An unfinished check keeps the timer waiting; the deadline is compared only
                    // when no verification is pending.
                    if (!checking.IsCompleted) { return true; }
                    bool paid = checking.Status == TaskStatus.RanToCompletion && checking.Result;
                    // A failed check is logged as a warning and treated as not paid; polling goes
                    // on until the deadline.
                    if (checking.IsFaulted) { ErrorHandling.LogException(checking.Exception.GetBaseException(), ErrorSeverity.Warning); }
                    checking = null;
                    if (paid)
                    {
                        paymentTimer = 0;
                        awaitingPayment = false;
                        // Setting paidWith before committing locks the QR screen in Show and stops
                        // the idle reset until the sale is committed or reset.
                        paidWith = paymentType;
                        ShowWaiting(Translator.GetString(StringResources.GetString258()), false);
                        CommitRegisteredSale();
                        return false;
                    }
                }
                // Past the deadline the customer is told and sent back to the payment choices.
                if (DateTime.Now >= deadline)
                {
                    paymentTimer = 0;
                    awaitingPayment = false;
                    MessageError.ShowDialog(Translator.GetString(StringResources.GetString259()), ErrorSeverity.Warning, null, MessageButtons.Ok);
                    Show(paymentScreen);
                    return false;
                }
                // The verification runs on the thread pool so the UI thread is not blocked; its
                // result is read on a later tick.
                checking = Task.Run(() => manager.VerifyPayment(new Dictionary<string, object> { [StringResources.GetString260()] = lotRef }));
                return true;
            });
        }

        /// <summary>Stops the currently active payment verification without committing anything.</summary>
        void CancelTimer()
        {
            // Bumping the attempt makes any pending callback of the old attempt return false on
            // its next run; paidWith is not cleared here.
            paymentAttempt++;
            awaitingPayment = false;
            if (paymentTimer != 0)
            {
                GLib.Source.Remove(paymentTimer);
                paymentTimer = 0;
            }
        }

        /// <summary>Reports a failed payment request and returns to the payment choices.</summary>
        void SelveTor_Finished(Exception ex)
        {
            // Clears the waiting flag so the idle timeout applies again.
            awaitingPayment = false;
            if (ex != null)
            {
                ErrorHandling.LogException(ex, ErrorSeverity.Error);
            }
            // The provider's message, or an empty string when there is no exception, fills the
            // translated error text.
            MessageError.ShowDialog(string.Format(Translator.GetString(StringResources.GetString250()), ex?.Message ?? string.Empty), ErrorSeverity.Error, null, MessageButtons.Ok);
            // Show leaves the QR screen only because paidWith is null on this path, which also
            // stops any timer left.
            Show(paymentScreen);
        }

        void ShowWaiting(string text, bool spinning)
        {
            lblQrStatus.Text = text ?? string.Empty;
            qrSpinner.Spinning = spinning;
            // The spinner is hidden when not spinning, and every status change hides the retry
            // button again.
            qrSpinner.Visible = spinning;
            btnQrRetry.Visible = false;
        }
        #endregion

        #region Commit and completion
        /// <summary>Retries committing a sale whose external payment is already confirmed.</summary>
        void RetryCommit()
        {
            EnterActivity();
            // Without a confirmed payment there is nothing to commit, so the button does nothing.
            if (paidWith != null)
            {
                CommitRegisteredSale();
            }
        }

        /// <summary>Commits the sale once the external payment is confirmed; when committing fails a retry is offered.</summary>
        void CommitRegisteredSale()
        {
            // Needs a non-empty cart and a confirmed payment type.
            if (CartCount <= 0 || paidWith == null) { return; }
            if (!CommitPaidSale(paidWith))
            {
                // On failure paidWith stays set, so the QR screen stays locked and the idle reset
                // stays off until a retry succeeds or the sale is reset.
                lblQrStatus.Text = Translator.GetString(StringResources.GetString251());
                btnQrRetry.Visible = true;
                return;
            }
            // Cleared before ShowThanks, because Show refuses to leave the QR screen for anything
            // but the done screen while it is set.
            paidWith = null;
            BusinessDomain.DeviceManager.DisplayClear();
            RequestDataDownload();
            ShowThanks(string.Empty, Translator.GetString(StringResources.GetString252()));
        }

        /// <summary>
        /// Returns the cashbook location for a payment type: 0 when cashbook mapping is off or the
        /// type is not mapped, otherwise the mapped location. While a shift is open and this type
        /// is the shift's default payment type, the shift's entity is used instead; the local
        /// profile here is the shift settings profile, not the kiosk profile.
        /// </summary>
        static long DefaultCashBookLocationForPaymentType(long paymentTypeId)
        {
            ShiftSettingsGlobalDB cfg = ShiftSettingsGlobalDB.CurrentProfile(false);
            if (!cfg.EnablePaymentTypeToCashbook) {return 0;}
            long defaultLocation;
            long origLocation = cfg.PaymentsTypeCashBookEntity.TryGetValue(paymentTypeId, out defaultLocation) ? defaultLocation : 0;

            ShiftSettingsProfileDB profile = ShiftSettingsProfileDB.CurrentProfile(false);
            if (Shift.CURRENT_SHIFTID > 0 && profile.ShiftDefaultPaymentType == paymentTypeId) {origLocation = profile.ShiftEntity;}
            return origLocation;
        }

        bool CommitPaidSale(PaymentType type)
        {
            // Date and time are taken again at commit, so the sale carries the payment time rather
            // than the time the cart was started.
            saleOperation.Date = BusinessDomain.Today;
            saleOperation.TimeStamp = BusinessDomain.Now;
            foreach (SaleDetail detail in saleOperation.Details)
            {
                // Lines that never got a timestamp receive the commit time.
                if (detail.TimeStamp.Equals(DateTime.MinValue))
                {
                    detail.TimeStamp = BusinessDomain.Now;
                }
            }
            HardwareErrorResponse response;
            // No print flags are removed on the first attempt; the device manager may ask to retry
            // without printing.
            response.RetryWithoutPrint = false;
            do
            {
                response.Retry = false;
                try
                {
                    FinalizeAction action = FinalizeAction.Sale;
                    // A connected cash receipt printer prints a receipt; otherwise the customer
                    // order print is used when the profile asks for it.
                    if (BusinessDomain.DeviceManager.CashReceiptPrinterConnected)
                        action |= FinalizeAction.Receipt;
                    else if (profile.PrintCustomerOrder)
                        action |= FinalizeAction.Customer;
                    Sale sale = saleOperation.GetSale();
                    // The whole sale is settled by one payment of the confirmed type, booked to
                    // the cashbook location found above.
                    Payment payment = new Payment(sale, type.Id, PaymentMode.Credit);
                    payment.CashBookLocationId = DefaultCashBookLocationForPaymentType(type.Id);
                    sale.Payments.Add(payment);
                    FinalizeOperationOptions message = new FinalizeOperationOptions()
                    {
                        Sale = sale,
                        FinalPayments = new BindList<Payment> { payment },
                        CustomerOrderTitle = Translator.GetString(StringResources.GetString253()),
                        OnSaleCommitted = OnSaleCommitted,
                        Action = response.RetryWithoutPrint ? action & ~(FinalizeAction.Receipt | FinalizeAction.Customer | FinalizeAction.Kitchen) : action,
                        OpenFiscalParameter = openFiscalParameter
                    };
                    BusinessDomain.DeviceManager.FinalizeOperation(message);
                }
                catch (HardwareErrorException ex)
                {
                    response = BusinessDomain.DeviceManager.HandleHardwareError(ex);
                    // Without a retry the commit fails and the caller offers the retry button.
                    if (!response.Retry)
                    {
                        return false;
                    }
                }
                catch (InsufficientItemAvailabilityException availabilityException)
                {
                    MessageError.ShowDialog(string.Format(Translator.GetString(StringResources.GetString237()), availabilityException.ItemName), ErrorSeverity.Warning, availabilityException, MessageButtons.Ok);
                    return false;
                }
                catch (Exception ex)
                {
                    MessageError.ShowDialog(Translator.GetString(StringResources.GetString254()), ErrorSeverity.Error, ex, MessageButtons.Ok);
                    return false;
                }
            }
            while (response.Retry);
            return true;
        }

        /// <summary>
        /// Shows the done screen with an optional number or location and restarts the thank-you
        /// timer, so only one reset is ever pending.
        /// </summary>
        void ShowThanks(string number, string text)
        {
            lblDoneNumber.Text = number ?? string.Empty;
            lblDoneNumber.Visible = !string.IsNullOrEmpty(number);
            lblDoneText.Text = text ?? string.Empty;
            Show(doneScreen);
            if (thanksTimer != 0)
            {
                GLib.Source.Remove(thanksTimer);
            }
            // Waits at least three seconds: ThanksSeconds 0 gives 3000 ms and 10 gives 10000 ms.
            thanksTimer = GLib.Timeout.Add((uint)(Math.Max(3, profile.ThanksSeconds) * 1000), ThanksTimeout);
        }

        bool ThanksTimeout()
        {
            // Zeroed first so ResetSale does not remove the source that is running now; returning
            // false ends this one-shot timer.
            thanksTimer = 0;
            ResetSale();
            return false;
        }
        #endregion

        #region Inactivity and closing
        /// <summary>
        /// Every interaction stamps the time IdleCheck measures from.
        /// </summary>
        void EnterActivity()
        {
            lastTouch = DateTime.Now;
        }

        /// <summary>
        /// Runs every second. Returns false only once the page is closing, which removes the timer;
        /// a timeout of zero or less disables resets but keeps the timer alive.
        /// </summary>
        bool IdleCheck()
        {
            if (closing) { return false; }
            int seconds = profile.IdleTimeoutSeconds;
            if (seconds <= 0) { return true; }
            // An untouched sale (catalogue shown, empty cart, retail partner) is never reset,
            // since there is nothing to clear.
            bool fresh = current == catalogScreen && CartCount <= 0 && partner.Id == GetRetailPartner().Id;
            // The reset waits while the done screen runs its own timer, while a payment is pending
            // or confirmed, and while any dialog is open. With a 60 second timeout, the sale
            // resets on the first tick more than 60 seconds after the last touch.
            if (current != doneScreen && !awaitingPayment && paidWith == null && dialogsOpen == 0 && !fresh && (DateTime.Now - lastTouch).TotalSeconds > seconds)
            {
                ResetSale();
            }
            return true;
        }

        void Title_Released(object sender, ReleasedArgs args)
        {
            TitleTapped();
        }

        /// <summary>
        /// Counts taps within three seconds of the first one; the fifth tap requests logout. Taps
        /// at 0, 1, 2, 2.5 and 2.9 seconds log out, while a tap at 3.5 seconds opens a new window
        /// and counts as the first.
        /// </summary>
        void TitleTapped()
        {
            DateTime now = DateTime.Now;
            if ((now - firstTitleTap).TotalSeconds > 3)
            {
                firstTitleTap = now;
                titleTaps = 0;
            }
            if (++titleTaps < 5)
            {
                return;
            }
            // The count is reset before logout so a declined logout needs five new taps.
            titleTaps = 0;
            OnLogoutRequested(this, EventArgs.Empty);
        }

        void PresentationDomain_BarcodeRecognized(object t, BarcodeScannedArgs u)
        {
            // Scans are ignored while closing, on the QR screen, when another workbook page is
            // active, or when the code is blank.
            if (closing || current == qrScreen || PresentationDomain.MainForm?.WorkBook.CurrentPage != this || string.IsNullOrWhiteSpace(u?.Barcode))
            {
                return;
            }
            EnterActivity();
            string code = u.Barcode.Trim();
            // A matching item barcode adds one unit; otherwise, with customer cards enabled, the
            // code is tried silently as a card or partner code.
            Item item = Item.GetByBarCode(code);
            if (item != null)
            {
                AddItemToCart(item, 1, null);
                return;
            }
            if (profile.AskCustomerCard)
            {
                IdentifyCustomer(code, false);
            }
        }

        protected override void OnQuickAddRequested(object t, EventArgs u)
        {
            // Adds one unit; a sender that is not an Item adds nothing.
            AddItemToCart(t as Item, 1, null);
        }

        protected override void OnPayRequested(object t, EventArgs u)
        {
            GoToPayment();
        }

        protected override void OnHelpRequested(object t, EventArgs u)
        {
            FormHelper.ShowWindowHelp(HelpFile);
        }

        protected override void OnLogoutRequested(object t, EventArgs u)
        {
            // When the menu command returns true the page stays open; otherwise the page asks to
            // close.
            if (MenuIds.Execute(MenuIds.LogoOut, true, true))
            {
                return;
            }
            RequestClose();
        }

        protected override bool OnKeyPressed(EventKey t)
        {
            // Key presses count as activity before the base page handles them.
            EnterActivity();
            return base.OnKeyPressed(t);
        }
        #endregion

        #region Page Lifecycle
        public override void OnPageAdding()
        {
            // Opening is refused when the kiosk menu item exists and is not visible for the logged
            // user; with no menu or item found, the page opens.
            MenuItemBase item = PresentationDomain.MainForm?.MainMenu.FindMenuItem(MenuIds.MenuKiosk, true);
            if (item != null && item.GetRestriction(BusinessDomain.LoggedUser.Id) != UserRestrictionState.Visible)
            {
                throw new WorkPageAddException(string.Format(Translator.GetString(StringResources.GetString255()), PageTitle));
            }
            base.OnPageAdding();
        }

        protected override void OnPageClose()
        {
            // Set first so timer callbacks and barcode events that still arrive stop at once.
            closing = true;
            // Stops payment polling and invalidates its attempt; the idle and thank-you timers are
            // removed below.
            CancelTimer();
            if (idleTimer != 0)
            {
                GLib.Source.Remove(idleTimer);
                idleTimer = 0;
            }
            if (thanksTimer != 0)
            {
                GLib.Source.Remove(thanksTimer);
                thanksTimer = 0;
            }
            // Removes the static event handler added in the constructor.
            PresentationDomain.BarcodeRecognized -= PresentationDomain_BarcodeRecognized;
            base.OnPageClose();
        }

        protected override void DrawBackground(Cairo.Context canvas)
        {
            // Opaque kiosk backdrop painted over the whole surface.
            Cairo.Color backdrop = AxisWebPalette.C(StringResources.GetString132());
            canvas.SetSourceRGB(backdrop.R, backdrop.G, backdrop.B);
            // The Source operator replaces the destination pixels, alpha included, instead of
            // blending over what was drawn before.
            canvas.Operator = Cairo.Operator.Source;
            canvas.Paint();
        }
        #endregion
    }
}
