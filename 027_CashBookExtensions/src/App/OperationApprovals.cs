/*
 * Connects operations to the approval service. RequestApproval files an approval request for a
 * saved operation and tells the user when that request is pending. CanProceed checks a batch of
 * operations and stops at the first one whose approval is pending or rejected. Operations for
 * which ResolveApprovalType returns null take no part in approval.
 */
using System.Collections.Generic;
using Warehouse.Business.Operations;
using Warehouse.Presentation.Dialogs;
using Warehouse.Business.Approvals;
using Warehouse.Data;
using Warehouse.Business;
using App.Localization;

namespace App
{
    public static partial class OperationApprovals
    {
        public static void RequestApproval(Operation op, string label, string documentName)
        {
            var type = ResolveApprovalType(op);
            // Nothing is requested when the operation has no approval type, when its id is zero or
            // less, or when no user is logged in.
            if (type == null || op.Id <= 0 || BusinessDomain.LoggedUser == null)
            {
                return;
            }
            // The request carries a description formatted from the label, the operation number and
            // the document name, along with the total plus VAT and the requesting user's id.
            var result = new ApprovalService().Request(
            type, op.Id,
            string.Format(StringTable.GetString349(),
            label, op.FormattedOperationNumber, documentName),
            op.TotalPlusVAT, BusinessDomain.LoggedUser.Id);
            // The information dialog appears only for a pending result, so a null result or any
            // other status shows nothing.
            if (result != null && result.Status == ApprovalStatus.Pending)
            {
                MessageError.ShowDialog(
                Translator.GetString(StringTable.GetString350()),
                ErrorSeverity.Information,
                null,
                MessageButtons.Ok);
            }
        }

        /// <summary>
        /// Returns true for an empty sequence or when no operation is pending or rejected. Only the
        /// first blocking operation gets a warning, because the method returns right after showing
        /// it.
        /// </summary>
        public static bool CanProceed(IEnumerable<Operation> ops)
        {
            var svc = new ApprovalService();
            foreach (var op in ops)
            {
                var type = ResolveApprovalType(op);
                if (type == null)
                {
                    continue;
                }
                var status = svc.StatusOf(type, op.Id);
                if (status == ApprovalStatus.Pending)
                {
                    MessageError.ShowDialog(
                    string.Format(Translator.GetString(StringTable.GetString351()),
                    op.FormattedOperationNumber),
                    ErrorSeverity.Warning, null, MessageButtons.Ok);
                    return false;
                }
                if (status == ApprovalStatus.Rejected)
                {
                    MessageError.ShowDialog(
                    string.Format(Translator.GetString(StringTable.GetString352()),
                    op.FormattedOperationNumber),
                    ErrorSeverity.Warning, null, MessageButtons.Ok);
                    return false;
                }
            }
            return true;
        }
    }
}
