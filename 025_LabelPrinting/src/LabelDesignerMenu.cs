/*
 * Adds label-printing entry points to the warehouse UI: a menu launcher that opens an empty label
 * designer page, plus handlers that add a print button to item and partner chooser dialogs and to
 * operation pages. Each handler receives the sender as an object and does nothing unless it is the
 * expected dialog or page type and the current user is unrestricted for MenuName. The dialog
 * buttons read the current selection, dismiss the dialog and then open a designer page filled from
 * that selection. The operation-page buttons open a designer page loaded from the page's
 * operation.
 */
using System;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Widgets;

namespace LabelPrinting;

[Extension("/Warehouse/Presentation/Menu")]
public partial class LabelDesignerMenu : IMenuLauncher
{
    /// <summary>
    /// Restriction key checked by every handler here: only users for whom it is Unrestricted get
    /// any of the added buttons.
    /// </summary>
    public const string MenuName = "mnuEditLabelDesigner";

    static bool hookedOperations;
    /// <summary>
    /// Operation types that get the generic "Print label(s)" button; StockInOut is handled
    /// separately before this list is consulted.
    /// </summary>
    static readonly OperationType[] PrintableOperations = [OperationType.StockIn];

    /// <summary>
    /// Hooks a chooser dialog: adds a print button whose click checks the selection and, if it is
    /// not empty, opens a designer page with those items as its source.
    /// </summary>
    static void OnItemDialogCreated(object p, EventArgs q)
    {
        if(p is not ChooseEditItem dialog)
            return;

        // Any state other than Unrestricted leaves the dialog without the button.
        if(BusinessDomain.RestrictionTree.GetRestriction(MenuName) !=
           UserRestrictionState.Unrestricted)
            return;

        var item = dialog.AppendExtraButton(Translator.GetString("Print label(s)"),
                                            FormHelper.LoadImage("label-designer-print", 24, 24),
                                            (o, _) =>
                                            {
                                                // The selection is read at click time, not when the
                                                // button is created, so it reflects what the user
                                                // picked last.
                                                var items = dialog.SelectedItems;
                                                if(items is null || items.Length == 0)
                                                {
                                                    Message.ShowDialog(Translator.GetString("Print label(s)"), String.Empty,
                                                                       Translator.GetString("Select one or more items to print"), "info",
                                                                       MessageButtons.Ok);
                                                    return;
                                                }

                                                // The items are already captured, so dismissing the
                                                // dialog first does not lose them.
                                                dialog.Dismiss();
                                                // Opens the page on the next idle pass of the GLib
                                                // main loop, after the dismissal has been processed;
                                                // returning false runs the callback once and then
                                                // removes it.
                                                GLib.Idle.Add(() =>
                                                              {
                                                                  var page = new LabelDesignerPage(null);
                                                                  PresentationDomain.MainForm.AddNewPage(page);
                                                                  page.ApplyItemSource(items);
                                                                  return false;
                                                              });
                                            });

        // The same name, picPrintLabel, is used for every print button added by this class.
        item.Name = "picPrintLabel";
        item.TooltipText = Translator.GetString("Print labels for the selected items");
    }

    /// <summary>
    /// Same flow as OnItemDialogCreated, but for partner chooser dialogs, passing the selected
    /// partners to the designer page.
    /// </summary>
    static void OnPartnerDialogCreated(object p, EventArgs q)
    {
        if(p is not ChooseEditPartner dialog)
            return;

        if(BusinessDomain.RestrictionTree.GetRestriction(MenuName) !=
           UserRestrictionState.Unrestricted)
            return;

        var item = dialog.AppendExtraButton(Translator.GetString("Print label(s)"),
                                            FormHelper.LoadImage("label-designer-print", 24, 24),
                                            (o, _) =>
                                            {
                                                var partners = dialog.SelectedItems;
                                                if(partners is null || partners.Length == 0)
                                                {
                                                    Message.ShowDialog(Translator.GetString("Print label(s)"), String.Empty,
                                                                       Translator.GetString("Select one or more partners to print"), "info",
                                                                       MessageButtons.Ok);
                                                    return;
                                                }

                                                dialog.Dismiss();
                                                GLib.Idle.Add(() =>
                                                              {
                                                                  var page = new LabelDesignerPage(null);
                                                                  PresentationDomain.MainForm.AddNewPage(page);
                                                                  page.ApplyItemSource(partners);
                                                                  return false;
                                                              });
                                            });

        item.Name = "picPrintLabel";
        item.TooltipText = Translator.GetString("Print labels for the selected partners");
    }

    internal static string GetMenuLabel() => Translator.GetString("Label designer (print)");

    /// <summary>
    /// Menu entry point: opens a designer page with no source, so the user starts from a blank
    /// label.
    /// </summary>
    public void Launch()
    {
        PresentationDomain.MainForm.AddNewPage(new LabelDesignerPage(null));
    }

    /// <summary>
    /// Builds the StockInOut variant of the print button, which loads the stock-in part of the
    /// page's operation through LoadStockInOperation instead of ApplyOperationSource.
    /// </summary>
    static void AddStockInOutButton(WbpOperationBase p)
    {
        var button = new PictureButton{Name = "picPrintLabel"};
        button.SetImage(FormHelper.LoadImage("label-designer-print", 24, 24));
        button.SetText(Translator.GetString("Print labels"));
        button.Clicked += (_, _) =>
                          {
                              var page = new LabelDesignerPage(null);
                              PresentationDomain.MainForm.AddNewPage(page);
                              // p.Operation is read when the button is clicked, so the page's
                              // operation at that moment is used.
                              page.LoadStockInOperation(p.Operation);
                          };
        p.AppendAdditionalButton(button);
        button.ShowAll();
    }

    static void OnOperationPageCreated(object p, EventArgs q)
    {
        // Pages without an operation get no button.
        if(p is not WbpOperationBase page || page.Operation is null)
            return;

        // StockInOut returns here whether or not the button was added, so it never reaches the
        // generic button below.
        if(page.Operation.OperationType == OperationType.StockInOut)
        {
            if(BusinessDomain.RestrictionTree.GetRestriction(MenuName) == UserRestrictionState.Unrestricted)
                AddStockInOutButton(page);

            return;
        }

        // IndexOf returns -1 for a type not in PrintableOperations, so only those listed types
        // continue.
        if(Array.IndexOf(PrintableOperations, page.Operation.OperationType) < 0)
            return;

        if(BusinessDomain.RestrictionTree.GetRestriction(MenuName) != UserRestrictionState.Unrestricted)
            return;

        var button = new PictureButton{Name = "picPrintLabel"};
        button.SetImage(FormHelper.LoadImage("label-designer-print", 24, 24));
        button.SetText(Translator.GetString("Print label(s)"));
        button.Clicked += (_, _) =>
                          {
                              var view = new LabelDesignerPage(null);
                              PresentationDomain.MainForm.AddNewPage(view);
                              // The page's operation is passed as the source, so the labels are
                              // built from the operation's contents.
                              view.ApplyOperationSource(page.Operation);
                          };
        page.AppendAdditionalButton(button);
        button.ShowAll();
    }
}
