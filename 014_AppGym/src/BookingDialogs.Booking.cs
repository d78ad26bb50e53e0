/*
 * Builds the modal GTK dialogs for the gym screens: editing a booking draft, asking for an amount
 * and payment type, starting a membership, selling a visit pass, adding a room and editing a
 * weekly class slot. The file also holds the helpers these dialogs share for labeled rows, button
 * styling, the confirm/cancel window, date buttons and item combos, plus the public web address
 * helpers. Each dialog puts its fields in a vertical box and runs the window from
 * CreateDialogWindow. Most values are read back only after the result is OK, by parsing each
 * combo's text ActiveId as a long id. Closures over local variables (the draft, a picked date, the
 * extra combo list) carry state between widget callbacks and that final read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Gtk;
using App.Strings;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Gym
{
    public static partial class BookingDialogs
    {
        /// <summary>
        /// Returns false on cancel and true after copying service, resources, start minute and note
        /// into draft. Partner and date are written into draft from their callbacks when picked, so
        /// those two changes remain in draft even when the dialog is cancelled.
        /// </summary>
        static bool EditBooking(Booking edit, BookingDraft draft, List<BookableService> services)
        {
            Box col = new Box(Orientation.Vertical, 10);
            Button btnPartner = new Button()
            {
                Hexpand = true,
                Name = "reservPartner",
            };
            // Sets the button text from draft.PartnerId. A positive id missing from the partner
            // cache shows the generic member word instead of a name.
            Action showPartner = delegate()
            {
                if (draft.PartnerId > 0L)
                {
                    Partner partner = Partner.Cache.GetById(draft.PartnerId);
                    btnPartner.Label = partner != null ? partner.Name : Translator.GetString(StringTable.MemberWord());
                }
                else
                {
                    btnPartner.Label = Translator.GetString(StringTable.PickMember());
                }
            };
            // Called once here so the button shows the current partner before any click. The click
            // handler calls it again after a new pick.
            showPartner();
            btnPartner.Clicked += delegate(object sender, EventArgs e)
            {
                Partner partner = PickMember();
                // A null pick leaves draft.PartnerId and the label unchanged.
                if (partner != null)
                {
                    draft.PartnerId = partner.Id;
                    showPartner();
                }
            };
            col.Append(LabeledField(MemberDisplay.MemberWord, btnPartner));

            ComboBoxText cmbService = new ComboBoxText()
            {
                Hexpand = true,
                Name = "reservService",
            };
            // Each combo id is the service id in invariant culture, so the read after OK and
            // fillResources can parse it back to a long.
            foreach (BookableService s in services)
            {
                Item serviceItem = Item.Cache.GetById(s.ItemId);
                cmbService.Append(
                    s.Id.ToString(CultureInfo.InvariantCulture),
                    string.Format("{0} · {1} · {2}", serviceItem.Name, string.Format(Translator.GetString(StringTable.GetString196()), s.DurationMinutes), Currency.ToString(serviceItem.RetailPrice)));
            }
            // A draft service id with no matching row leaves the combo with no active row, and the
            // next check then selects the first service.
            cmbService.ActiveId = draft.ServiceId.ToString(CultureInfo.InvariantCulture);
            if (cmbService.Active < 0)
            {
                cmbService.Active = 0;
            }
            col.Append(LabeledField(Translator.GetString(StringTable.ReservationService()), cmbService));

            ComboBoxText cmbResource = new ComboBoxText()
            {
                Hexpand = true,
                Name = "reservResource",
            };
            col.Append(LabeledField(MemberDisplay.StaffOrRoom, cmbResource));
            // This resource list is shared by the primary combo and every extra-resource row, so
            // row indexes line up with its order.
            List<Resource> agenda = GetResources(false);
            Box extraRows = new Box(Orientation.Vertical, 10);
            col.Append(extraRows);
            List<ComboBoxText> extraCombos = new List<ComboBoxText>();

            // Adds one extra-resource row and records its combo in extraCombos. The final read and
            // fillResources walk extraCombos, so a row that is on screen but not in the list would
            // be ignored. A preset of 0 matches no resource, so the new row starts with nothing
            // chosen.
            Action<long> addExtra = delegate(long presetId)
            {
                ComboBoxText extraCombo = new ComboBoxText()
                {
                    Hexpand = true,
                    Name = "reservExtra",
                };
                for (int i = 0; i < agenda.Count; i++)
                {
                    extraCombo.Append(agenda[i].Id.ToString(), agenda[i].Name);
                    if (agenda[i].Id == presetId)
                    {
                        extraCombo.Active = i;
                    }
                }
                Box row = LabeledField(MemberDisplay.AlsoStaffOrRoom, extraCombo);
                Button btnRemove = new Button()
                {
                    Label = Translator.GetString(StringTable.RemoveRow()),
                    Name = "reservExtraRemove",
                    Halign = Align.Start,
                };
                ApplyButtonTheme(btnRemove);
                // The remove handler drops the combo from the list and the row from the box, so a
                // removed row adds nothing to draft.ExtraResourceIds.
                btnRemove.Clicked += delegate(object sender, EventArgs e)
                {
                    extraCombos.Remove(extraCombo);
                    extraRows.Remove(row);
                };
                row.Append(btnRemove);
                extraRows.Append(row);
                extraCombos.Add(extraCombo);
            };
            // Rebuilds one row per extra resource already stored on the draft.
            foreach (long preset in draft.ExtraResourceIds)
            {
                addExtra(preset);
            }
            Button btnAddExtra = new Button()
            {
                Label = MemberDisplay.AddStaffOrRoom,
                Name = "reservExtraAdd",
                Halign = Align.Start,
            };
            ApplyButtonTheme(btnAddExtra);
            // A second resource is only possible when there are at least two, so the add button
            // stays disabled with one or none.
            btnAddExtra.Sensitive = agenda.Count > 1;
            btnAddExtra.Clicked += delegate(object sender, EventArgs e)
            {
                addExtra(0L);
            };
            col.Append(btnAddExtra);

            // Rebuilds the primary resource combo and strips the primary resource from every extra
            // combo. It runs once at setup and again on each service change, keeping the current
            // primary choice when one can be parsed.
            Action fillResources = delegate()
            {
                // A failed parse falls back to the draft's resource; when that is 0 too, the
                // service default below applies, so an empty combo with no stored resource behaves
                // like "no choice yet".
                long currentId;
                if (!long.TryParse(cmbResource.ActiveId, out currentId))
                {
                    currentId = draft.ResourceId;
                }
                cmbResource.RemoveAll();
                long effectiveId = currentId;
                // With no usable current resource, the choice falls back to the picked service's
                // resource, then to the first service's resource, then to the draft value. For
                // example, with no stored resource and a picked service whose ResourceId is 3, the
                // resource with id 3 is selected.
                if (currentId <= 0L)
                {
                    BookableService pickedNow = null;
                    long nowItemId;
                    if (long.TryParse(cmbService.ActiveId, out nowItemId)
                        && (pickedNow = services.FirstOrDefault(delegate(BookableService x)
                        {
                            return x.Id == nowItemId;
                        })) != null)
                    {
                        effectiveId = pickedNow.ResourceId;
                    }
                    else if (services.Count > 0)
                    {
                        effectiveId = services[0].ResourceId;
                    }
                    else
                    {
                        effectiveId = draft.ResourceId;
                    }
                }
                // An effective id not found in the resource list leaves index 0, the first
                // resource.
                int active = 0;
                for (int i = 0; i < agenda.Count; i++)
                {
                    cmbResource.Append(agenda[i].Id.ToString(), agenda[i].Name);
                    if (agenda[i].Id == effectiveId)
                    {
                        active = i;
                    }
                }
                cmbResource.Active = active;
                HashSet<long> primaryIds = new HashSet<long>();
                primaryIds.Add(agenda[active].Id);
                // Each extra combo keeps its earlier choice when that resource is still offered. A
                // failed parse leaves currentExtraId at 0, which matches no resource.
                foreach (ComboBoxText extraCombo in extraCombos)
                {
                    long currentExtraId;
                    long.TryParse(extraCombo.ActiveId, out currentExtraId);
                    extraCombo.RemoveAll();
                    int activeExtra = -1;
                    int appended = 0;
                    for (int i = 0; i < agenda.Count; i++)
                    {
                        if (primaryIds.Contains(agenda[i].Id))
                        {
                            continue;
                        }
                        extraCombo.Append(agenda[i].Id.ToString(), agenda[i].Name);
                        if (agenda[i].Id == currentExtraId)
                        {
                            activeExtra = appended;
                        }
                        appended++;
                    }
                    // When the earlier extra choice was the primary, which is now excluded, the
                    // first resource that is neither the old choice nor the primary is picked. For
                    // example, resources 1, 2, 3 with primary 1 and an extra that held 1 end with
                    // that extra on 2. An extra that held nothing stays empty.
                    if (activeExtra >= 0)
                    {
                        extraCombo.Active = activeExtra;
                    }
                    else if (currentExtraId > 0L)
                    {
                        for (int i = 0; i < agenda.Count; i++)
                        {
                            if (agenda[i].Id != currentExtraId && !primaryIds.Contains(agenda[i].Id))
                            {
                                extraCombo.ActiveId = agenda[i].Id.ToString();
                                break;
                            }
                        }
                    }
                }
                btnAddExtra.Sensitive = agenda.Count > 1;
            };
            fillResources();
            // Only a service change triggers the rebuild. Picking another primary resource does
            // not refilter the extras, and the filter applied after OK removes any extra equal to
            // the primary.
            cmbService.Changed += delegate(object sender, EventArgs e)
            {
                fillResources();
            };

            col.Append(LabeledField(Translator.GetString(StringTable.Date()), CreateDatePickerButton(draft.Date, delegate(DateTime? date)
                {
                    // The date button calls back only with a chosen value, so reading date.Value
                    // here does not throw.
                    draft.Date = date.Value;
                })));

            // Offers start times every 15 minutes from AgendaFirstMinute up to and including
            // AgendaLastMinute, shown as clock times.
            List<int> starts = new List<int>();
            for (int m = AgendaFirstMinute; m <= AgendaLastMinute; m += 15)
            {
                starts.Add(m);
            }
            ComboBoxText cmbStart = CreateNumberCombo(StringTable.ReservationStart(), starts, draft.Minutes, delegate(int m)
            {
                return Clock(m);
            });
            col.Append(LabeledField(Translator.GetString(StringTable.StartTime()), cmbStart));

            Entry entNote = new Entry()
            {
                Hexpand = true,
                MaxLength = 1000,
                Name = "reservNote",
                Text = draft.Note ?? string.Empty,
            };
            col.Append(LabeledField(Translator.GetString(StringTable.LblNote()), entNote));
            AxisKeyboard.Attach(entNote, 1, true, true);

            // The heading tells a new booking (edit is null) apart from a change to an existing
            // one. Nothing below runs unless the user confirms.
            AxisDialogResult result = CreateDialogWindow(col, "reservReserv", edit == null ? Translator.GetString(StringTable.GetString61()) : Translator.GetString(StringTable.EditReservation())).Run();
            if (result != AxisDialogResult.OK)
            {
                return false;
            }

            long pickedItem, pickedResource;
            // An unparsable combo id is stored as 0 rather than left at the old value.
            draft.ServiceId = long.TryParse(cmbService.ActiveId, out pickedItem) ? pickedItem : 0L;
            draft.ResourceId = long.TryParse(cmbResource.ActiveId, out pickedResource) ? pickedResource : 0L;
            // Drops empty rows and any extra equal to the primary resource, then removes
            // duplicates. For example, extras 2, 1, 2 and an empty row with primary 1 give just 2.
            draft.ExtraResourceIds = extraCombos
                .Select(delegate(ComboBoxText x)
                {
                    long extraId;
                    return long.TryParse(x.ActiveId, out extraId) ? extraId : 0L;
                })
                .Where(delegate(long extraId)
                {
                    return extraId > 0L && extraId != draft.ResourceId;
                })
                .Distinct()
                .ToList();
            draft.Minutes = ReadComboInt(cmbStart, draft.Minutes);
            draft.Note = entNote.Text.Trim();
            return true;
        }

        /// <summary>
        /// Both out values are zeroed first so they are defined on every return path. price is set
        /// before the payment type is checked, so a false return caused by a missing payment type
        /// still carries the entered price.
        /// </summary>
        public static bool PromptAmount(string prompt, string info, double current, bool makePayment, out double price, out long paymentTypeId)
        {
            price = 0d;
            paymentTypeId = 0L;
            Box col = new Box(Orientation.Vertical, 10);
            if (!string.IsNullOrEmpty(info))
            {
                Label lblInfo = new Label(info)
                {
                    Xalign = 0f,
                    Wrap = true,
                };
                lblInfo.AddCssClass("axis-spa-block");
                col.Append(lblInfo);
            }
            Entry entPrice = new Entry()
            {
                Hexpand = true,
                MaxLength = 20,
                Name = "spaPayPrice",
                Text = current > 0d ? Currency.ToEditString(current) : string.Empty,
            };
            col.Append(LabeledField(Translator.GetString(StringTable.CollectPaymentLbl()), entPrice));
            AxisKeyboard.Attach(entPrice, 1, true, true);

            ComboBoxText cmbPlanPayment = new ComboBoxText()
            {
                Hexpand = true,
                Name = "spaPayMethod",
            };
            // The payment combo is filled and shown only when a payment is being made. It lists
            // non-credit types, preselects the one marked default and otherwise the first.
            if (makePayment)
            {
                List<PaymentType> allPlanPayments = PaymentType.GetAll().Where(delegate(PaymentType x)
                {
                    return !x.IsCredit;
                }).ToList();
                foreach (PaymentType pt in allPlanPayments)
                {
                    cmbPlanPayment.Append(pt.Id.ToString(CultureInfo.InvariantCulture), pt.Name);
                }
                PaymentType defaultPayment = allPlanPayments.FirstOrDefault(delegate(PaymentType x)
                {
                    return x.IsDefault;
                });
                if (defaultPayment != null)
                {
                    cmbPlanPayment.ActiveId = defaultPayment.Id.ToString(CultureInfo.InvariantCulture);
                }
                if (cmbPlanPayment.Active < 0)
                {
                    cmbPlanPayment.Active = 0;
                }
                col.Append(LabeledField(Translator.GetString(StringTable.PaymentTypeLabel()), cmbPlanPayment));
            }

            AxisDialogResult result = CreateDialogWindow(col, "spaPayDialog", prompt).Run();
            if (result != AxisDialogResult.OK)
            {
                return false;
            }

            double value;
            // The text is parsed as an expression at retail price type. Unparsable, zero or
            // negative amounts show an error and end the dialog with false.
            if (!Currency.TryParseExpression(entPrice.Text.Trim(), out value, PriceType.Retail) || value <= 0d)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.BillingPriceInvalid()), ErrorSeverity.Low);
                return false;
            }
            price = value;

            if (makePayment)
            {
                long payment;
                // A missing or non-positive payment type returns false without a message.
                if (!long.TryParse(cmbPlanPayment.ActiveId, out payment) || payment <= 0L)
                {
                    return false;
                }
                paymentTypeId = payment;
            }
            return true;
        }

        /// <summary>
        /// Loads the items matching the gym plan criterion, sorted by name. The criterion
        /// expression is compiled again on every call.
        /// </summary>
        public static List<Item> LoadSellableItems()
        {
            return Item.GetAll(null, false, false, true, false).Where(CommonCriteria.GymPlanItem.Compile()).OrderBy(delegate(Item x)
            {
                return x.Name;
            }).ToList();
        }

        /// <summary>
        /// Each row's id is the item id and its text is the name plus retail price. A null
        /// preselect, or one not in the list, selects the first item.
        /// </summary>
        public static ComboBoxText CreateItemCombo(List<Item> items, long? preselect)
        {
            ComboBoxText combo = new ComboBoxText()
            {
                Hexpand = true,
            };
            int active = 0;
            for (int i = 0; i < items.Count; i++)
            {
                combo.Append(items[i].Id.ToString(), string.Format(StringTable.NameAndAmount(), items[i].Name, Currency.ToString(items[i].RetailPrice)));
                if (preselect.HasValue && items[i].Id == preselect.Value)
                {
                    active = i;
                }
            }
            combo.Active = active;
            return combo;
        }

        /// <summary>
        /// Returns -1 when no row is active or the id does not parse, and callers treat any value
        /// of zero or less as no selection.
        /// </summary>
        public static long ReadSelectedId(ComboBoxText combo)
        {
            long itemId;
            if (!long.TryParse(combo.ActiveId, out itemId))
            {
                return -1L;
            }
            return itemId;
        }

        /// <summary>
        /// Stacks a left-aligned caption over the field. The exact type comparison themes plain
        /// Buttons only, so subclasses of Button keep their default look.
        /// </summary>
        public static Box LabeledField(string label, Widget field)
        {
            Box row = new Box(Orientation.Vertical, 4);
            Label lbl = new Label(label)
            {
                Xalign = 0f,
            };
            lbl.AddCssClass("axis-amt-lbl");
            row.Append(lbl);
            if (field.GetType() == typeof(Button))
            {
                ApplyButtonTheme((Button)field);
            }
            row.Append(AxisLayout.Field(field, AxisSurface.Panel));
            return row;
        }

        /// <summary>
        /// Uses the palette of the current theme when it is the web theme, and the dark palette
        /// otherwise. Background, text and border colors and the padding are set for the normal
        /// state.
        /// </summary>
        public static void ApplyButtonTheme(Button b)
        {
            AxisWebPalette palette;
            AxisThemeAxisWeb web = AxisTheme.DefaultTheme as AxisThemeAxisWeb;
            palette = web != null ? web.Palette : AxisWebPalette.Dark;
            CssHelper.SetCss(b, StateType.Normal, "background", CssHelper.ToCss(AxisWebPalette.ToGdk(palette.TicketField)));
            CssHelper.SetCss(b, StateType.Normal, "border-radius", "4px");
            CssHelper.SetCss(b, StateType.Normal, "color", CssHelper.ToCss(AxisWebPalette.ToGdk(palette.TicketInk)));
            CssHelper.SetCss(b, StateType.Normal, "padding", "0px 8px 0px 8px");
            CssHelper.SetCss(b, StateType.Normal, "border", CssHelper.ToCss(AxisWebPalette.ToGdk(palette.ChromeButton)));
        }

        /// <summary>
        /// The width is the screen width minus 40, capped at 720. A 640-pixel screen gives 600, and
        /// a 1920-pixel screen gives 720. The window's two buttons are relabeled as confirm and
        /// cancel with fixed sizes.
        /// </summary>
        public static AxisWindow CreateDialogWindow(Box content, string name, string heading)
        {
            int width = Math.Min(ScreenInfo.Width - 40, 720);
            AxisWindow dlg = new AxisWindow(content, name, WindowType.Toplevel, false, width, -1)
            {
                Heading = heading,
            };
            dlg.OptionsButton.Label = Translator.GetString(StringTable.Confirm());
            dlg.OptionsButton.SetSizeRequest(200, 56);
            dlg.HideButton.Label = Translator.GetString(StringTable.Cancel());
            dlg.HideButton.SetSizeRequest(180, 56);
            return dlg;
        }

        /// <summary>
        /// The captured value is updated on each pick, so the next click opens the picker on the
        /// last chosen date. A cancelled picker returns no value and changes nothing. changed is
        /// optional and is called only with a value.
        /// </summary>
        public static Button CreateDatePickerButton(DateTime? value, Action<DateTime?> changed)
        {
            Button button = new Button()
            {
                Hexpand = true,
            };
            Action refresh = delegate()
            {
                button.Label = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern) : Translator.GetString(StringTable.PickDateHint());
            };
            refresh();
            button.Clicked += delegate(object sender, EventArgs e)
            {
                DateTime? chosen = RickDatePicker.ShowPicker(((Widget)sender).Toplevel, value);
                if (chosen.HasValue)
                {
                    value = chosen.Value;
                    refresh();
                    if (changed != null)
                    {
                        changed(value);
                    }
                }
            };
            return button;
        }

        /// <summary>
        /// Returns null on denied access, a null partner, an empty catalog, cancel or no item
        /// selected. Otherwise it saves a new active membership and returns it.
        /// </summary>
        public static Membership PromptNewMembership(Partner partner)
        {
            if (GymAccessRestrictions.IsDenied(StringTable.GetString10()))
            {
                return null;
            }
            if (partner == null)
            {
                return null;
            }
            List<Item> catalog = LoadSellableItems();
            if (catalog.Count == 0)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.MembershipNoItems()), ErrorSeverity.Low);
                return null;
            }
            Box col = new Box(Orientation.Vertical, 10);
            Label lblName = new Label(partner.Name)
            {
                Xalign = 0f,
            };
            lblName.AddCssClass("axis-spa-block");
            col.Append(lblName);
            ComboBoxText cmbItem = CreateItemCombo(catalog, null);
            col.Append(LabeledField(MemberDisplay.MembershipItem, cmbItem));
            ComboBoxText cmbPeriodicity = new ComboBoxText()
            {
                Hexpand = true,
            };
            // Combo ids are the periodicity enum values as integers, and they are parsed back to
            // the enum after OK. Monthly is preselected.
            foreach (MembershipPeriodicity p in new MembershipPeriodicity[] { MembershipPeriodicity.Monthly, MembershipPeriodicity.Quarterly, MembershipPeriodicity.HalfYear, MembershipPeriodicity.Yearly })
            {
                cmbPeriodicity.Append(((int)p).ToString(), MemberDisplay.GetPeriodicityLabel(p));
            }
            cmbPeriodicity.Active = 0;
            col.Append(LabeledField(Translator.GetString(StringTable.Periodicity()), cmbPeriodicity));
            // Updated by the date button callback and read when the membership is built.
            DateTime start = DateTime.Today;
            col.Append(LabeledField(Translator.GetString(StringTable.StartDate()), CreateDatePickerButton(start, delegate(DateTime? date)
                {
                    start = date.Value;
                })));
            CheckButton chkCharge = new CheckButton()
            {
                Label = MemberDisplay.ChargeFirstFee,
                Active = true,
            };
            col.Append(chkCharge);
            Entry entNote = new Entry()
            {
                Hexpand = true,
                MaxLength = 1000,
            };
            col.Append(LabeledField(Translator.GetString(StringTable.LblNote()), entNote));
            AxisKeyboard.Attach(entNote, 1, true, true);
            if (CreateDialogWindow(col, "spaMembership", MemberDisplay.NewMembership).Run() != AxisDialogResult.OK)
            {
                return null;
            }

            long itemId = ReadSelectedId(cmbItem);
            if (itemId <= 0L)
            {
                return null;
            }
            // PaidThrough is set one day before StartDate. For example, a start on the 10th gives
            // paid-through on the 9th.
            Membership membership = new Membership()
            {
                PartnerId = partner.Id,
                ItemId = itemId,
                Periodicity = (MembershipPeriodicity)int.Parse(cmbPeriodicity.ActiveId),
                StartDate = start,
                PaidThrough = start.AddDays(-1d),
                Status = MembershipStatus.Active,
                Note = entNote.Text.Trim(),
                UserId = BusinessDomain.LoggedUser.Id,
                CreatedAt = DateTime.Now,
            };
            // The membership is saved before any charge, so it exists even when the fee box is
            // unchecked.
            membership.CommitChanges();
            if (chkCharge.Active)
            {
                // The renewal flow receives today's status for the partner, with its membership
                // replaced by the one just created.
                MemberStatus st = GymService.GetStatus(partner, DateTime.Today);
                st.Membership = membership;
                CheckInFlows.RenewMembership(st);
            }
            return membership;
        }

        /// <summary>
        /// Returns false on denied access, a null partner, an empty catalog, cancel or no item.
        /// Otherwise it returns the result of the pass sale.
        /// </summary>
        public static bool PromptPassPurchase(Partner partner)
        {
            if (GymAccessRestrictions.IsDenied(StringTable.GetString10()))
            {
                return false;
            }
            if (partner == null)
            {
                return false;
            }
            List<Item> catalog = LoadSellableItems();
            if (catalog.Count == 0)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.VisitNoItems()), ErrorSeverity.Low);
                return false;
            }
            Box col = new Box(Orientation.Vertical, 10);
            Label lblName = new Label(partner.Name)
            {
                Xalign = 0f,
            };
            lblName.AddCssClass("axis-spa-block");
            col.Append(lblName);
            ComboBoxText cmbItem = CreateItemCombo(catalog, null);
            col.Append(LabeledField(Translator.GetString(StringTable.VisitChargeItem()), cmbItem));
            // The visit count ranges from 1 to 500 in steps of 1, starting at 10.
            SpinButton spCount = new SpinButton(1d, 500d, 1d)
            {
                Value = 10d,
                Hexpand = true,
            };
            col.Append(LabeledField(Translator.GetString(StringTable.VisitPackCount()), spCount));
            CheckButton chkExpires = new CheckButton()
            {
                Label = Translator.GetString(StringTable.VisitPackValidUntil()),
                Active = false,
            };
            col.Append(chkExpires);
            // Defaults to three months from today. The date button stays disabled until the expiry
            // box is checked.
            DateTime? expires = DateTime.Today.AddMonths(3);
            Button btnDate = CreateDatePickerButton(expires, delegate(DateTime? date)
            {
                expires = date.Value;
            });
            btnDate.Sensitive = false;
            chkExpires.Toggled += delegate(object sender, EventArgs e)
            {
                btnDate.Sensitive = chkExpires.Active;
            };
            col.Append(LabeledField(Translator.GetString(StringTable.ExpiresOn()), btnDate));

            if (CreateDialogWindow(col, "spaVisits", Translator.GetString(StringTable.LogVisit())).Run() != AxisDialogResult.OK)
            {
                return false;
            }

            long itemId = ReadSelectedId(cmbItem);
            if (itemId <= 0L)
            {
                return false;
            }
            // The expiry goes to the sale only when the box is checked. Otherwise null is passed,
            // even if a date was picked earlier.
            return CheckInFlows.SellPass(partner, itemId, spCount.ValueAsInt, chkExpires.Active ? expires : null);
        }

        /// <summary>
        /// Active resources only, ordered by Ordinal and then by name.
        /// </summary>
        public static List<Resource> LoadSchedulableResources()
        {
            return Resource.GetAll().Where(CommonCriteria.IsActiveResource.Compile()).OrderBy(delegate(Resource x)
            {
                return x.Ordinal;
            }).ThenBy(delegate(Resource x)
            {
                return x.Name;
            }).ToList();
        }

        /// <summary>
        /// Returns null on denied access, cancel or a blank name. Otherwise it saves a new active
        /// room and returns it.
        /// </summary>
        public static Resource PromptNewResource()
        {
            if (GymAccessRestrictions.IsDenied(StringTable.GetString217()))
            {
                return null;
            }
            Box col = new Box(Orientation.Vertical, 10);
            Entry entName = new Entry()
            {
                Hexpand = true,
                MaxLength = 255,
                Name = "resourceName",
            };
            col.Append(LabeledField(Translator.GetString(StringTable.ResourceName()), entName));
            AxisKeyboard.Attach(entName, 1, true, true);
            // Capacity ranges from 1 to 500, starting at 20.
            SpinButton spCapacity = new SpinButton(1d, 500d, 1d)
            {
                Value = 20d,
                Hexpand = true,
                Name = "resourceCapacity",
            };
            col.Append(LabeledField(Translator.GetString(StringTable.ResourceCapacity()), spCapacity));

            if (CreateDialogWindow(col, "resource", Translator.GetString(StringTable.GetString184())).Run() != AxisDialogResult.OK)
            {
                return null;
            }
            string name = entName.Text.Trim();
            if (name.Length == 0)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.ResourceNameMissing()), ErrorSeverity.Low);
                return null;
            }

            // Loads every resource, active or not, both to build a unique code and to set Ordinal
            // to the current count so the new room sorts after the existing ones.
            List<Resource> all = Resource.GetAll().ToList();
            Resource resource = new Resource()
            {
                Code = NewResourceCode(all),
                Name = name,
                Kind = ResourceKind.Room,
                Capacity = spCapacity.ValueAsInt,
                Ordinal = all.Count,
                IsActive = true,
            };
            resource.CommitChanges();
            return resource;
        }

        /// <summary>
        /// Tries codes counting up from the resource count plus one, comparing without regard to
        /// case, until one is unused. For example, three resources coded ROOM-1, ROOM-4 and ROOM-2
        /// start at ROOM-4, which is taken, and return ROOM-5.
        /// </summary>
        static string NewResourceCode(List<Resource> all)
        {
            HashSet<string> used = new HashSet<string>(all.Select(delegate(Resource x)
            {
                return x.Code;
            }), StringComparer.OrdinalIgnoreCase);
            int n = all.Count + 1;
            while (true)
            {
                string code = string.Format("ROOM-{0}", n);
                if (!used.Contains(code))
                {
                    return code;
                }
                n++;
            }
        }

        /// <summary>
        /// Edits edit in place and saves it. An Id of zero or less counts as a new class. Returns
        /// false on denied access, a null argument, no rooms, no items, cancel or a missing room or
        /// item.
        /// </summary>
        public static bool EditClassSchedule(ClassSchedule edit)
        {
            if (GymAccessRestrictions.IsDenied(StringTable.GetString217()))
            {
                return false;
            }
            if (edit == null)
            {
                return false;
            }
            List<Resource> rooms = LoadSchedulableResources();
            if (rooms.Count == 0)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.ClassNoRooms()), ErrorSeverity.Low);
                return false;
            }
            List<Item> catalog = LoadSellableItems();
            if (catalog.Count == 0)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.ClassNoItems()), ErrorSeverity.Low);
                return false;
            }
            bool creating = edit.Id <= 0L;

            Box col = new Box(Orientation.Vertical, 10);
            ComboBoxText cmbRoom = new ComboBoxText()
            {
                Hexpand = true,
                Name = "classRoom",
            };
            // A room not found in the list falls back to the first room.
            int classRoomActive = 0;
            for (int i = 0; i < rooms.Count; i++)
            {
                cmbRoom.Append(rooms[i].Id.ToString(), string.Format(StringTable.NameAndAmount(), rooms[i].Name, string.Format(Translator.GetString(StringTable.ClassRoomCapacity()), rooms[i].Capacity)));
                if (rooms[i].Id == edit.ResourceId)
                {
                    classRoomActive = i;
                }
            }
            cmbRoom.Active = classRoomActive;
            col.Append(LabeledField(Translator.GetString(StringTable.ClassRoomLabel()), cmbRoom));
            // A new class starts on the first item. An existing class preselects its current item.
            ComboBoxText cmbClassItem = CreateItemCombo(catalog, creating ? null : new long?(edit.ItemId));
            cmbClassItem.Name = "classItem";
            col.Append(LabeledField(Translator.GetString(StringTable.ClassItemLabel()), cmbClassItem));
            ComboBoxText cmbClassDay = new ComboBoxText()
            {
                Hexpand = true,
                Name = "classDay",
            };
            // Combo ids are the day numbers 1 to 7. The active index is DayOfWeek minus one,
            // clamped to 0 through 6, so 0 selects the first day and 9 selects the last.
            for (int day = 1; day <= 7; day++)
            {
                cmbClassDay.Append(day.ToString(), MemberDisplay.GetDayName(day));
            }
            cmbClassDay.Active = Math.Max(0, Math.Min(6, edit.DayOfWeek - 1));
            col.Append(LabeledField(Translator.GetString(StringTable.DayOfWeek()), cmbClassDay));
            Box timeRow = new Box(Orientation.Horizontal, 6);
            // StartMinutes is split into hours and minutes. For example, 570 shows as 9 and 30,
            // and after OK it is rebuilt as 9 * 60 + 30.
            SpinButton spHour = new SpinButton(0d, 23d, 1d)
            {
                Value = (double)(edit.StartMinutes / 60),
                Hexpand = true,
                Name = "classHour",
                Numeric = true,
            };
            SpinButton spMin = new SpinButton(0d, 59d, 5d)
            {
                Value = (double)(edit.StartMinutes % 60),
                Hexpand = true,
                Name = "classMinute",
                Numeric = true,
            };
            timeRow.Append(spHour);
            timeRow.Append(new Label(StringTable.TimeColon())
            {
                Valign = Align.Center,
            });
            timeRow.Append(spMin);
            col.Append(LabeledField(Translator.GetString(StringTable.StartTime()), timeRow));
            // Duration ranges from 5 to 480 minutes in steps of 5.
            SpinButton spDuration = new SpinButton(5d, 480d, 5d)
            {
                Value = (double)edit.DurationMinutes,
                Hexpand = true,
                Name = "classDuration",
                Numeric = true,
            };
            col.Append(LabeledField(Translator.GetString(StringTable.CourtDurationMinutes()), spDuration));
            CheckButton chkClassActive = new CheckButton()
            {
                Label = Translator.GetString(StringTable.ItemListActive()),
                Active = edit.IsActive,
                Name = "classActive",
            };
            col.Append(chkClassActive);

            if (CreateDialogWindow(col, "class", creating ? Translator.GetString(StringTable.GetString186()) : Translator.GetString(StringTable.SaveData())).Run() != AxisDialogResult.OK)
            {
                return false;
            }

            long classRoom;
            long classItem = ReadSelectedId(cmbClassItem);
            // The object is changed only after both ids are valid, so a failed check leaves edit
            // untouched.
            if (!long.TryParse(cmbRoom.ActiveId, out classRoom) || classRoom <= 0L || classItem <= 0L)
            {
                return false;
            }
            edit.ResourceId = classRoom;
            edit.ItemId = classItem;
            edit.DayOfWeek = int.Parse(cmbClassDay.ActiveId);
            edit.StartMinutes = spHour.ValueAsInt * 60 + spMin.ValueAsInt;
            edit.DurationMinutes = spDuration.ValueAsInt;
            edit.IsActive = chkClassActive.Active;
            edit.CommitChanges();
            return true;
        }

        /// <summary>
        /// Returns only the scheme, host and any port of the configured cloud address, dropping
        /// path and query. A missing configuration, a blank value, a relative address or a scheme
        /// other than http or https gives null.
        /// </summary>
        public static string GetPublicBaseUrl()
        {
            ExportImportConfig cfg = BusinessDomain.GetExportImportConfig(false);
            string raw = cfg != null ? cfg.UrlCloud : null;
            if (raw != null)
            {
                raw = raw.Trim();
            }
            else
            {
                raw = null;
            }
            Uri cloud;
            if (string.IsNullOrEmpty(raw) || !Uri.TryCreate(raw, UriKind.Absolute, out cloud) || cloud.Scheme != Uri.UriSchemeHttps && cloud.Scheme != Uri.UriSchemeHttp)
            {
                return null;
            }
            return cloud.GetLeftPart(UriPartial.Authority);
        }

        /// <summary>
        /// Returns null when there is no base address or the item or its public token is missing.
        /// Otherwise it joins the base, the portal path and the token.
        /// </summary>
        public static string GetEquipmentPublicUrl(GymEquipmentItem item)
        {
            string baseUrl = GetPublicBaseUrl();
            if (baseUrl != null)
            {
                if (!string.IsNullOrEmpty(item?.PublicToken))
                {
                    return baseUrl + StringTable.EquipmentPortalPath() + item.PublicToken;
                }
            }
            return null;
        }
    }
}
