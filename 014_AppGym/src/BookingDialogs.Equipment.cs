/*
 * Builds the GTK dialogs for editing one gym equipment record and for exporting equipment QR
 * codes. EditEquipment loads the record or starts a new one. It lays out name, type, zone, sort,
 * note and status fields beside a photo preview, then reruns the dialog until the user cancels or
 * gives a non-empty name. The showPicture closure is shared by the type combo, the photo buttons
 * and EquipmentPhotoPanel, so every photo change redraws the same preview. ExportPhotos keeps only
 * active items, previews their QR codes in a grid, then writes one PNG per item into a folder the
 * user picks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gtk;
using App.Strings;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.FrontOffice.Common;

namespace App.Gym
{
	public static partial class BookingDialogs
	{
		/// <summary>
		/// Each entry's id is the type key and its text joins the translated category and label.
		/// When GymEquipment.TypeOf finds no type for active, the first type is selected instead,
		/// so the combo is never left without a choice; this needs Types to hold at least one
		/// entry.
		/// </summary>
		private static ComboBoxText CreateTypeCombo(string active)
		{
			var cbo = new ComboBoxText { Hexpand = true, Name = StringTable.GetString656() };
			foreach (var t in GymEquipment.Types)
				cbo.Append(t.Key, Translator.GetString(t.Category) + StringTable.GetString29() + Translator.GetString(t.Label));
			cbo.ActiveId = GymEquipment.TypeOf(active) != null ? active : GymEquipment.Types[ 0 ].Key;
			return cbo;
		}

		/// <summary>Form alat GYM. Tombol foto hanya untuk alat yang sudah tersimpan (item.Id > 0).
		/// Mengembalikan true bila ada perubahan disimpan.</summary>
		public static bool EditEquipment(GymEquipmentItem id)
		{
			// A denied user gets false at once, before anything is loaded or shown.
			if (GymAccessRestrictions.IsDenied(StringTable.GetString431()))
				return false;
			var db = BusinessDomain.DataAccessProvider;
			// Used only to gather zone names already in use as suggestions for the zone field.
			var types = GymEquipment.GetAll(db, false);
			// An existing item is reread from the database so the form shows current values; if
			// the lookup returns null, the passed object itself is edited.
			var item = id == null ? new GymEquipmentItem() : (GymEquipment.GetById(db, id.Id) ?? id);
			bool changed = false;

			var box = new Box(Orientation.Vertical, 10);

			// Pratinjau foto
			var topRow = new Box(Orientation.Horizontal, 12);
			var preview = new Box(Orientation.Horizontal, 0);
			topRow.Append(preview);

			var cboType = CreateTypeCombo(item.TypeKey);
			// Clears the preview, then shows the item's first stored photo at standard height, or
			// a placeholder chosen by the currently selected type when there is no photo. If a
			// photo id exists but MakeTexture returns null, the preview stays empty.
			System.Action showPicture = () =>
			{
				preview.RemoveAll();
				int pid = GymEquipmentPhoto.FirstPhotoId(db, item.Id);
				if (pid > 0)
				{
					var tex = MakeTexture(GymEquipmentPhoto.Get(db, pid), ImageStandardHeight);
					if (tex != null)
					{
						var pic = new Picture { PixelSize = ImageStandardHeight, Halign = Align.Start };
						pic.Paintable = tex;
						preview.Append(pic);
					}
				}
				else
					preview.Append(PhotoPlaceholder(cboType.ActiveId, ImageStandardHeight));
			};
			showPicture();
			// Redrawing on type change keeps the placeholder in step with the selected type.
			cboType.Changed += (_, __) => showPicture();

			var fields = new Box(Orientation.Vertical, 10){ Hexpand = true };
			var entName = new Entry { Hexpand = true, MaxLength = 100, Text = item.Name ?? string.Empty, Name = StringTable.GetString657() };
			AxisKeyboard.Attach(entName);
			fields.Append(LabeledField(Translator.GetString(StringTable.GetString565()), entName));
			fields.Append(LabeledField(Translator.GetString(StringTable.GetString658()), cboType));
			topRow.Append(fields);
			box.Append(topRow);

			var entZone = ComboBox.NewWithEntry();
			// Blank zones are dropped and case-insensitive duplicates merged before sorting, so
			// "Cardio" and "cardio" give one suggestion.
			GtkExtensions.Load(entZone, types.Select(e => e.Zone).Where(z => !string.IsNullOrWhiteSpace(z)).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(z => z).ToArray(), null, null, false);
			entZone.Entry.Text = item.Zone ?? string.Empty;
			// Matches the 60-character clip applied to the zone on save.
			entZone.Entry.MaxLength = 60;
			entZone.Hexpand = true;
			var spnSort = new SpinButton(0, 9999, 1) { Value = item.SortOrder, Numeric = true, Name = StringTable.GetString660() };
			var rowZone = new Box(Orientation.Horizontal, 10);
			var boxZone = LabeledField(Translator.GetString(StringTable.GetString659()), entZone);
			boxZone.Hexpand = true;
			rowZone.Append(boxZone);
			rowZone.Append(LabeledField(Translator.GetString(StringTable.GetString661()), spnSort));
			box.Append(rowZone);

			var entNote = new Entry { Hexpand = true, MaxLength = 500, Text = item.Note ?? string.Empty, Name = StringTable.GetString662() };
			AxisKeyboard.Attach(entNote);
			box.Append(LabeledField(Translator.GetString(StringTable.GetString557()), entNote));

			var cboStatus = new ComboBoxText { Hexpand = true, Name = StringTable.GetString663() };
			// Item ids are the enum's integer value as text, so the save step can parse ActiveId
			// straight back into a status.
			foreach (var s in new[] { GymEquipmentStatus.TersediaSaja, GymEquipmentStatus.Diperbaiki, GymEquipmentStatus.Rusak })
				cboStatus.Append(((int)s).ToString(), EquipmentPanel.StatusLabel(s));
			cboStatus.ActiveId = ((int)item.Status).ToString();
			var entReason = new Entry { Hexpand = true, MaxLength = 200, Text = item.StatusNote ?? string.Empty, Name = StringTable.GetString664(), PlaceholderText = Translator.GetString(StringTable.GetString665()) };
			AxisKeyboard.Attach(entReason);
			var rowStatus = new Box(Orientation.Horizontal, 10);
			rowStatus.Append(LabeledField(Translator.GetString(StringTable.GetString666()), cboStatus));
			var boxReason = LabeledField(Translator.GetString(StringTable.GetString667()), entReason);
			boxReason.Hexpand = true;
			rowStatus.Append(boxReason);
			box.Append(rowStatus);
			// The timestamp of the last status change is shown only when one has been recorded.
			if (item.StatusAt != null)
				box.Append(CreateWrappedLabel(string.Format(Translator.GetString(StringTable.GetString668()), MemberDisplay.FormatDate(item.StatusAt.Value))));

			const int EquipDialogWidthRequest = 760;
			// A new item gets a generic heading; an existing one is titled by its name.
			var dialog = CreateDialogWindow(box, StringTable.GetString669(), id == null ? Translator.GetString(StringTable.GetString228()) : item.Name, EquipDialogWidthRequest);

			// The panel carries the item, database, window and preview callback for the retire
			// action; its changed flag is folded into the result when the dialog is cancelled.
			var panel = new EquipmentPhotoPanel { item = item, Database = db, window = dialog, showPicture = showPicture };
			// Photo, label, export and retire actions all key on item.Id, so they appear only for
			// an item that has already been saved.
			if (item.Id > 0)
			{
				var photoRow = new Box(Orientation.Horizontal, 8) { MarginTop = 6 };
				var btnPhoto = CreateIconButton(item.HasPhoto ? Translator.GetString(StringTable.GetString671()) : Translator.GetString(StringTable.GetString670()), StringTable.GetString312(), StringTable.GetString672());
				// The preview is redrawn after the photo manager closes, so added or removed
				// photos show at once.
				btnPhoto.Clicked += (_, __) => { GymEquipmentPhoto.ManageForEquipment(item.Id); showPicture(); };
				photoRow.Append(btnPhoto);
				if (item.HasPhoto)
				{
					// Hapus semua foto alat (dengan konfirmasi)
					var btnNoPhoto = CreateIconButton(Translator.GetString(StringTable.GetString673()), StringTable.GetString304(), StringTable.GetString674());
					// The count is read again at click time. Nothing happens when no photos
					// remain, and the confirmation text carries the count, e.g. "(3)".
					btnNoPhoto.Clicked += (_, __) =>
					{
						int n = GymEquipmentPhoto.CountForEquipment(item.Id);
						if (n < 1)
							return;
						if (!CommonR.ConfirmWindow($"{Translator.GetString(StringTable.GetString673())} ({n})"))
							return;
						GymEquipmentPhoto.DeleteForEquipment(item.Id);
						showPicture();
					};
					photoRow.Append(btnNoPhoto);
				}
				var btnPrintAll = CreateIconButton(Translator.GetString(StringTable.GetString675()), StringTable.GetString227(), StringTable.GetString676());
				btnPrintAll.Clicked += (_, __) => GymDashboard.DoPrintLabels(new List<GymEquipmentItem>{ item });
				photoRow.Append(btnPrintAll);
				var btnExport = CreateIconButton(Translator.GetString(StringTable.GetExportQrLabel()), StringTable.GetString332(), StringTable.GetString678());
				btnExport.Clicked += (_, __) => ExportPhotos(new List<GymEquipmentItem>{ item });
				photoRow.Append(btnExport);
				var btnRetire = CreateIconButton(Translator.GetString(StringTable.GetString677()), StringTable.GetString332(), StringTable.GetRetireEquipmentName());
				btnRetire.Clicked += panel.OnRetireClick;
				photoRow.Append(btnRetire);
				box.Append(photoRow);
			}

			// The loop reopens the same dialog after a failed validation, keeping what the user
			// typed. Result is reset before each Run.
			while (true)
			{
				dialog.Result = AxisDialogResult.None;
				if (dialog.Run() != AxisDialogResult.Ok)
					return changed || panel.changed;

				string nm = entName.Text.Trim();
				if (nm.Length == 0)
				{
					MessageError.ShowDialog(Translator.GetString(StringTable.GetString679()), ErrorSeverity.Warning, null);
					continue;
				}

				item.Name = nm;
				item.TypeKey = cboType.ActiveId;
				item.Zone = GymTraining.Clip(entZone.Entry.Text, 60);
				item.Note = GymTraining.Clip(entNote.Text, 500);
				item.SortOrder = spnSort.ValueAsInt;
				// Save returns the record's id, which is written back so a new item has a real id
				// before its status is set.
				item.Id = GymEquipment.Save(db, item, DateTime.Now);

				// When no status is selected, a fallback string is parsed instead.
				var newStatus = (GymEquipmentStatus)int.Parse(cboStatus.ActiveId ?? StringTable.GetString517());
				string newReason = GymTraining.Clip(entReason.Text, 200);
				// Status is written only when it or its reason differs from the stored values. For
				// TersediaSaja the reason is stored empty.
				if (newStatus != item.Status || newReason != (item.StatusNote ?? string.Empty))
					GymEquipment.SetStatus(db, item.Id, newStatus, newStatus == GymEquipmentStatus.TersediaSaja ? string.Empty : newReason, DateTime.Now);

				// A successful save always returns true, even if no field actually changed.
				return true;
			}
		}

		/// <summary>Bungkus dengan tombol OK/Cancel; lebar dibatasi lebar layar.</summary>
		public static AxisWindow CreateDialogWindow(Box content, string id, string title, int widthRequest)
		{
			// The request is capped at the screen width less 40. On a 700-pixel screen, a 760
			// request becomes 660.
			int width = Math.Min(ScreenInfo.Width - 40, widthRequest);
			// A height of -1 leaves the height to the content.
			var dialog = new AxisWindow(content, id, Gtk.WindowType.Toplevel, false, width, -1) { Heading = title };
			dialog.OptionsButton.Label = Translator.GetString(StringTable.GetString620());
			dialog.OptionsButton.SetSizeRequest(200, 56);
			dialog.HideButton.Label = Translator.GetString(StringTable.GetString621());
			dialog.HideButton.SetSizeRequest(180, 56);
			return dialog;
		}

		public static Label CreateWrappedLabel(string text)
		{
			// Left-aligned. WordChar wraps at word breaks and falls back to character breaks for
			// words longer than a line.
			var lbl = new Label(text) { Xalign = 0, Wrap = true, LineWrapMode = Pango.WrapMode.WordChar };
			lbl.AddCssClass(StringTable.GetString612());
			return lbl;
		}

		public static Button CreateIconButton(string text, string imageName, string buttonName)
		{
			// An 18-pixel icon and a label sit centred in the button, with a fixed 44-pixel
			// height.
			var btn = new Button { Name = buttonName };
			var row = new Box(Orientation.Horizontal, 6){ Halign = Align.Center };
			row.Append(Icons.CreateIcon(imageName, Styles.Ink, 18));
			row.Append(new Label(text));
			btn.Child = row;
			ApplyButtonTheme(btn);
			btn.SetSizeRequest(-1, 44);
			return btn;
		}

		/// <summary>Tampilkan QR alat aktif terpilih, lalu simpan tiap QR sebagai PNG ke folder pilihan.</summary>
		public static void ExportPhotos(List<GymEquipmentItem> selected)
		{
			if (GymAccessRestrictions.IsDenied(StringTable.GetString431()))
				return;
			// A null list counts as empty, and inactive items are dropped before anything is
			// shown.
			selected = (selected ?? new List<GymEquipmentItem>()).Where(e => e.IsActive).ToList();
			if (selected.Count == 0)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString680()), ErrorSeverity.Information, null);
				return;
			}
			// Each QR encodes the item's public URL, so export stops when no base URL is
			// available.
			if (GetPublicBaseUrl() == null)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString681()), ErrorSeverity.Warning, null);
				return;
			}

			var grid = new FlowBox { SelectionMode = SelectionMode.None, ColumnSpacing = 12, RowSpacing = 12, MaxChildrenPerLine = 4, Homogeneous = true };
			foreach (var eq in selected)
			{
				var card = new Box(Orientation.Vertical, 4);
				card.AddCssClass(StringTable.GetString395());
				var img = new Image { PixelSize = 150, Halign = Align.Center };
				// If no QR texture comes back, the card still shows with an empty image.
				var tex = ExerciseImages.GetQrTexture(GetEquipmentPublicUrl(eq), 150);
				if (tex != null)
					img.Paintable = tex;
				card.Append(img);
				var lblName = new Label(eq.Name) { Wrap = true, Justify = Justification.Center, MaxWidthChars = 18 };
				CssHelper.SetCss(lblName, StateType.Normal, StringTable.GetString616(), StringTable.GetString682());
				CssHelper.SetCss(lblName, StateType.Normal, StringTable.GetString683(), StringTable.GetString684());
				card.Append(lblName);
				var lblType = new Label(EquipmentPanel.TypeLabel(eq.TypeKey) + (string.IsNullOrWhiteSpace(eq.Zone) ? string.Empty : StringTable.GetString29() + eq.Zone)) { Wrap = true, Justify = Justification.Center, MaxWidthChars = 22 };
				CssHelper.SetCss(lblType, StateType.Normal, StringTable.GetString616(), StringTable.GetString685());
				card.Append(lblType);
				grid.Append(card);
			}

			var content = new Box(Orientation.Vertical, 10);
			var scroll = AxisLayout.VerticalScroll(grid, false);
			// The grid height is the smaller of screen height less 260 and 560. A 768-pixel screen
			// gives 508.
			scroll.SetSizeRequest(-1, Math.Min(ScreenInfo.Height - 260, 560));
			content.Append(scroll);
			// With one item, its URL is shown as selectable text; with several, a general note is
			// shown.
			var info = new Label(selected.Count == 1 ? GetEquipmentPublicUrl(selected[ 0 ]) : Translator.GetString(StringTable.GetString686())) { Xalign = 0f, Wrap = true, Selectable = true };
			info.AddCssClass(StringTable.GetString612());
			content.Append(info);
			var dialog = CreateDialogWindow(content, StringTable.GetString687(), selected.Count == 1 ? selected[ 0 ].Name : Translator.GetString(StringTable.GetString225()), 900);
			dialog.OptionsButton.Label = Translator.GetString(StringTable.GetString688());
			if (dialog.Run() != AxisDialogResult.Ok)
				return;

			// Cancelling the folder choice ends the export without a message.
			if (!PresentationDomain.OSIntegration.ChooseFolder(Translator.GetString(StringTable.GetString688()), null, out string dir))
				return;
			try
			{
				var invalidChars = Path.GetInvalidFileNameChars();
				foreach (var eq in selected)
				{
					// Characters invalid in file names become '_', and a null name uses a fallback
					// string. The id is added to the name so items with the same name write
					// separate files.
					string safeName = new string((eq.Name ?? StringTable.GetString689()).Select(ch => invalidChars.Contains(ch) ? '_' : ch).ToArray());
					ExerciseImages.SaveQrPng(GetEquipmentPublicUrl(eq), 600, Path.Combine(dir, StringTable.GetString690() + safeName + StringTable.GetString25() + eq.Id.ToString() + StringTable.GetString691()));
				}
				// The success message reports how many files were written and to which folder.
				MessageError.ShowDialog(string.Format(Translator.GetString(StringTable.GetString692()), selected.Count, dir), ErrorSeverity.Information, null);
			}
			catch (Exception ex)
			{
				// The first failure ends the loop. Files already written stay, and the error is
				// logged and shown as a warning.
				ErrorHandling.LogException(ex, ErrorSeverity.Error);
				MessageError.ShowDialog(ex.Message, ErrorSeverity.Warning, null);
			}
		}
	}
}
