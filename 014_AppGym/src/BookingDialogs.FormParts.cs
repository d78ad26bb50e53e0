/*
 * Small state holders, predicates and signal handlers for the gym app's booking, order, equipment,
 * exercise and routine dialogs. None of these classes has a constructor, so every field must be
 * set from outside before any method runs. Editors change shared lists such as sale lines, routine
 * exercises and sets in place, then call a refresh or rebuild delegate so the whole view is
 * redrawn from the list. Photo and retire actions write to the database at once and set a changed
 * flag. Filter methods are predicates over resources, services or routines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App.Strings;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Action = System.Action;

namespace App.Gym
{
    public static partial class BookingDialogs
    {
        private sealed partial class BookingForm
        {
            /// <summary>
            /// Ignores the sender and event data and refills the resource list through
            /// fillResources.
            /// </summary>
            internal void HandleFillClick(object sender, EventArgs e)
            {
                fillResources();
            }

            /// <summary>
            /// A null date falls back to today, and .Date drops any time of day, so the draft
            /// always holds a midnight value.
            /// </summary>
            internal void SetDraftDate(DateTime? date)
            {
                draft.Date = (date ?? DateTime.Today).Date;
            }

            /// <summary>
            /// Ids of zero or below count as unset and are never "other", so an empty selection
            /// never matches.
            /// </summary>
            internal bool IsOtherResourceId(long resourceId)
            {
                return resourceId > 0 && resourceId != draft.ResourceId;
            }
        }

        /// <summary>
        /// Holds the combo and row added for one extra entry, so its remove button can drop exactly
        /// that pair from the form's extraCombos and extraRows.
        /// </summary>
        private sealed class ExtraRowRemover
        {
            public ComboBoxText combo;
            public Box row;
            public BookingForm Binder;

            internal void OnRemoveClick(object sender, EventArgs e)
            {
                Binder.extraCombos.Remove(combo);
                Binder.extraRows.Remove(row);
            }
        }

        /// <summary>
        /// The taken set holds ids as strings, so lookups format each id with the invariant culture
        /// to match those keys.
        /// </summary>
        private sealed class TakenResourceFilter
        {
            public HashSet<string> taken;

            /// <summary>
            /// A resource passes only when its id is not taken and it is a room; IsAvailable
            /// applies the id check alone and accepts any kind.
            /// </summary>
            internal bool IsAvailableBookable(Resource resource)
            {
                return !taken.Contains(resource.Id.ToString(CultureInfo.InvariantCulture)) && resource.Kind == ResourceKind.Room;
            }

            internal bool IsAvailable(Resource resource)
            {
                return !taken.Contains(resource.Id.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Matches services by id and resources by the kind the service needs.
        /// </summary>
        private sealed class ServiceResourceFilter
        {
            public long serviceId;
            public ResourceKind required;

            internal bool MatchesService(BookableService service)
            {
                return service.Id == serviceId;
            }

            internal bool MatchesKind(Resource resource)
            {
                // ResourceKind.None acts as a wildcard: with no required kind, every resource
                // matches.
                return required == ResourceKind.None || resource.Kind == required;
            }
        }

        private sealed class OrderLinesPanel
        {
            public Box list;
            public List<SaleLine> lines;
            public Action refresh;
            public Label lblTotal;
            public Partner partner;

            /// <summary>
            /// Redraws the order from scratch: clears the list, shows a placeholder when there are
            /// no lines, adds one row per line, then recomputes the total label.
            /// </summary>
            internal void RebuildLines()
            {
                Styles.ClearChildren(list);
                if (lines.Count == 0)
                    list.Append(Styles.CreateLabel(StringTable.GetString53(), Translator.GetString(StringTable.GetString1129(), null), 0.5f));

                // Each button handler captures its own line, changes quantity or membership in the
                // shared lines list, then calls refresh.
                foreach (SaleLine line in lines)
                {
                    var row = new Box(Orientation.Horizontal, 8);
                    row.AddCssClass(StringTable.GetString36());

                    var info = new Box(Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center };
                    Label name = Styles.CreateLabel(StringTable.GetString38(), line.Item.Name, 0f);
                    name.Wrap = false;
                    name.Ellipsize = Pango.EllipsizeMode.End;
                    info.Append(name);
                    info.Append(Styles.CreateLabel(StringTable.GetString86(),
                        string.Format(StringTable.GetString1130(),
                            Quantity.ToString(line.Quantity),
                            Currency.ToString(line.Price, PriceType.Sale, null),
                            Currency.ToString(line.Total, PriceType.SaleTotal, null)), 0f));
                    row.Append(info);

                    Button btnMinus = Styles.CreateButton(string.Empty, false, StringTable.GetString1131(), StringTable.GetString157());
                    btnMinus.Hexpand = false;
                    btnMinus.SetSizeRequest(56, -1);
                    btnMinus.Clicked += (sender, e) =>
                    {
                        // Removal happens at zero or below, so a line with quantity 1 disappears
                        // on the next minus click instead of showing 0.
                        line.Quantity -= 1;
                        if (line.Quantity <= 0)
                            lines.Remove(line);
                        refresh();
                    };
                    row.Append(btnMinus);

                    Label lblQuantity = Styles.CreateLabel(StringTable.GetString84(), Quantity.ToString(line.Quantity), 0.5f);
                    lblQuantity.SetSizeRequest(44, -1);
                    lblQuantity.Valign = Align.Center;
                    row.Append(lblQuantity);

                    Button btnPlus = Styles.CreateButton(string.Empty, false, StringTable.GetString1132(), StringTable.GetString60());
                    btnPlus.Hexpand = false;
                    btnPlus.SetSizeRequest(56, -1);
                    btnPlus.Clicked += (sender, e) =>
                    {
                        line.Quantity += 1;
                        refresh();
                    };
                    row.Append(btnPlus);

                    Button btnRemove = Styles.CreateButton(string.Empty, false, StringTable.GetString1133(), StringTable.GetString304());
                    btnRemove.Hexpand = false;
                    btnRemove.SetSizeRequest(56, -1);
                    btnRemove.Clicked += (sender, e) =>
                    {
                        lines.Remove(line);
                        refresh();
                    };
                    row.Append(btnRemove);

                    list.Append(row);
                }

                // The total is the sum of SelectorCache.Instance.GetOrderTotal over every line, so
                // an empty order shows a zero total.
                lblTotal.Text = string.Format(Translator.GetString(StringTable.GetString1134(), null),
                    Currency.ToString(lines.Sum(SelectorCache.Instance.GetOrderTotal), PriceType.SaleTotal, null));
            }

            /// <summary>
            /// If the chooser is not confirmed, the method returns inside the using block and
            /// refresh is skipped.
            /// </summary>
            internal void OnAddItemsClick(object sender, EventArgs e)
            {
                using (var dialog = new ChooseEditItem(true))
                {
                    if (dialog.Run() != ResponseType.Ok)
                        return;

                    foreach (Item item in dialog.SelectedItems)
                    {
                        if (item == null)
                            continue;

                        // Items are merged by Item.Id. An item already in the order gains one
                        // unit, and a new one starts at quantity 1 priced by GymBilling.GetPrice
                        // for the current partner. An item picked twice in one selection ends up
                        // as a single line with quantity 2.
                        SaleLine existing = lines.FirstOrDefault(l => l.Item.Id == item.Id);
                        if (existing != null)
                            existing.Quantity += 1;
                        else
                            lines.Add(new SaleLine { Item = item, Quantity = 1, Price = GymBilling.GetPrice(item, partner) });
                    }
                }
                refresh();
            }
        }

        private sealed class DateButtonBinder
        {
            public Button button;
            public DateTime? value;
            public Action refresh;
            public Action<DateTime?> changed;

            /// <summary>
            /// With no value the button shows a translated placeholder instead of a date.
            /// </summary>
            internal void UpdateButtonLabel()
            {
                button.Label = value.HasValue ? MemberDisplay.FormatDate(value.Value) : Translator.GetString(StringTable.GetString1135(), null);
            }

            /// <summary>
            /// Opens the date chooser on the current value, or on today when there is none.
            /// </summary>
            internal void OnPickDateClick(object sender, EventArgs e)
            {
                using (var dialog = new ChooseDate(value ?? DateTime.Today))
                {
                    // Selection.Date drops the time of day, so the stored value is a plain date.
                    if (dialog.Run() == ResponseType.Ok)
                        value = dialog.Selection.Date;
                }
                // refresh and changed run even after a cancelled dialog; in that case they receive
                // the unchanged value, which may still be null.
                refresh();
                changed(value);
            }
        }

        private sealed class StartDateSetter
        {
            public DateTime start;

            internal void SetStart(DateTime? date)
            {
                // Unlike StartDateHolder, this setter never stores null: a cleared date becomes
                // today.
                start = date ?? DateTime.Today;
            }
        }

        private sealed class ExpiryBinder
        {
            public DateTime? expires;
            public Button btnDate;
            public CheckButton chkExpires;

            /// <summary>
            /// Null is kept as given, so a cleared date means no expiry.
            /// </summary>
            internal void SetExpires(DateTime? date)
            {
                expires = date;
            }

            /// <summary>
            /// The date button is enabled only while the expiry check box is active, so a date can
            /// be picked only when expiry is turned on.
            /// </summary>
            internal void UpdateDateSensitivity(object sender, EventArgs e)
            {
                btnDate.Sensitive = chkExpires.Active;
            }
        }

        private sealed class EquipmentPhotoPanel
        {
            public Box preview;
            public GymEquipmentItem item;
            public DataProvider Database;
            public ComboBoxText cboType;
            public Action showPicture;
            public bool changed;
            public AxisWindow window;

            /// <summary>
            /// Empties the preview box one child at a time, then shows a 96-pixel picture.
            /// </summary>
            internal void RefreshPreview()
            {
                Widget child;
                while ((child = preview.FirstChild) != null)
                    preview.Remove(child);

                // A stored photo is loaded only for a saved item (Id greater than zero) that is
                // flagged HasPhoto. Otherwise, or when the bytes give no texture, the pictogram
                // for the type selected in cboType is shown.
                Gdk.Texture photo = item.Id > 0 && item.HasPhoto
                    ? ExerciseImages.TextureFromBytes(GymEquipment.GetPhoto(Database, item.Id), 96)
                    : null;
                preview.Append(ExerciseImages.CreatePictureWidget(photo ?? ExerciseImages.GetPictogramTexture(cboType.ActiveId, 96), 96));
            }

            internal void OnShowPictureClick(object sender, EventArgs e)
            {
                showPicture();
            }

            /// <summary>
            /// A null result from the picker means nothing was chosen, and nothing is saved.
            /// </summary>
            internal void OnUploadPhotoClick(object sender, EventArgs e)
            {
                byte[] photo = ExerciseImages.PickPhotoBytes();
                if (photo == null)
                    return;

                // The photo is written to the database at once under the current item id, not when
                // the dialog closes.
                GymEquipment.SavePhoto(Database, item.Id, photo, StringTable.GetString1136(), DateTime.Now);
                // Sets both HasPhoto and the shared changed flag to true in one statement, before
                // the picture view is refreshed.
                item.HasPhoto = changed = true;
                showPicture();
            }

            internal void OnEditClick(object sender, EventArgs e)
            {
                // Passes a one-element list holding only this item to ExportPhotos.
                ExportPhotos(new List<GymEquipmentItem> { item });
            }

            /// <summary>
            /// Asks for confirmation first. Cancelling leaves the database and the window
            /// untouched.
            /// </summary>
            internal void OnRetireClick(object sender, EventArgs e)
            {
                using (var dialog = new MessageOkCancel(Translator.GetString(StringTable.GetString1137(), null), string.Empty,
                    string.Format(Translator.GetString(StringTable.GetString1138(), null), item.Name), StringTable.GetString6()))
                {
                    if (dialog.Run() != ResponseType.Ok)
                        return;
                }

                // After retiring, changed is set and the window is closed with a Cancel result.
                GymEquipment.Retire(Database, item.Id);
                changed = true;
                window.Result = AxisDialogResult.Cancel;
                window.KillWindow(true);
            }
        }

        private sealed class NoPhotoButtonHandler
        {
            public Button btnNoPhoto;
            public EquipmentPhotoPanel Panel;

            /// <summary>
            /// Deletes the stored photo, clears HasPhoto and marks the panel changed. It also
            /// disables its own button so a second delete cannot run.
            /// </summary>
            internal void OnDeletePhotoClick(object sender, EventArgs e)
            {
                GymEquipment.DeletePhoto(Panel.Database, Panel.item.Id);
                Panel.item.HasPhoto = false;
                Panel.changed = true;
                btnNoPhoto.Sensitive = false;
                Panel.showPicture();
            }
        }

        private sealed class ExercisePhotoPanel
        {
            public Box preview;
            public GymExerciseItem item;
            public ComboBoxText cboEquipment;
            public Action showPicture;
            public Dictionary<string, CheckButton> checks;
            public ComboBoxText cboMuscle;
            public Action hideMain;
            public ComboBox cboUnit;
            public ComboBoxText cboMeasure;
            public DataProvider Database;
            public bool changed;
            public AxisWindow window;

            /// <summary>
            /// Clears the preview, then draws it from a temporary item that copies this exercise's
            /// id, photo flag and seed key but takes the equipment type from the combo, so an
            /// unsaved equipment choice is already visible.
            /// </summary>
            internal void RefreshPreview()
            {
                Widget child;
                while ((child = preview.FirstChild) != null)
                    preview.Remove(child);

                var sample = new GymExerciseItem
                {
                    Id = item.Id,
                    HasPhoto = item.HasPhoto,
                    SeedKey = item.SeedKey,
                    EquipmentTypeKey = cboEquipment.ActiveId
                };
                // Saved exercises (Id greater than zero) go through ExercisePanel.LoadPhoto; new
                // ones use the generated exercise texture.
                preview.Append(ExerciseImages.CreatePictureWidget(item.Id > 0
                    ? ExercisePanel.LoadPhoto(sample, 96)
                    : ExerciseImages.GetExerciseTexture(sample, 96), 96));
            }

            internal void OnShowPictureClick(object sender, EventArgs e)
            {
                showPicture();
            }

            /// <summary>
            /// Disables the check box whose key equals the selected main muscle, so the main muscle
            /// cannot also be ticked as a secondary one; every other box is enabled.
            /// </summary>
            internal void UpdateCheckSensitivity()
            {
                foreach (KeyValuePair<string, CheckButton> pair in checks)
                    pair.Value.Sensitive = pair.Key != cboMuscle.ActiveId;
            }

            internal void OnHideMainClick(object sender, EventArgs e)
            {
                hideMain();
            }

            /// <summary>
            /// Runs when the unit entry loses focus. When the trimmed text is empty or one of
            /// GymRoutines.Units, it is replaced by the default unit for the selected measure kind.
            /// </summary>
            internal void OnUnitLeave(object sender, EventArgs e)
            {
                string unit = cboUnit.Entry.Text.Trim();
                if (unit.Length == 0 || GymRoutines.Units.Contains(unit))
                    cboUnit.Entry.Text = GymExercises.DefaultUnitFor((GymMeasureKind)int.Parse(cboMeasure.ActiveId ?? StringTable.GetString517()));
            }

            internal void OnUploadPhotoClick(object sender, EventArgs e)
            {
                byte[] photo = ExerciseImages.PickPhotoBytes();
                if (photo == null)
                    return;

                // Like the equipment panel, this saves the picked photo straight to the database
                // and sets HasPhoto and changed.
                GymExercises.SavePhoto(Database, item.Id, photo, StringTable.GetString1136(), DateTime.Now);
                item.HasPhoto = changed = true;
                showPicture();
            }

            /// <summary>
            /// Confirms before retiring; on OK it retires the exercise, sets changed and closes the
            /// window with a Cancel result.
            /// </summary>
            internal void OnRetireClick(object sender, EventArgs e)
            {
                using (var dialog = new MessageOkCancel(Translator.GetString(StringTable.GetString1139(), null), string.Empty,
                    string.Format(Translator.GetString(StringTable.GetString1140(), null), item.Name), StringTable.GetString6()))
                {
                    if (dialog.Run() != ResponseType.Ok)
                        return;
                }

                GymExercises.Retire(Database, item.Id);
                changed = true;
                window.Result = AxisDialogResult.Cancel;
                window.KillWindow(true);
            }
        }

        private sealed class VideoLinkHandler
        {
            public string video;
            public ExercisePhotoPanel Panel;

            /// <summary>
            /// Opens the stored video string in the system browser.
            /// </summary>
            internal void OnOpenVideoClick(object sender, EventArgs e)
            {
                ComponentHelper.OpenUrlInBrowser(video);
            }
        }

        private sealed class NoExercisePhotoHandler
        {
            public Button btnNoPhoto;
            public VideoLinkHandler Handler;

            /// <summary>
            /// Reaches the exercise panel through the video handler, deletes the stored photo,
            /// clears the flag, marks the panel changed and disables its own button.
            /// </summary>
            internal void OnDeletePhotoClick(object sender, EventArgs e)
            {
                GymExercises.DeletePhoto(Handler.Panel.Database, Handler.Panel.item.Id);
                Handler.Panel.item.HasPhoto = false;
                Handler.Panel.changed = true;
                btnNoPhoto.Sensitive = false;
                Handler.Panel.showPicture();
            }
        }

        private sealed class MainCheckFilter
        {
            public string main;
            public ExercisePhotoPanel Panel;

            /// <summary>
            /// True for keys other than the main one whose check box is active, which selects the
            /// secondary muscles. The key must exist in checks, or the lookup throws.
            /// </summary>
            internal bool IsCheckedOther(string key)
            {
                return key != main && Panel.checks[key].Active;
            }
        }

        private sealed class LockerBookingFilter
        {
            public Dictionary<long, Booking> taken;
            public Resource locker;
            public DateTime? until;
            public Button btnDate;
            public CheckButton chkUntil;
            public long lockerId;

            /// <summary>
            /// taken is keyed by resource id, so a resource is free when no booking is stored under
            /// its id.
            /// </summary>
            internal bool IsNotTaken(Resource resource)
            {
                return !taken.ContainsKey(resource.Id);
            }

            /// <summary>
            /// IsLocker compares against the locker object's id, while MatchesLockerId compares
            /// against the separate lockerId field; the two can differ when those fields are set
            /// differently.
            /// </summary>
            internal bool IsLocker(Resource resource)
            {
                return resource.Id == locker.Id;
            }

            internal void SetUntil(DateTime? date)
            {
                until = date;
            }

            /// <summary>
            /// The until date button is enabled only while its check box is active.
            /// </summary>
            internal void UpdateDateSensitivity(object sender, EventArgs e)
            {
                btnDate.Sensitive = chkUntil.Active;
            }

            internal bool MatchesLockerId(Resource resource)
            {
                return resource.Id == lockerId;
            }
        }

        private sealed class StartDateHolder
        {
            public DateTime? start;

            /// <summary>
            /// A cleared date stays null here, unlike StartDateSetter, which substitutes today.
            /// </summary>
            internal void SetStart(DateTime? date)
            {
                start = date;
            }
        }

        private sealed class AssignState
        {
            public List<Partner> chosen;
            public DateTime? start;

            internal void SetStart(DateTime? date)
            {
                start = date;
            }
        }

        private sealed class MembersLabelUpdater
        {
            public Label lblMembers;
            public AssignState Selection;

            /// <summary>
            /// Adds the chosen partners to Selection.chosen, skipping any whose Id is already
            /// there, then rewrites the label from the whole list. Cancelling returns before the
            /// label is touched.
            /// </summary>
            internal void OnChooseMembersClick(object sender, EventArgs e)
            {
                using (var dialog = new ChooseEditPartner(true, string.Empty))
                {
                    if (dialog.Run() != ResponseType.Ok)
                        return;

                    foreach (Partner selected in dialog.SelectedItems)
                    {
                        if (Selection.chosen.All(p => p.Id != selected.Id))
                            Selection.chosen.Add(selected);
                    }
                }
                lblMembers.Text = string.Join(StringTable.GetString21(), Selection.chosen.Select(SelectorCache.Instance.GetPartnerName));
            }
        }

        private sealed class CopyWeekState
        {
            public GymProgram program;
            public ComboBoxText cboFrom;
            public SpinButton ToSpin;

            /// <summary>
            /// Keeps routines whose week does not exceed the program's week count;
            /// HasExercisesInWeeks also drops routines with no exercises.
            /// </summary>
            internal bool IsWithinWeeks(GymRoutine routine)
            {
                return routine.Week <= program.Weeks;
            }

            internal bool HasExercisesInWeeks(GymRoutine routine)
            {
                return routine.Exercises.Count > 0 && routine.Week <= program.Weeks;
            }

            /// <summary>
            /// Proposes the week after the source week as the target, capped at 52. For example,
            /// from 3 gives 4, and from 52 stays 52. A non-numeric or null ActiveId leaves the spin
            /// button as it is.
            /// </summary>
            internal void OnFromChanged(object sender, EventArgs e)
            {
                if (int.TryParse(cboFrom.ActiveId, out int from))
                    ToSpin.Value = Math.Min(52, from + 1);
            }
        }

        private sealed class ActiveResourceFilter
        {
            public bool onlyStaff;

            /// <summary>
            /// Inactive resources never pass. Active staff always pass, and active rooms pass only
            /// when onlyStaff is false.
            /// </summary>
            internal bool IsActiveForBooking(Resource resource)
            {
                return resource.IsActive && (resource.Kind == ResourceKind.Staff || (!onlyStaff && resource.Kind == ResourceKind.Room));
            }
        }

        private sealed class EntryChangeBinder
        {
            public Action<string> changed;
            public Entry entry;

            /// <summary>
            /// Forwards the entry's current text to the changed delegate on each change.
            /// </summary>
            internal void OnEntryChanged(object sender, EventArgs e)
            {
                changed(entry.Text);
            }
        }

        private sealed class ClickBinder
        {
            public Action clicked;

            internal void OnClicked(object sender, EventArgs e)
            {
                clicked();
            }
        }

        private sealed class ExerciseListBuilder
        {
            public DateTime? date;
            public List<GymExerciseItem> library;
            public List<GymRoutineExercise> exercises;
            public Action rebuild;
            public Box list;
            public Dictionary<long, GymExerciseItem> known;
            public Action addExercise;

            internal void SetDate(DateTime? value)
            {
                date = value;
            }

            /// <summary>
            /// A null pick means the chooser was cancelled, and the list is left unchanged.
            /// </summary>
            internal void AddExercise()
            {
                GymExerciseItem picked = PickExercise(library);
                if (picked == null)
                    return;

                // A new routine exercise starts with the unit from GymRoutines.UnitFor for the
                // picked measure kind and default unit, 60 seconds of rest, and a single default
                // set.
                exercises.Add(new GymRoutineExercise
                {
                    ExerciseId = picked.Id,
                    Unit = GymRoutines.UnitFor(picked.MeasureKind, picked.DefaultUnit),
                    RestSec = 60,
                    Sets = new List<GymRoutineSet> { CreateDefaultSet(picked) }
                });
                rebuild();
            }

            /// <summary>
            /// Rebuilds every row from the exercises list, with a placeholder when it is empty and
            /// the add button always last. Each row receives its current index, so rows built
            /// earlier go stale after any change to the list.
            /// </summary>
            internal void RebuildList()
            {
                Styles.ClearChildren(list);
                if (exercises.Count == 0)
                    list.Append(Styles.CreateLabel(StringTable.GetString612(), Translator.GetString(StringTable.GetString1141(), null), 0.5f));

                for (int i = 0; i < exercises.Count; i++)
                    list.Append(BuildExerciseRow(exercises, i, known, rebuild));

                Button btnAdd = CreateIconButton(Translator.GetString(StringTable.GetString827(), null), StringTable.GetString60(), StringTable.GetString1142());
                // The add button calls the addExercise delegate rather than AddExercise directly,
                // so whoever builds this object decides what adding does.
                btnAdd.Clicked += OnAddExerciseClick;
                list.Append(btnAdd);
            }

            internal void OnAddExerciseClick(object sender, EventArgs e)
            {
                addExercise();
            }
        }

        /// <summary>
        /// Edits one routine exercise. index is its position when the row was built, so every
        /// reordering or removal calls rebuild to hand out fresh indexes.
        /// </summary>
        private sealed class RoutineExerciseRow
        {
            public GymRoutineExercise exercise;
            public SpinButton spbGroup;
            public Action rebuild;
            public List<GymRoutineExercise> exercises;
            public int index;
            public Entry txtSetup;
            public ComboBoxText cboUnit;
            public SpinButton spbRest;
            public Entry txtExerciseNote;

            /// <summary>
            /// Stores the new group number, then defers the rebuild to an idle callback so the spin
            /// button that raised this signal is not destroyed while its handler is still running.
            /// </summary>
            internal void OnGroupChanged(object sender, EventArgs e)
            {
                exercise.GroupNo = spbGroup.ValueAsInt;
                GLib.Idle.Add(RebuildIdle);
            }

            /// <summary>
            /// Returning false removes the idle source, so the rebuild runs only once.
            /// </summary>
            internal bool RebuildIdle()
            {
                rebuild();
                return false;
            }

            /// <summary>
            /// Joins this exercise to the group of the exercise above it, so index must be at least
            /// 1. If that exercise has no group (0 or below), it first gets one more than the
            /// largest value SelectorCache returns over all exercises. For example, with values 0,
            /// 2 and 0, the previous exercise becomes group 3.
            /// </summary>
            internal void AssignGroup()
            {
                GymRoutineExercise previous = exercises[index - 1];
                if (previous.GroupNo <= 0)
                    previous.GroupNo = exercises.Select(SelectorCache.Instance.GetRoutineGroupNo).DefaultIfEmpty(0).Max() + 1;

                exercise.GroupNo = previous.GroupNo;
                rebuild();
            }

            internal void MoveUp()
            {
                if (index == 0)
                    return;

                // Remove-then-insert at index - 1 swaps with the row above. For example, [A, B, C]
                // with index 2 becomes [A, C, B].
                exercises.RemoveAt(index);
                exercises.Insert(index - 1, exercise);
                rebuild();
            }

            internal void MoveDown()
            {
                // Does nothing on the last row.
                if (index >= exercises.Count - 1)
                    return;

                // After removal the list is one shorter, so inserting at index + 1 places the
                // exercise just after its former neighbour. For example, [A, B, C] with index 0
                // becomes [B, A, C].
                exercises.RemoveAt(index);
                exercises.Insert(index + 1, exercise);
                rebuild();
            }

            internal void RemoveExercise()
            {
                exercises.RemoveAt(index);
                rebuild();
            }

            /// <summary>
            /// The text, unit, rest and note handlers write straight into the exercise without
            /// rebuilding, so typing keeps focus in the widget.
            /// </summary>
            internal void OnSetupChanged(object sender, EventArgs e)
            {
                exercise.Setup = txtSetup.Text;
            }

            internal void OnUnitChanged(object sender, EventArgs e)
            {
                exercise.Unit = cboUnit.ActiveId;
            }

            internal void OnRestChanged(object sender, EventArgs e)
            {
                exercise.RestSec = spbRest.ValueAsInt;
            }

            internal void OnNoteChanged(object sender, EventArgs e)
            {
                exercise.Note = txtExerciseNote.Text;
            }
        }

        private sealed class NewSetAdder
        {
            public Action rebuild;
            public GymRoutineExercise exercise;

            internal bool RebuildIdle()
            {
                rebuild();
                return false;
            }

            /// <summary>
            /// A new set copies the last set's kind, weight, reps, duration and distance, except
            /// that a warmup becomes a normal set. With no sets yet, it starts at 12 reps with
            /// nothing else filled in.
            /// </summary>
            internal void OnAddSetClick(object sender, EventArgs e)
            {
                GymRoutineSet last = exercise.Sets.LastOrDefault();
                GymRoutineSet next;
                if (last != null)
                {
                    next = new GymRoutineSet
                    {
                        Kind = last.Kind == GymSetKind.Warmup ? GymSetKind.Normal : last.Kind,
                        Weight = last.Weight,
                        RepsMin = last.RepsMin,
                        RepsMax = last.RepsMax,
                        DurationSec = last.DurationSec,
                        DistanceM = last.DistanceM
                    };
                }
                else
                {
                    next = new GymRoutineSet { RepsMin = 12, RepsMax = 12 };
                }
                exercise.Sets.Add(next);
                rebuild();
            }
        }

        private sealed class SetRowEditor
        {
            public GymRoutineSet set;
            public ComboBoxText cboKind;
            public int Position;
            public NewSetAdder Owner;

            /// <summary>
            /// When no kind is active, a fixed table string is parsed instead of ActiveId. The
            /// rebuild is deferred to idle so the combo is not destroyed during its own signal.
            /// </summary>
            internal void OnKindChanged(object sender, EventArgs e)
            {
                set.Kind = (GymSetKind)int.Parse(cboKind.ActiveId ?? StringTable.GetString1143());
                GLib.Idle.Add(Owner.RebuildIdle);
            }

            internal void OnWeightChanged(string text)
            {
                set.Weight = ParseNullableDouble(text);
            }

            /// <summary>
            /// The check runs before RepsMin is overwritten. A single rep count, where max is unset
            /// or equal to min, keeps max in step; a real range keeps its max. For example, min =
            /// max = 10 and typing 12 gives 12 to 12, while a range of 8 to 12 with 10 typed gives
            /// 10 to 12.
            /// </summary>
            internal void OnRepsChanged(string text)
            {
                int? reps = ParseNullableInt(text);
                if (!set.RepsMax.HasValue || set.RepsMax == set.RepsMin)
                    set.RepsMax = reps;
                set.RepsMin = reps;
            }

            internal void OnRepsMaxChanged(string text)
            {
                // Clearing the max field falls back to RepsMin, so an empty max collapses the
                // range to a single count.
                set.RepsMax = ParseNullableInt(text) ?? set.RepsMin;
            }

            internal void OnDurationChanged(string text)
            {
                set.DurationSec = ParseNullableInt(text);
            }

            internal void OnDistanceChanged(string text)
            {
                set.DistanceM = ParseNullableDouble(text);
            }

            /// <summary>
            /// Removes the set at the position this row was built for, then rebuilds so the
            /// remaining rows get fresh positions.
            /// </summary>
            internal void RemoveSet()
            {
                Owner.exercise.Sets.RemoveAt(Position);
                Owner.rebuild();
            }
        }

        private sealed partial class ExerciseLibraryPicker
        {
            public Box list;
            public Entry txtSearch;
            public List<GymExerciseItem> library;
            public GymExerciseItem picked;
            public AxisWindow window;
            public Action fill;
        }
    }
}
