/*
 * Carries the settings for a combo selection: a quantity defaulting to 1 and an empty note, each
 * shown by default, plus an optional preset, modifier lists, an accept label and a sold-out toggle
 * flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant.Combo;

namespace App.ItemImages
{
    public sealed class ComboSelectionOptions
    {
        public double Quantity { get; set; } = 1;
        public bool ShowQuantity { get; set; } = true;

        public string Note { get; set; } = "";
        public bool ShowNote { get; set; } = true;

        public ComboSelection Preset { get; set; }

        public IList<string> Modifiers { get; set; }

        public IList<string> SelectedModifiers { get; set; }

        public string AcceptLabel { get; set; }

        public bool AllowSoldOutToggle { get; set; }
    }
}
