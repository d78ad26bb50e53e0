/*
 * Adds a main-menu entry that opens an operation-selection dialog and passes the chosen operations
 * to OperationTransformer, and registers a matching access-restriction node. The module also
 * supplies a license check for the Validate extension point, plus helpers that reinterpret a
 * reference as a span or element of another type.
 */
using System;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

using UI = Gtk;
using ValtaTro.Addins;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Extension = ValtaTro.Addins.ExtensionAttribute;
using System.Runtime.InteropServices;
using App.Localization;
using Warehouse.Presentation.OS;


namespace App
{
    [Extension("/Warehouse/Presentation/Menu")]
    public class OperationMenuLauncher : IMenuLauncher
    {
        public void Initialize(FrmMain mainForm)
        {
            if (mainForm == null)
                return;
            // Looking the item up by key first means a repeated call adds neither a second menu
            // item nor a second restriction node when one already exists.
            MenuItemBase menuItem = mainForm.MainMenu.FindMenuItem(StringTable.GetString426(), true);
            if (menuItem == null)
            {
                // The text is passed as a method rather than a fixed string, so it goes through
                // Translator whenever it is requested.
                menuItem = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.GetString426(), GetMenuItemText);
                menuItem.SetImage(StringTable.GetString407());
                menuItem.Activated += delegate
                {
                    RunOperationSelection(mainForm);
                };
                // The menu item and its restriction node are both inserted after the same existing
                // key, which keeps the menu and the restriction tree in step.
                mainForm.MainMenu.InsertAfter(StringTable.GetString6(), menuItem);

                RestrictionNode newRestrictionNode = new RestrictionNode(StringTable.GetString426(), GetMenuItemText).RestrictByDefaultFor(UserAccessLevel.None);
                newRestrictionNode.SetRestriction(UserAccessLevel.None, StringTable.GetString426(), UserRestrictionState.Allowed);
                BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString6(), newRestrictionNode);
            }
        }
        public static void RunOperationSelection(FrmMain mainForm)
        {
            ChooseOperationDialog wbp = new ChooseOperationDialog();
            if ((int)wbp.Run() == (int)UI.ResponseType.Ok)
            {
                IList<Operation> operationsToProcess = wbp.SelectedOperations;

                OperationDetailsType responseDetailedType = OperationDetailsType.None;
                // Only a Response target gets ResponseFromService details; every other target type
                // passes None.
                if (wbp.SelectedToOpertype == OperationType.Response)
                    responseDetailedType = OperationDetailsType.ResponseFromService;
                OperationTransformer.TransformOperations(operationsToProcess, wbp.SelectedToOpertype, responseDetailedType, wbp.IsAnnul);
            }            
        }

        internal static string GetMenuItemText()
        {
            return Translator.GetString(StringTable.GetString413());
        }
    }

    [Extension("/Warehouse/Presentation/Validate")]
    public class LicenseValidator : ILValidator
    {
        public bool Validate()
        {
            // Returns false only when the license status is Active; every other status returns
            // true.
            if (License.Status == Warehouse.Business.Licensing.LicenseConsumerStatus.Active)
                return false;
            else
                return true;
        }

        private static readonly global::CashBookExtensions.LicenseConsumer License = new global::CashBookExtensions.LicenseConsumer();
    }

    internal sealed class UnsafeSpanHelpers
    {
        /// <summary>
        /// Views the memory of buffer as length elements of TTo without copying; nothing checks
        /// that the span stays inside buffer.
        /// </summary>
        internal static ReadOnlySpan<TTo> CreateReadOnlySpan<TFrom, TTo>(in TFrom buffer, int length)
            => MemoryMarshal.CreateReadOnlySpan(ref Unsafe.As<TFrom, TTo>(ref Unsafe.AsRef(in buffer)), length);

        /// <summary>
        /// Returns a reference index elements of TTo past r, with no bounds check.
        /// </summary>
        internal static ref TTo GetElementRef<TFrom, TTo>(ref TFrom r, int index)
            => ref Unsafe.Add(ref Unsafe.As<TFrom, TTo>(ref r), index);
    }
}
