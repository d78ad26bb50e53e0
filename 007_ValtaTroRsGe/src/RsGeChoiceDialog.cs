/*
 * Builds a modal dialog with wrapped, selectable text above a right-aligned row of buttons that
 * ends with Close. Callers construct it, add choices, then run it. Each new choice is prepended,
 * so the last one added sits leftmost. A choice whose delegate returns true closes the dialog with
 * Ok, while Close answers with Close.
 */
using System;
using Gtk;
using Warehouse.Business;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.RsGe
{
    /// <summary>
    /// A small dialog presenting independent action buttons next to a Close
    /// button.
    /// </summary>
    public class RsGeChoiceDialog : DialogBase
    {
        private readonly string title;
        private readonly string text;
        private Dialog dlg;
        private Box buttons;

        public override Dialog DialogControl => dlg;

        /// <summary>
        /// The fields must be assigned before Initialize, because InitializeForm reads title and
        /// text.
        /// </summary>
        public RsGeChoiceDialog(string title, string text)
        {
            this.title = title;
            this.text = text;

            Initialize();
        }

        protected override void InitializeForm()
        {
            dlg = new Dialog { Modal = true, TransientFor = PresentationDomain.MainForm?.Window, Title = title, DefaultWidth = 420 };

            Box dialogMainHBox = new Box(Orientation.Vertical, 12) { MarginTop = 16, MarginBottom = 16, MarginStart = 16, MarginEnd = 16 };
            dialogMainHBox.Append(new Label(text) { Xalign = 0, Wrap = true, Selectable = true });

            buttons = new Box(Orientation.Horizontal, 6) { Halign = Align.End };
            Button closeButton = new Button { Label = Translator.GetString("Close"), WidthRequest = 100 };
            closeButton.Clicked += delegate { dlg.Respond(ResponseType.Close); };
            buttons.Append(closeButton);

            dialogMainHBox.Append(buttons);

            dlg.ContentArea.Append(dialogMainHBox);

            base.InitializeForm();
        }

        protected override void InitializeFormStrings()
        {
        }

        public void AddChoice(string label, Func<bool> action)
        {
            Button button = new Button { Label = label, WidthRequest = 100 };
            button.Clicked += delegate
            {
                // A false result keeps the dialog open, so another action can be picked.
                if (action())
                    dlg.Respond(ResponseType.Ok);
            };
            // Actions go to the left, leaving the Close button last.
            buttons.Prepend(button);
        }

        public void AddChoice(string label, Action action)
        {
            // Action choices always report false, so they never close the dialog themselves.
            AddChoice(label, delegate { action(); return false; });
        }
    }
}
