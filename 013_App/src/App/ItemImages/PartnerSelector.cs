/*
 * Shows a partner picker window: a paged list of partners on the left with a search entry under
 * it, and a form on the right for the chosen or new partner's name, phone, address, note, card and
 * group. LoadElements fills allElements and elementsArray, and BuildLayout expects elementsArray
 * to be filled already because it reads its length. Clicking a list button, typing a search, or
 * scanning a barcode all lead to OnElementClicked, which copies the chosen partner into the form
 * and makes it selectedElement. ShowDialog runs the window, writes the form back into
 * selectedElement, commits it and returns it, or returns null if nothing was accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AccessRestrictions;
using App.Resources;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.ItemImages
{
    /// <summary>
    /// Partner version of ElementPicker. selectedElement is the partner the form currently edits,
    /// and it is also the object that ShowDialog commits.
    /// </summary>
    public class PartnerSelector : ElementPicker<Partner>
    {
        /// <summary>
        /// Form widgets that mirror selectedElement. ShowDialog and btnMoreData_Clicked read them
        /// back into the partner.
        /// </summary>
        protected Gtk.Entry eName;
        protected Gtk.TextView eAddress;
        protected Gtk.Entry ePhone;
        protected Gtk.Entry eNote;
        protected Gtk.Entry eCard;
        /// <summary>
        /// CustomData holds the chosen group id, and it is cast back to long when the partner is
        /// saved.
        /// </summary>
        protected AxisButton eGroup;
        /// <summary>
        /// Stays hidden unless the selected partner has a stored image.
        /// </summary>
        protected AxisButton eImage;

        /// <summary>
        /// The partner starts as a new, unsaved one in the starting group, so accepting with only a
        /// typed name creates a partner there. The barcode handler is attached here and attached
        /// again in ShowDialog.
        /// </summary>
        public PartnerSelector(long groupId) : base(groupId)
        {
            PresentationDomain.BarcodeRecognized += Controller_BarcodeRecognized;
            selectedElement = new Partner { GroupId = groupId};	
            BuildLayout();
        }
        /// <summary>
        /// Loads every partner of every group whose Code contains the starting group's Code. With
        /// code "01", groups "01", "0102" and "101" all match. Partner Id 1 and deleted partners
        /// are skipped.
        /// </summary>
        protected override void LoadElements()
        {
            string code = PartnersGroup.GetById(groupId).Code;
            allElements = new List<Partner>();
            foreach (PartnersGroup g in PartnersGroup.GetAllFlat())
            {
                if (g.Code.Contains(code))
                    allElements.AddRange(Partner.GetAll(g.Id).Where(p => p.Id!=1 && !p.Deleted));
            }
            // Case-insensitive, culture-invariant order by Code. elementsArray is then taken as a
            // snapshot of this order.
            allElements.Sort((p1, p2) => string.Compare(p1.Code, p2.Code, StringComparison.InvariantCultureIgnoreCase));
            elementsArray = allElements.ToArray();
        }

        /// <summary>
        /// Headings for the window: strChooseElement when there are partners to list,
        /// strElementNotFound when the list is empty.
        /// </summary>
        protected override void LoadStrings()
        {
            strChooseElement = Translator.GetString(StringTable.GetString189());
            strElementNotFound = Translator.GetString(StringTable.GetString190());
        }

        /// <summary>
        /// Text of one list entry: the partner's Name, a separator, then its Code.
        /// </summary>
        protected override string MatchesSearch(int elementIndex)
        {
            return elementsArray[elementIndex].Name + StringTable.GetString109() + elementsArray[elementIndex].Code; 
        }
		
        /// <summary>
        /// Exact lookup used when the search is activated. It tries card number, then code from the
        /// cache, then phone, then email. The first non-null result wins, and it returns null if
        /// none match.
        /// </summary>
        protected override Partner MatchesSearch(string code)
        { 
            return Partner.GetByCard(code) ?? Partner.Cache.GetByCode(code) ?? Partner.GetByPhone(code) ?? Partner.GetByEmail(code);
        }

        /// <summary>
        /// Live filter. The name match ignores case and nonspacing marks, so "jose" finds "José".
        /// Telephone2 and Code only need to contain the lowered search text.
        /// </summary>
        protected override bool MatchesSearch(Partner partner)
        {
            string search = searchElement.Text.ToLowerInvariant();
            return System.Globalization.CultureInfo.InvariantCulture.CompareInfo.IndexOf(partner.Name.ToLowerInvariant(), search, System.Globalization.CompareOptions.IgnoreNonSpace) > -1 ||
                   partner.Telephone2.ToLowerInvariant().Contains(search) ||
                   partner.Code.ToLowerInvariant().Contains(search);
        }

        /// <summary>
        /// A scanned code is treated like a typed search that the user confirmed. Activate leads
        /// into OnSearchActivated.
        /// </summary>
        void Controller_BarcodeRecognized(object sender, BarcodeScannedArgs e)
        {
            searchElement.Text = e.Barcode.Trim();
            searchElement.Activate();
        }

        /// <summary>
        /// validateUser controls whether phone, address, note, card, the group button and the New
        /// button can be used. The name field, group sensitivity and the Edit button depend on a
        /// second restriction check instead.
        /// </summary>
        protected sealed override void BuildLayout()
        {
            var validateUser = RestrictionChecks.IsRestrictionDenied(StringTable.GetString191());
            elementsContainer = new Gtk.Box(Gtk.Orientation.Vertical, 2);
            ShowCurrentPage();
            elementsContainer.ShowAll();
            Gtk.Box vBox = new Gtk.Box(Gtk.Orientation.Vertical, 2);
            Gtk.BoxPacking.PackStartClassic(vBox, elementsContainer, true, true, 1);
            Gtk.Box bBox = new Gtk.Box(Gtk.Orientation.Horizontal, 3);
            Gtk.BoxPacking.PackStartClassic(bBox, vBox, true, true, 1);
            Gtk.BoxPacking.PackStartClassic(bBox, new Gtk.Separator(Gtk.Orientation.Vertical), false, false, 1);

            Gtk.Box eBox = new Gtk.Box(Gtk.Orientation.Vertical, 2);

            // Name and phone are stacked in holder, and holder sits beside the image button in
            // holder2.
            Gtk.Box holder = new Gtk.Box(Gtk.Orientation.Vertical, 2);
            //Set  Name Entry
            Gtk.Label lblName = new Gtk.Label { Markup = (string)ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString192()), PangoStyle.TextSize.Large, null, true, false, false, false) };
            eName = new Gtk.Entry { MaxLength = 50 };
            eName.KeyReleaseEvent += validate_KeyReleaseEvent;
            AttachKeyboard(eName);
            eName.FocusOutEvent += ENameFocusOutEvent;
            
            lblName.Xalign = 0;
            eName.Xalign = 0;
            Gtk.BoxPacking.PackStartClassic(holder, lblName, false, false, 1);
            Gtk.BoxPacking.PackStartClassic(holder,eName, false, false, 1);
            // The name field is editable only when this restriction check returns true.
            // btnNew_Clicked can open it for a moment, and ENameFocusOutEvent closes it again.
            eName.Sensitive = RestrictionChecks.IsRestrictionDenied(StringTable.GetString193());


            //Set Phone Entry
            Gtk.Label lblPhone = new Gtk.Label { Markup = (string)ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString194()), PangoStyle.TextSize.Large, null, true, false, false, false) };
            ePhone = new Gtk.Entry { MaxLength = 255, Sensitive = validateUser};
            ePhone.KeyReleaseEvent += validate_KeyReleaseEvent;
            AttachKeyboard (ePhone);
            lblPhone.Xalign = 0;
            ePhone.Xalign = 0;
            Gtk.BoxPacking.PackStartClassic(holder, lblPhone, false, false, 1);
            Gtk.BoxPacking.PackStartClassic(holder, ePhone, false, false, 1);

            Gtk.Box holder2 = new Gtk.Box(Gtk.Orientation.Horizontal, 2);
            Gtk.BoxPacking.PackStartClassic(holder2, holder, true, true, 1);
            // NoShowAll keeps the image button hidden when mainWidget.ShowAll runs. It appears
            // only through the explicit Show in OnElementClicked.
            eImage = new AxisButton { DrawBackground = true, NoShowAll = true };
            eImage.Hide();
            holder2.PackStart(eImage, true, true, 0);
            Gtk.BoxPacking.PackStartClassic(eBox, holder2, false, false, 1);

            //Set Address Entry
            Gtk.Label lblAddress = new Gtk.Label { Markup = (string)ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString195()), PangoStyle.TextSize.Large, null, true, false, false, false) };
            // Multi-line address box of 250x80 that wraps at word or character boundaries.
            eAddress = new Gtk.TextView { Sensitive = validateUser};
            eAddress.SetSizeRequest(250, 80);
            eAddress.WrapMode = Gtk.WrapMode.WordChar;
            eAddress.Editable = true;
            eAddress.KeyReleaseEvent += validate_KeyReleaseEvent;
            AttachKeyboard (eAddress);
            lblAddress.Xalign = 0;
            Gtk.BoxPacking.PackStartClassic(eBox, lblAddress, false, false, 1);
            Gtk.BoxPacking.PackStartClassic(eBox, eAddress, false, false, 1);
			
            //Set Notes Entry
            Gtk.Label lblNote = new Gtk.Label { Markup = (string)ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString196()), PangoStyle.TextSize.Large, null, true, false, false, false) };
            eNote = new Gtk.Entry { MaxLength = 255, Sensitive = validateUser};
            eNote.KeyReleaseEvent += validate_KeyReleaseEvent;
            AttachKeyboard (eNote);
            lblNote.Xalign = 0;
            eNote.Xalign = 0;
            Gtk.BoxPacking.PackStartClassic(eBox, lblNote, false, false, 1);
            Gtk.BoxPacking.PackStartClassic(eBox, eNote, false, false, 1);

            //Set Discount Card Entry
            Gtk.Label lblCard = new Gtk.Label { Markup = (string)ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString197()), PangoStyle.TextSize.Large, null, true, false, false, false) };
            eCard = new Gtk.Entry { MaxLength = 255, Sensitive = validateUser, Visibility = true };
            eCard.KeyReleaseEvent += validate_KeyReleaseEvent;
            AttachKeyboard(eCard);
            // Re-applies the restriction when focus leaves, in the same way as the name field.
            eCard.FocusOutEvent += ECardFocusOutEvent;
            lblCard.Xalign = 0;
            ePhone.Xalign = 0;
            Gtk.BoxPacking.PackStartClassic(eBox, lblCard, false, false, 1);
            Gtk.BoxPacking.PackStartClassic(eBox, eCard, false, false, 1);

            //Set Group Button
            PartnersGroup partnersGroup = PartnersGroup.Cache.GetById(PosConfigAddin.Addin.LastPartnersGroupShown) ?? PartnersGroup.Cache.GetById(1);
            eGroup = new AxisButton(ShellState.LoadImage(StringTable.GetString198(), 24, 24), Translator.GetString(StringTable.GetString199()) + StringTable.GetString11() + Translator.GetString(partnersGroup.Name));
            eGroup.Sensitive = RestrictionChecks.IsRestrictionDenied(StringTable.GetString193());
            eGroup.GtkLabel.Markup = (string)ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString199()) + StringTable.GetString11() + Translator.GetString(partnersGroup.Name), PangoStyle.TextSize.Large, null, true, false, false, false);
            eGroup.DrawBackground = true;
            // The id stored here is read back as long by btnMoreData_Clicked and ShowDialog.
            eGroup.CustomData = partnersGroup.Id;
            eGroup.Enabled = validateUser;
            eGroup.Clicked += eGroup_Clicked;

            Gtk.BoxPacking.PackStartClassic(eBox,lblNote, false , false, 1);
            Gtk.BoxPacking.PackStartClassic(eBox, eGroup, false, false, 1);
            AxisButton btnNew = new AxisButton(FormHelper.LoadImage(StringTable.GetString200(), 24, 24), Translator.GetString(StringTable.GetString176())) { GtkLabel = { Markup = (string)ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString176()), PangoStyle.TextSize.Large, null, true, false, false, false) }, DrawBackground = true };
            btnNew.Clicked += btnNew_Clicked;
            btnNew.Show();
            AxisButton btnEdit = new AxisButton(FormHelper.LoadImage(StringTable.GetString113(), 24, 24), Translator.GetString(StringTable.GetString123())) { GtkLabel = { Markup = (string)ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString123()), PangoStyle.TextSize.Large, null, true, false, false, false) }, DrawBackground = true };
            btnEdit.Clicked += btnMoreData_Clicked;
            mainWidget = new Gtk.Box(Gtk.Orientation.Vertical, 1);
            Gtk.Box buttonsHolder = new Gtk.Box(Gtk.Orientation.Horizontal, 2);
            // Creating partners needs validateUser. Editing extra data needs the same check that
            // controls the name field.
            if (validateUser)
            {
                Gtk.BoxPacking.PackStartClassic(buttonsHolder, btnNew, true, true, 1);
            }
            if (RestrictionChecks.IsRestrictionDenied(StringTable.GetString193()))
            {
                Gtk.BoxPacking.PackStartClassic(buttonsHolder, btnEdit, true, true, 1);
            }
            eBox.PackStart(buttonsHolder, true, true, 0);
            Gtk.BoxPacking.PackStartClassic(bBox, eBox, true, true, 1);
            Gtk.BoxPacking.PackStartClassic(mainWidget, bBox, false , false, 1);
            mainWidget.ShowAll();

            // Name and phone use one font setting, and address, note and card use another.
            CssHelper.SetFontCss(eName, ExtraFonts.FromString(StringTable.GetString201()));
            CssHelper.SetFontCss(eAddress, ExtraFonts.FromString(StringTable.GetString202()));
            CssHelper.SetFontCss(ePhone, ExtraFonts.FromString(StringTable.GetString201()));
            CssHelper.SetFontCss(eNote, ExtraFonts.FromString(StringTable.GetString202()));
            CssHelper.SetFontCss(eCard, ExtraFonts.FromString(StringTable.GetString202()));
            
            // Paging buttons are added only when there are more than 10 partners. CustomData -1
            // and 1 hold the page step for OnPageButtonClicked, and Previous starts disabled
            // because the view starts on the first page.
            if (elementsArray.Length > 10)
            {
                Gtk.Box pagingBox = new Gtk.Box(Gtk.Orientation.Horizontal, 2);
                btnPreviousPage = new AxisButton(FormHelper.LoadImage(StringTable.GetString158(), 24, 24)){ TooltipText = Translator.GetString(StringTable.GetString159()), DrawBackground = true, Enabled = false, CustomData = -1 };
                btnPreviousPage.Clicked += OnPageButtonClicked;
                btnPreviousPage.SetSizeRequest(80, 45);
                btnNextPage = new AxisButton(FormHelper.LoadImage(StringTable.GetString160(), 24, 24)){ TooltipText = Translator.GetString(StringTable.GetString161()), ImagePosition = Gtk.PositionType.Right, DrawBackground = true, Enabled = true, CustomData = 1 };
                btnNextPage.SetSizeRequest(80, 45);
                btnNextPage.Clicked+=OnPageButtonClicked;
                Gtk.BoxPacking.PackStartClassic(pagingBox, btnPreviousPage, false, false, 2);              
                Gtk.BoxPacking.PackEndClassic(pagingBox, btnNextPage, false, false, 2);
                Gtk.BoxPacking.PackEndClassic(mainWidget, pagingBox, false, false, 2);
            }
            // The base search entry is moved under the partner list so that list and search share
            // the left column.
            searchElement.Unparent();
            vBox.PackEnd(searchElement, false, false, 0);
            searchElement.Activated += OnSearchActivated;
            searchElement.KeyReleaseEvent += OnSearchKeyReleased;
            AttachKeyboard();
            // Window width is half the screen: 10 * 1920 / 20 = 960 on a 1920-pixel screen.
            parentWindow = new AxisWindow(mainWidget, StringTable.GetString80(), Gtk.WindowType.Toplevel, false, 10 * ShellState.ScreenWidth / 20, -1)
            {
                HideButton = { GtkLabel = { Markup = (string)ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString19()), PangoStyle.TextSize.Large, null, true, false, false, false) } },
                OptionsButton = { GtkLabel = { Markup = (string)ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString203()), PangoStyle.TextSize.Large, null, true, false, false, false) } }
            };
            // The Options button accepts the dialog. It stays hidden until
            // validate_KeyReleaseEvent sees a non-blank name.
            parentWindow.OptionsButton.Hide();
            if (elementsArray.Length == 0)
            {
                parentWindow.Heading = strElementNotFound;
                parentWindow.OptionsButton.Hide();
            }
            else
            {
                parentWindow.Heading = strChooseElement;
            }
        }

        /// <summary>
        /// Closes the name field again after btnNew_Clicked forced it open, once the user leaves
        /// it.
        /// </summary>
        private void ENameFocusOutEvent(object o, Gtk.FocusOutEventArgs args)
        {
            eName.Sensitive = RestrictionChecks.IsRestrictionDenied(StringTable.GetString193());
        }
        void ECardFocusOutEvent(object o, Gtk.FocusOutEventArgs args)
        {
            eCard.Sensitive = RestrictionChecks.IsRestrictionDenied(StringTable.GetString193());
        }
        /// <summary>
        /// Copies the form into selectedElement and opens the full editor. Name and Name2 both come
        /// from the trimmed name, and Telephone and Telephone2 both come from the phone field. On
        /// Ok, the committed partner replaces selectedElement, and the form and list are reloaded
        /// from it.
        /// </summary>
        void btnMoreData_Clicked (object sender, EventArgs e)
        {
            selectedElement.Name = eName.Text.Trim();
            selectedElement.Name2 = eName.Text.Trim();
            selectedElement.Address = eAddress.Buffer.Text;
            selectedElement.Telephone = ePhone.Text;
            selectedElement.Telephone2 = ePhone.Text;
            selectedElement.Note = eNote.Text;
            selectedElement.GroupId = (long) eGroup.CustomData;
            var editNewPartner = new EditNewPartner (selectedElement, groupId, false);
            if (editNewPartner.Run() != Gtk.ResponseType.Ok)
                return;
            // CommitChanges returns the partner that is kept from here on, so later edits and
            // ShowDialog work on the saved record.
            selectedElement = editNewPartner.GetPartner().CommitChanges();
            ShellState.ResetDefaultPartners();
            eName.Text = selectedElement.Name;
            eAddress.Buffer.Text = selectedElement.Address;
            ePhone.Text = selectedElement.Telephone;
            eNote.Text = selectedElement.Note;
            eGroup.GtkLabel.Markup = (string)ShellState.CreatePangoStyle(selectedElement.GroupName.Replace(StringTable.GetString204(), StringTable.GetString80()), PangoStyle.TextSize.Large, null, true, false, false, false);
            eGroup.CustomData = selectedElement.GroupId;
            // Reloads the list so it includes the new or changed partner, then reruns the search
            // handler to filter it again.
            LoadElements();
            OnSearchKeyReleased(null, null);
        }

        /// <summary>
        /// Attaches an on-screen keyboard, scaled to 0.8 on compact screens. Edits made through it
        /// do not raise KeyReleaseEvent, so its Edited event reruns the name validation instead.
        /// </summary>
        private void AttachKeyboard(Gtk.Widget field)
        {
            var keyboard = AxisKeyboard.Attach (field, ShellState.CompactScreen ? 0.8 : 1, false, true);
            if (keyboard != null)
                keyboard.Edited += (o,ea)=> validate_KeyReleaseEvent (field, null);
        }

        /// <summary>
        /// The dialog can be accepted only with a name. Whitespace-only names keep the Options
        /// button hidden, which matches the blank-name rejection in ShowDialog.
        /// </summary>
        void validate_KeyReleaseEvent (object o, Gtk.KeyReleaseEventArgs args)
        {
            if (string.IsNullOrEmpty(eName.Text.Trim()))
                parentWindow.OptionsButton.Hide();
            else
                parentWindow.OptionsButton.Show();
        }

        /// <summary>
        /// Starts a new partner in the starting group and clears every field. Group CustomData is
        /// set to 1L so the later long casts hold. Name, card and group are enabled whatever the
        /// restrictions say, and the two focus-out handlers turn name and card back.
        /// </summary>
        void btnNew_Clicked (object sender, EventArgs e)
        {
            selectedElement = new Partner { GroupId = groupId };
            eName.Text = StringTable.GetString80();
            eAddress.Buffer.Text = StringTable.GetString80();
            ePhone.Text = StringTable.GetString80();
            eNote.Text = StringTable.GetString80();
            eCard.Text = StringTable.GetString80();
            eName.GrabFocus();
            eGroup.Sensitive = true;
            eGroup.CustomData = 1L;
            eName.Sensitive = true;
            eCard.Sensitive = true;
            eImage.Hide();
        }

        /// <summary>
        /// Returns early while the form widgets do not exist yet, that is, before BuildLayout has
        /// created eName.
        /// </summary>
        public override void OnElementClicked(object widget, EventArgs args)
        {
            if (eName == null)
                return;
            eName.Sensitive = RestrictionChecks.IsRestrictionDenied(StringTable.GetString193());
            eCard.Sensitive = RestrictionChecks.IsRestrictionDenied(StringTable.GetString193());
            // A raw Partner is not handled here; only buttons carry a partner in CustomData.
            if (widget.GetType() == new Partner().GetType())
                return;
            var holder = (Partner)(widget as AxisButton).CustomData;
            // Clicking the partner that is already selected, when it has a name, accepts the
            // dialog. Any other click only selects.
            if (holder==selectedElement && !string.IsNullOrWhiteSpace(selectedElement.Name))
                parentWindow.OptionsButton.Click(true);
            else
                selectedElement = holder;
            eName.Text = selectedElement.Name;
            searchElement.Text = selectedElement.Name;
            searchElement.SelectRegion(0, searchElement.Text.Length);
            // With more than one listed partner, activating the search runs the exact lookup on
            // the name.
            if (elementsArray.Length > 1)
                searchElement.Activate();
            eAddress.Buffer.Text = selectedElement.Address;
            ePhone.Text = selectedElement.Telephone;
            eNote.Text = selectedElement.Note;
            eCard.Text = selectedElement.CardNumber;
            // The group label is built from GroupName with one fixed substring removed.
            eGroup.GtkLabel.Markup = (string)ShellState.CreatePangoStyle(selectedElement.GroupName.Replace(StringTable.GetString204(), StringTable.GetString80()), PangoStyle.TextSize.Large, null, true, false, false, false);
            eGroup.CustomData = selectedElement.GroupId;
            eGroup.Sensitive = RestrictionChecks.IsRestrictionDenied(StringTable.GetString193());

            // On this database setup, the image lookup is skipped and only the name check runs.
            if (DataHelper.StandardDBNoExtraTables)
            {
                validate_KeyReleaseEvent(widget, null);
                return;
            }
            // A stored image is scaled to fit 130x100 before it is shown on eImage.
            var img = PartnerImage.Get(selectedElement.Id);

            if (img != null)
            {
                eImage.Show();
                var image = img.Data.LoadGtkImage();
                image.SetSizeRequest(50, 50);
                var scaled = image.Pixbuf.ScaleFitSmooth(new Warehouse.Component.Documenting.SizeD(130, 100), Gdk.InterpType.Hyper);
                eImage.SetChildImage(scaled.ImageFromPixbuf());
            }
            else
                eImage.Hide();
            validate_KeyReleaseEvent(widget, null);
        }

        /// <summary>
        /// Removing the barcode handler before adding it leaves exactly one subscription, even
        /// though the constructor already added one. The handler is removed again once the window
        /// closes, so scans no longer reach this picker.
        /// </summary>
        public override Partner ShowDialog()
        {
            PresentationDomain.BarcodeRecognized -= Controller_BarcodeRecognized;
            PresentationDomain.BarcodeRecognized += Controller_BarcodeRecognized;
            var dialogResult = parentWindow.Run(true);
            PresentationDomain.BarcodeRecognized -= Controller_BarcodeRecognized;
            // Returns null when the window was not accepted or the name is blank, and nothing is
            // saved in that case.
            if (dialogResult != AxisDialogResult.Accept || string.IsNullOrWhiteSpace(eName.Text))
                return null;
            // A blank Name means selectedElement has not been named yet, and that case is logged
            // with the typed name.
            if (string.IsNullOrWhiteSpace(selectedElement.Name))
                 ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString205()), eName.Text));
            // If another partner already has the typed name and this one is not yet named, a
            // separator and the current time are appended to Name and Name2. For example, "Anna"
            // becomes "Anna", the separator and the formatted time.
            if (Partner.GetByName(eName.Text) != null && string.IsNullOrWhiteSpace(selectedElement.Name))
            {
                selectedElement.Name = eName.Text + StringTable.GetString109() + DateTime.Now.ToString(StringTable.GetString206());
                selectedElement.Name2 = eName.Text + StringTable.GetString109() + DateTime.Now.ToString(StringTable.GetString206());
            }
            else
            {
                selectedElement.Name = eName.Text;
                selectedElement.Name2 = eName.Text;
            }
            // Address and Address2, and Telephone and Telephone2, each get the same field value.
            selectedElement.Address = eAddress.Buffer.Text;
            selectedElement.Address2 = eAddress.Buffer.Text;
            selectedElement.Telephone = ePhone.Text;
            selectedElement.Telephone2 = ePhone.Text;
            selectedElement.CardNumber = eCard.Text;
            selectedElement.Note = eNote.Text;
            selectedElement.GroupId = (long) eGroup.CustomData;
            // Saves the partner, then resets the shell's default partners so they reflect the
            // change.
            selectedElement.CommitChanges();
            ShellState.ResetDefaultPartners();
            return selectedElement;
        }

        /// <summary>
        /// Enter in the search field. Blank text does nothing, and the exact lookup runs before the
        /// list length is checked.
        /// </summary>
        protected override void OnSearchActivated(object sender, EventArgs evt)
        {
            if (string.IsNullOrWhiteSpace(searchElement.Text))
                return;
            var theOne = MatchesSearch(searchElement.Text);
            // With exactly one partner listed, Enter fills the form if needed and accepts the
            // dialog at once.
            if (elementsArray.Length == 1)
            {
                if (elementsArray[0] != selectedElement)
                    OnElementClicked(new AxisButton { CustomData = elementsArray[0] }, EventArgs.Empty);
                selectedElement = elementsArray[0];
                parentWindow.Result = AxisDialogResult.Accept;
                parentWindow.OptionsButton.Click(true);
                return;
            }

            // With several partners listed and no exact match, nothing changes.
            if (theOne == null)
                return;
            // Adds a button for the matched partner, selects it through OnElementClicked, then
            // narrows elementsArray to that one partner. A second Enter then takes the
            // single-partner branch above and accepts.
            selectedElement = theOne;
            AxisButton holder = new AxisButton { Label = theOne.Name };
            holder.SetSizeRequest(-1, 40);
            holder.CustomData = theOne;
            holder.GtkLabel.Xalign = 0;
            holder.GtkLabel.Yalign = 0.5f;
            holder.GtkLabel.Markup = (string)ShellState.CreatePangoStyle(holder.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
            holder.DrawBackground = true;
            holder.OpaqueBackground = false;
            holder.BorderWidth = 3;
            holder.ShowAll();
            Gtk.BoxPacking.PackStartClassic(elementsContainer, holder, false, false, 1);
            OnElementClicked(holder, EventArgs.Empty);
            selectedElement = theOne;
            elementsArray = new Partner[] { theOne };
            holder.Show();
        }

        /// <summary>
        /// Lets the user pick a group. On Ok, the label and CustomData are updated, and the group
        /// is stored as the default that BuildLayout shows next time.
        /// </summary>
        void eGroup_Clicked(object sender, EventArgs e)
        {
            var chooseEditPartnersGroup = new ChooseEditPartnersGroup(null);
            if (chooseEditPartnersGroup.Run() != Gtk.ResponseType.Ok)
                return;
            eGroup.GtkLabel.Markup = (string)ShellState.CreatePangoStyle(chooseEditPartnersGroup.GetSelectedGroup().Name, PangoStyle.TextSize.Large, null, true, false, false, false);
            eGroup.CustomData = chooseEditPartnersGroup.GetSelectedGroup().Id;
            PosConfigAddin.Addin.LastPartnersGroupShown = chooseEditPartnersGroup.GetSelectedGroup().Id;
        }
    }
}
