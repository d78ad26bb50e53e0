/*
 * Shows items as pages of image buttons labelled with their quantity, name and code, on top of the
 * generic element picker. Items come from the keys of the quantity dictionary and are sorted by
 * code before paging. Each page rebuilds the button container, attaches the click handler and sets
 * whether the previous and next buttons are enabled. Searches match by name or code, or look an
 * item up by any identifier.
 */
using Gtk;
using System;
using System.Linq;
using System.Collections.Generic;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using static Warehouse.Component.PangoStyle;


namespace App.ItemImages
{
    public class PagedItemSelector : ElementPicker<Item>
    {
        protected Dictionary<Item, double> quantitiesItems;

        /// <summary>
        /// The dictionary is assigned only after the base constructor has run. Any earlier
        /// ShowCurrentPage call finds it null and draws nothing, so the explicit call at the end
        /// draws the first page.
        /// </summary>
        public PagedItemSelector(Dictionary<Item, double> quantityItems)
            : base(quantityItems.Keys.ToList())
        {
            elementToSHow = 7;
            this.quantitiesItems = quantityItems;
            ShowCurrentPage();
        }

        protected override void LoadElements()
        {
            // Sorting by code ignores case, so "a10" and "A10" compare as equal, and the array
            // used for paging follows this order.
            allElements.Sort((c1, c2) => String.Compare(c1.Code, c2.Code, System.StringComparison.InvariantCultureIgnoreCase));
            elementsArray = allElements.ToArray<Item>();
            elementToSHow = 7;
        }

        protected override void LoadStrings()
        {
            strChooseElement = Translator.GetString("Choose the item to add");
            strElementNotFound = Translator.GetString("Item not found");
        }

        protected override string MatchesSearch(int i)
        {
            if(quantitiesItems != null)
            {
                double quantityItem = 0;
                // TryGetValue leaves the quantity at 0 when the item has no entry.
                quantitiesItems.TryGetValue(elementsArray [i], out quantityItem);
                // For quantity 2, name "Cola" and code "C01", the label is "2XCola C01".
                return string.Format("{0}X{1} {2}", quantityItem, elementsArray[i].Name, elementsArray[i].Code);
            }
            return string.Empty;
        }

        protected override void ShowCurrentPage()
        {
            if (quantitiesItems == null) {
                return;
            }
            elementsContainer.DestroyChildren ();
            // Pages are numbered from 1 and hold seven items each. Page 2 shows indices 7 to 13,
            // and the last page stops at the end of the array.
            for(int i = (currentIndex -1)* 7; i < (currentIndex *7) && i < elementsArray.Length; i++)
            {
                AxisButton btn = new AxisButton();
                btn.Label = MatchesSearch (i);
                btn.SetSizeRequest(-1, 60);
                btn.CustomData = elementsArray [i];
                btn.GtkLabel.Xalign = 0f;
                btn.GtkLabel.Yalign = 0.5f;
                
                btn.GtkLabel.Markup = ShellState.CreatePangoStyle(btn.Label, TextSize.Big, null, true, false, false, false);
                
                btn.DrawBackground = true;
                btn.OpaqueBackground = false;
                
                btn.BorderWidth = 3;
                btn.ImagePosition = Gtk.PositionType.Left;

                // When the item has no stored image, the button keeps only its text.
                ItemImage itemIMage = ItemImage.Get(elementsArray [i].Id,0,true);
                if(itemIMage != null){
	                Gdk.Pixbuf buf = new Gdk.Pixbuf(itemIMage.Data, itemIMage.Width, itemIMage.Height);
	                btn.Image = ComponentHelper.ImageFromPixbuf (buf);
                }
                btn.ShowAll ();

                elementsContainer.PackStartClassic(btn, false, false, 1);
                btn.Clicked += OnElementClicked;
            }

            if (btnPreviousPage != null) {
                btnPreviousPage.Enabled = currentIndex > 1;
            }

            if (btnNextPage != null)
            {
                // Next stays enabled while items remain beyond this page. With 15 items, page 2
                // gives 14 < 15 and is enabled, while page 3 gives 21 and is disabled.
                btnNextPage.Enabled = (currentIndex * elementToSHow < elementsArray.Length);
            }
            elementsContainer.ShowAll();
            elementToSHow = 7;
        }

        protected override Item MatchesSearch(string s)
        {
            // Looks the item up through the business layer rather than the loaded list, so it can
            // return items that are not on any page.
            return Warehouse.Business.Entities.Item.GetByAny(s);
        }

        protected override bool MatchesSearch(Item ent)
        {
            // Matching is a case-insensitive substring test, so "ol" matches an item named "Cola".
            string searchCriteria = searchElement.Text.ToLowerInvariant();
            return ent.Name.ToLowerInvariant().Contains(searchCriteria) || ent.Code.ToLowerInvariant().Contains(searchCriteria);
        }
    }
}
