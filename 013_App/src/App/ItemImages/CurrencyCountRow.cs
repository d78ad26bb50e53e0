/*
 * Shows one currency as a row: a label with its name and rounded exchange rate, an entry holding
 * the amount counted in that currency, and a toggle that reveals a ChooseMoneyPanel for counting
 * by denomination. The amount is kept in the total field in the currency's own units. Edits to the
 * entry or to the panel both overwrite it and raise TotalChanged, and Total converts it by the
 * exchange rate for callers that add up several rows.
 */
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Exceptions;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Widgets;
using System;
using System.Collections.Generic;
using Warehouse.Business.Translates;

namespace App.ItemImages
{
    public class CurrencyCountRow : Box
    {
        public Warehouse.Business.Entities.Currency Currency { get; set; }
        
        ChooseMoneyPanel chooseMoneyPanel;
        double total;
        Gtk.Entry entry;
        ToggleButton toggleButton;
        public event EventHandler TotalChanged;

        public ChooseMoneyPanel ChooseMoneyPanel
        {
            get { return chooseMoneyPanel; }
        }

        /// <summary>
        /// Converts the stored amount by the currency's exchange rate. For example, 50 counted at
        /// rate 2.0 gives 100.
        /// </summary>
        public double Total
        {
            get { return total * Currency.ExchangeRate; }
        }

        public CurrencyCountRow(double amount, Currency currency, bool entriesEditable = false)
        {
            total = amount;
            Currency = currency;
            
            var b = new Gtk.Box(Gtk.Orientation.Horizontal, 1);
            var exchangeRate = currency.ExchangeRate;
            var l = new Gtk.Label($"{currency.Name}{TranslatorKeys.CurrencyRateBecause}{Math.Round(exchangeRate, 2)}{TranslatorKeys.CurrencyRateCloseBracket}");
            entry = new Gtk.Entry();
            entry.IsEditable = entriesEditable;
            entry.Text = Currency.ToString(amount);
            // This handler is subscribed after the initial text is set, so the starting amount
            // raises no TotalChanged.
            entry.Changed += HandleEntryChanged;

            toggleButton = new ToggleButton();
            WidgetCompat.SetImage(toggleButton, FormHelper.LoadImage("counter", 24, 24));
            toggleButton.Toggled += tb_Toggled;
            
            b.PackStart(l, true, true, 0);
            b.PackStart(entry, true, true, 0);
            b.PackStart(toggleButton, true, true, 0);
            base.PackStart(b, false, true, 0);
            this.ShowAll();

            // The panel is created and packed after ShowAll, so it stays hidden until the toggle
            // button is pressed.
            chooseMoneyPanel = new ChooseMoneyPanel(PriceType.Sale, currency.BankNotesAndCoins);
            chooseMoneyPanel.TotalChanged += OnPanelTotalChanged;
            base.PackStart(chooseMoneyPanel, true, true, 0);
            chooseMoneyPanel.Visible = false;
        }
        
        void HandleEntryChanged(object sender, EventArgs e)
        {
            // Read-only rows ignore text changes, so their stored total only follows the panel.
            if (entry.IsEditable)
            {
                total = Currency.ParseExpression(entry.Text);
                TotalChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void OnPanelTotalChanged(object sender, EventArgs e)
        {
            total = chooseMoneyPanel.GetTotal();
            // Setting the text raises Changed. In an editable row, HandleEntryChanged then parses
            // the text into total again and TotalChanged fires a second time.
            entry.Text = Currency.ToEditString(total);
            TotalChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void tb_Toggled(object o, EventArgs args)
        {
            chooseMoneyPanel.Visible = ((ToggleButton)o).Active;
        }

        public void LoadDenominations(Dictionary<double, double> values)
        {
            foreach (var val in values)
            {
                // Counts are truncated to int, so 3.7 becomes 3. Each denomination is handed to
                // the panel one at a time.
                chooseMoneyPanel.AddMoney(val.Key, (int)val.Value, true);
            }
        }
    }
}
