/*
 * Offers a suggestion for item text in which letters make up more than a fifth of the characters.
 * It builds the same button as the digits provider, but with a 32x32 icon. Order reports 10 and
 * SupportedEntities reports Items.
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
    public class LetterSuggestionProvider : ISuggestionProvider
    {
        public event EventHandler<EntitySuggestedEventArgs> EntitySuggested;
        
        public int Order
        {
            get
            {
                return 10;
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
        /// Compares letters × 5 with the length, which means "more than 20% letters" without using
        /// division. For example, "AB123456" has 2 letters and 10 &gt; 8, so it passes, while
        /// "A123456789" gives 5 &gt; 10, which fails. Text made only of digits never passes, so a
        /// 13-digit code matches only the digits provider.
        /// </summary>
        public bool CheckAvailableFor(string value, OperationDetail detail)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;

            return value.Count(char.IsLetter) * 5 > value.Length;
        }

        private string value;

        /// <summary>
        /// Nests the widgets the same way as the digits provider: a description plus a
        /// caption/value row in a vertical box, placed to the right of the icon, padded by 4
        /// pixels, and set as the button's child.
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
            // Casting the PangoStyle yields the markup string that sets the small text size.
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

            // The value goes in as plain label text, not markup, so it is shown exactly as typed.
            Label b2 = new Label(value);
            b2.Xalign = 0f;

            innerBox.PackStart(b2, false, true, 0);

            topBox.PackStart(innerBox, true, true, 0);

            Box hbox = new Box(Orientation.Horizontal, 0);
            hbox.Spacing = 4;
            hbox.PackStart(FormHelper.LoadImage(StringTable.GetString395(), 32, 32), false, true, 0);
            hbox.PackStart(topBox, true, true, 0);

            AlignBox alignment = new AlignBox(0, 0, 1, 1);
            alignment.TopPadding = alignment.BottomPadding = alignment.LeftPadding = alignment.RightPadding = 4;
            alignment.Add(hbox);

            Button btnCollibra = new Button();
            btnCollibra.Child = alignment;
            // ShowAll makes the nested child widgets visible, since GTK creates them hidden.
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
