/*
 * Offers a suggestion for item text made only of 12 to 14 digits. CheckAvailableFor tests the
 * typed text, and GetWidget returns one button that shows a small translated description, a bold
 * caption and the text itself beside a 24x24 icon. Order reports 21 and SupportedEntities reports
 * Items.
 */
using System;
using System.Globalization;
using System.Linq;
using App.Text;
using Gtk;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Suggestion;

namespace App.Export
{
    /// <summary>
    /// The attribute registers the class at the extension path for missing entities.
    /// </summary>
    [ValtaTro.Addins.Extension("/Warehouse/Presentation/EntityMissing")]
    public class DigitsSuggestionProvider : ISuggestionProvider
    {
        public event EventHandler<EntitySuggestedEventArgs> EntitySuggested;
        
        public int Order
        {
            get
            {
                return 21;
            }
        }

        public SuggestionEntityType SupportedEntities
        {
            get
            {
                return SuggestionEntityType.Items;
            }
        }

        /// <summary>
        /// Returns true only for text that is not blank, is 12 to 14 characters long and is all
        /// digits. For example, a 13-digit code passes, the same code with a trailing letter fails
        /// the digit test, and an 11-digit code fails the length test. char.IsDigit accepts any
        /// Unicode decimal digit, not only ASCII ones.
        /// </summary>
        public bool CheckAvailableFor(string value, OperationDetail detail)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;

            if (value.Length < 12 || value.Length > 14)
                return false;

            return value.All(char.IsDigit);
        }

        private string value;

        /// <summary>
        /// Builds the widgets from the inside out. The description label and the caption/value row
        /// go into a vertical box, that box sits to the right of the icon in a horizontal box, and
        /// that box gets 4 pixels of padding on each side and becomes the button's child.
        /// </summary>
        public Widget[] GetWidget(string value, Warehouse.Business.Operations.Operation operation, OperationDetail detail)
        {
            this.value = value;

            Box topBox = new Box(Orientation.Vertical, 0);
            topBox.Spacing = 4;

            PangoStyle ps = new PangoStyle();
            ps.Size = PangoStyle.TextSize.Small;
            ps.Text = Warehouse.Business.Translator.GetString(StringTable.GetString392(), StringTable.GetString393());

            Label lblDescr = new Label();
            // The cast turns the PangoStyle into a markup string, so the small size and the text
            // reach the label as Pango markup.
            lblDescr.Markup = (string)ps;
            lblDescr.Xalign = 0f;

            topBox.PackStart(lblDescr, true, true, 0);

            Box innerBox = new Box(Orientation.Horizontal, 0);
            innerBox.Spacing = 4;

            ps = new PangoStyle();
            ps.Bold = true;
            ps.Text = Warehouse.Business.Translator.GetString(StringTable.GetString394());

            Label b1 = new Label();
            b1.Markup = (string)ps;

            innerBox.PackStart(b1, false, true, 0);

            // The raw value is set as plain label text, not markup, so characters such as '<' are
            // shown as typed.
            Label b2 = new Label(value);
            b2.Xalign = 0f;

            innerBox.PackStart(b2, false, true, 0);

            topBox.PackStart(innerBox, true, true, 0);

            Box hbox = new Box(Orientation.Horizontal, 0);
            hbox.Spacing = 4;
            hbox.PackStart(FormHelper.LoadImage(StringTable.GetString395(), 24, 24), false, true, 0);
            hbox.PackStart(topBox, true, true, 0);

            AlignBox alignment = new AlignBox(0, 0, 1, 1);
            alignment.TopPadding = alignment.BottomPadding = alignment.LeftPadding = alignment.RightPadding = 4;
            alignment.Add(hbox);

            Button btnCollibra = new Button();
            btnCollibra.Child = alignment;
            // GTK creates child widgets hidden, so ShowAll is needed to make the nested labels,
            // icon and boxes visible inside the button.
            btnCollibra.ShowAll();
            btnCollibra.Clicked += btn_Clicked;

            return new Gtk.Widget[] { btnCollibra };
        }

        private void btn_Clicked(object sender, EventArgs e)
        {
            try
            {
                string lang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                switch (lang)
                {
                    case "hr": 
                        break;
                    case "sl":
                        break;
                    default:
                        return;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
