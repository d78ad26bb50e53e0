/*
 * Adds an ePayments page to the settings window. The page lists every registered ePayment manager
 * with its name and enabled state. Edit opens the selected manager's own settings dialog and
 * redraws the grid after OK. The page's save step commits each manager's config, so edits stay in
 * memory until then. An extra button starts the SelveTor synchronization launcher.
 */
using System;
using System.Collections.Generic;
using ValtaTro.Addins;
using ValtaTro.ePayment.SelveTor;
using Warehouse.Business;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.ePayment;

[Extension("/Warehouse/Presentation/Settings")]
public class ePaymentSettingPage : SettingsPage
{
    /// <summary>
    /// This is the same list object PresentationDomain holds, so a grid row index is also the
    /// manager's index in it.
    /// </summary>
    readonly List<EPaymentManager> eWalletManagers = PresentationDomain.ePaymentsManagers;
    ListView grid;
    [Gtk.Builder.Object] protected Gtk.Box vboxSetting;
    [Gtk.Builder.Object] protected Gtk.ScrolledWindow scrollGrid;
    [Gtk.Builder.Object] protected Gtk.Label lblGridTitle;
    [Gtk.Builder.Object] protected Gtk.Button btnEdit;
    protected readonly Gtk.Widget Label;
    public override Gtk.Widget PageLabel => Label;

    public override int Priority => 11;

    public ePaymentSettingPage()
    {
        Label = new Gtk.Label(Translator.GetString("ePayments"));
        InitializeForm();
    }

    void InitializeForm()
    {
        ComponentHelper.LoadLocalGlade(this, "ValtaTro.ePayment.ePaymentSettingPage.ui", "vboxSetting");
        this.Add(vboxSetting);
        lblGridTitle.SetText(Translator.GetString("ePayments"));
        btnEdit.SetChildImage(FormHelper.LoadImage("Edit.png", 24, 24));
        btnEdit.SetChildLabelText(Translator.GetString("Edit"));
        btnEdit.Clicked += BtnEditOnClicked;
        var syncButton = new Gtk.Button { Label = Translator.GetString("SelveTor synchronization..."), Halign = Gtk.Align.Start, MarginTop = 6};
        Gtk.WidgetCompat.SetImage(syncButton, FormHelper.LoadImage("Refresh.png", 24, 24));
        syncButton.Clicked += (o, e) => SelveTorSyncMenuLauncher.MenuActivated();
        vboxSetting.Append(syncButton);
        vboxSetting.ShowAll();
        InitializeGrid();
    }

    void BtnEditOnClicked(object sender, EventArgs e)
    {
        try
        {
            // Any exception from reading the selection or from the dialog is shown as an error
            // message instead of leaving the click handler.
            var selectedTemplateIndex = grid.Selection[0];
            if (eWalletManagers[selectedTemplateIndex].ShowSettingsDialog() == Gtk.ResponseType.Ok) UpdateGrid();
            
        }
        catch (Exception ex)
        {
            MessageError.ShowDialog(ex.Message);
        }
    }

    void InitializeGrid()
    {
        grid = new ListView();
        scrollGrid.Add(grid);
        grid.Show();
        grid.WidthRequest = 500;
        grid.HeightRequest = 200;
        var columnController = new ColumnController();
        var columnName = new Column(Translator.GetString("Name"),
            new CellText("Name") { IsEditable = false }, 1);
        columnController.Add(columnName);

        var columnEnable = new Column(Translator.GetString("Enabled"),
            new CellText("EnableText") { IsEditable = false }, 1);
        
        columnController.Add(columnEnable);
        grid.ColumnController = columnController;
        grid.AllowSelect = true;
        grid.CellsFucusable = false;
        grid.ManualFucusChange = true;
        grid.RulesHint = true;

        UpdateGrid();
    }
    
    void UpdateGrid()
    {
        // A new model is built over the same list each time, so values changed in a dialog appear
        // in the grid.
        grid.Model = new Warehouse.Data.Model.BindingListModel(eWalletManagers);
    }

    public override bool SaveSettings()
    {
        // Every manager is committed, changed or not, and the page always reports success.
        foreach (var ew in eWalletManagers) ew.CommitChanges();
        return true;
    }
    
}
