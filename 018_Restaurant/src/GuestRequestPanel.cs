/*
 * Tracks pending guest requests for the restaurant's shown locations and gives staff a banner and
 * a card sheet to act on them. Refresh reloads per-group settings at most once a minute, sweeps
 * the request store and gathers pending rows. It then deduplicates and sorts them, beeps on unseen
 * ids, updates the banner, refreshes the picker's order rows and refills an open sheet. Clicking
 * the banner opens the sheet, whose card buttons hand rows to MarkHandled, RejectRequest,
 * AcceptOrder or AcceptOnlineOrder. Those write through GuestRequestStore and either call Refresh
 * or pass the order to the picker. All of them share the pending, known, salons, groups and
 * settings fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GLib;
using Gtk;
using Localization;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant.Guest;
using Warehouse.Data;
using Warehouse.Data.SQLite;
using Warehouse.Presentation.Dialogs;

namespace Restaurant;

public sealed partial class GuestRequestPanel
{
    /// <summary>
    /// Picker that receives accepted orders through ApplyGuestOrder and ApplyOnlineOrder, and whose
    /// StOrders rows are redrawn after a refresh.
    /// </summary>
    private readonly EntityPicker page;
    private readonly Button banner;
    private readonly Label bannerLabel;
    /// <summary>
    /// Current pending rows, deduplicated by id and sorted oldest first; Refresh replaces the whole
    /// list and sets it empty when loading fails.
    /// </summary>
    private List<GuestRequestRow> pending = new();
    /// <summary>
    /// Request ids seen by the previous Refresh; it stays null until the first one, so the first
    /// load never beeps.
    /// </summary>
    private HashSet<long> known;
    /// <summary>
    /// Subset of groups whose settings are enabled; all request kinds are queried only for these,
    /// and Active depends on it.
    /// </summary>
    private List<long> salons = new();
    /// <summary>
    /// Every distinct positive group id among the shown locations; PartnerReady rows are queried
    /// for all of them, enabled or not.
    /// </summary>
    private List<long> groups = new();
    /// <summary>
    /// Settings per group from the last LoadSalons; IsGroupEnabled and FillSheet read it.
    /// </summary>
    private Dictionary<long, GuestSettings> settings = new();
    /// <summary>
    /// Time of the last LoadSalons; starting at MinValue makes the first Refresh load the groups.
    /// </summary>
    private DateTime salonsAt = DateTime.MinValue;
    /// <summary>
    /// Window created by ShowSheet and set back to null once it has been killed; Refresh refills it
    /// only while it is visible.
    /// </summary>
    private AxisWindow sheet;
    private Box sheetList;

    /// <summary>
    /// Builds the banner button around a wrapping label and leaves it hidden; NoShowAll keeps a
    /// parent's ShowAll from revealing it, so only UpdateBanner decides when it shows.
    /// </summary>
    public GuestRequestPanel(EntityPicker picker)
    {
        page = picker;
        CardStyles.EnsureStylesheet();
        bannerLabel = new Label
        {
            Xalign = 0.0F,
            Wrap = true,
            LineWrapMode = Pango.WrapMode.WordChar
        };
        CardStyles.SetInkColor(bannerLabel, "info");
        banner = new Button
        {
            Child = bannerLabel,
            Name = "online-orders-banner",
            Visible = false,
            NoShowAll = true,
            MarginStart = 3,
            MarginEnd = 3,
            MarginTop = 3
        };
        banner.AddCssClass("hover-1");
        banner.Clicked += OnBannerClicked;
    }

    public Widget Banner => banner;

    /// <summary>
    /// True when at least one group had guest requests enabled at the last settings load.
    /// </summary>
    public bool Active => salons.Count > 0;

    public int CountWaiterCalls(long tableId)
    {
        return CountRequests(tableId, GuestRequestKind.CallWaiter);
    }

    public int CountBillRequests(long tableId)
    {
        return CountRequests(tableId, GuestRequestKind.HandTheBill);
    }

    public int CountOrderRequests(long tableId)
    {
        // Orders placed from the table and PartnerReady rows for that location add up; for
        // example, 2 Order rows plus 1 PartnerReady row give 3.
        return CountRequests(tableId, GuestRequestKind.Order) + CountRequests(tableId, GuestRequestKind.PartnerReady);
    }

    /// <summary>
    /// Scans the whole pending list on each call and returns zero when the table has no matching
    /// rows.
    /// </summary>
    private int CountRequests(long tableId, GuestRequestKind kind)
    {
        return pending.Count(row =>
        {
            return row.LocationId == tableId && row.Kind == kind;
        });
    }

    /// <summary>
    /// Rebuilds pending from the store, then updates every view that depends on it; a store failure
    /// is logged and treated as an empty list, so the UI still updates.
    /// </summary>
    public void Refresh()
    {
        HashSet<long> ids;
        try
        {
            DateTime now = BusinessDomain.Now;
            // Group settings are reloaded at most once a minute, so changes made elsewhere show up
            // within about a minute.
            if (now - salonsAt > TimeSpan.FromMinutes(1L))
            {
                LoadSalons(now);
            }

            GuestRequestStore store = new GuestRequestStore(null);
            List<GuestRequestRow> rows = new List<GuestRequestRow>();
            // The sweep runs only when there is something to query; with no groups the store is
            // not touched and pending ends up empty.
            if (salons.Count > 0 || groups.Count > 0)
            {
                store.Sweep(now);
            }

            if (salons.Count > 0)
            {
                rows.AddRange(store.Pending(salons));
            }

            if (groups.Count > 0)
            {
                // For the wider group list only PartnerReady rows are fetched, so a disabled group
                // still shows these rows but not waiter calls, bills or orders.
                rows.AddRange(store.Pending(groups, GuestRequestKind.PartnerReady));
            }

            // A PartnerReady row of an enabled group can come back from both queries, so rows are
            // grouped by Id and the first copy is kept; sorting by CreatedAt then Id gives a
            // stable oldest-first order.
            pending = (from IGrouping<long, GuestRequestRow> grouping in rows.GroupBy(static row =>
                {
                    return row.Id;
                })
                select grouping.First() into request
                orderby request.CreatedAt, request.Id
                select request).ToList();
        }
        catch (Exception ex)
        {
            ErrorHandling.LogException(ex, ErrorSeverity.Error);
            pending = new List<GuestRequestRow>();
        }

        ids = new HashSet<long>(pending.Select(static row =>
        {
            return row.Id;
        }));
        // Beeps only if some current id was absent last time. After a failed refresh known becomes
        // empty, so the next successful one beeps again for everything still pending.
        if (known != null && ids.Any(IsNewRequest))
        {
            banner.Display?.Beep();
        }

        known = ids;
        UpdateBanner();
        // Order rows are redrawn when requests are enabled or some are pending, so per-table
        // counts also clear once the last request goes away.
        if (salons.Count > 0 || pending.Count > 0)
        {
            page.StOrders?.RefreshAllRows();
        }

        if (sheet != null && sheet.Visible)
        {
            FillSheet();
        }
    }

    /// <summary>
    /// Stamps salonsAt first, then rebuilds groups, settings and salons together so IsGroupEnabled
    /// always finds a settings entry for each group.
    /// </summary>
    private void LoadSalons(DateTime now)
    {
        salonsAt = now;
        groups = AppGlobals.GetLocationsToShow(AppGlobals.RestaurantProfile.LocationsGroupToShow.Key).Select(static location =>
            {
                // The sign of GroupId is dropped, so negative and positive ids of the same group
                // merge; group 0 is then filtered out.
                return Math.Abs(location.GroupId);
            })
            .Where(static groupId => groupId > 0)
            .Distinct()
            .ToList();
        settings = groups.ToDictionary(static groupId =>
        {
            return groupId;
        }, static groupId =>
        {
            return GuestSettingsStore.Load(groupId);
        });
        salons = groups.Where(IsGroupEnabled).ToList();
    }

    /// <summary>
    /// Falls back to "#" plus the id when the location is not in the cache, e.g. "#42".
    /// </summary>
    private static string LocationName(long locationId)
    {
        return Location.Cache.GetById(locationId)?.Name ?? "#" + locationId;
    }

    /// <summary>
    /// Hides the banner when nothing is pending; otherwise it builds up to two bold segments joined
    /// by a dot separator. For example, 2 PartnerReady rows and 3 other rows at tables A and B give
    /// "2 …" and "3 …: A, B".
    /// </summary>
    private void UpdateBanner()
    {
        int onlineCount;
        if (pending.Count == 0)
        {
            banner.Visible = false;
            return;
        }

        onlineCount = pending.Count(static row =>
        {
            return row.Kind == GuestRequestKind.PartnerReady;
        });
        List<string> list = (from row in pending
            where row.Kind != GuestRequestKind.PartnerReady
            select row.LocationId).Distinct().Select(LocationName).ToList();
        List<string> list2 = [];
        if (onlineCount > 0)
        {
            // Translated text is escaped before being wrapped in bold tags, so characters such as
            // & in a name cannot break the Pango markup.
            list2.Add("<b>" + GLib.Markup.EscapeText(string.Format(Translator.GetString("{0} listos en cocina esperando"), onlineCount)) +
                      "</b>");
        }

        if (list.Count > 0)
        {
            list2.Add("<b>" + GLib.Markup.EscapeText(string.Format(Translator.GetString("{0} pedidos listos en delivery:"), pending.Count - onlineCount)) + "</b> " +
                      GLib.Markup.EscapeText(string.Join(", ", list)));
        }

        bannerLabel.Markup = string.Join("   ·   ", list2);
        banner.Visible = true;
    }

    /// <summary>
    /// Closes the table's requests and ignores ids of zero or below. The pair code is rotated only
    /// when the table has no lines left, and Refresh runs even if closing failed.
    /// </summary>
    public void CloseTable(long tableId)
    {
        if (tableId <= 0)
        {
            return;
        }

        try
        {
            DateTime now = BusinessDomain.Now;
            bool isEmpty = GuestBoard.TableLines(tableId).Count == 0;
            // The fourth argument is true while the table still has lines; the user id falls back
            // to 0 when no one is logged in.
            new GuestRequestStore(null).CloseForTable(tableId, BusinessDomain.LoggedUser?.Id ?? 0L, string.Empty, !isEmpty, now);
            if (isEmpty)
            {
                GuestTables.RotatePairCode(tableId, now);
            }
        }
        catch (Exception ex)
        {
            ErrorHandling.LogException(ex, ErrorSeverity.Error);
        }

        Refresh();
    }

    /// <summary>
    /// Builds a new sheet each time; once Run returns, the window is killed, the field cleared and
    /// Refresh called so the banner reflects what was done in the sheet.
    /// </summary>
    private void ShowSheet()
    {
        sheetList = new Box(Orientation.Vertical, 10);
        ScrolledWindow scrolledWindow = new ScrolledWindow
        {
            HscrollbarPolicy = PolicyType.Never,
            VscrollbarPolicy = PolicyType.Automatic
        };
        scrolledWindow.Child = sheetList;
        scrolledWindow.SetSizeRequest(520, 480);
        sheet = new AxisWindow(scrolledWindow, "online-orders", WindowType.Toplevel, false, -1, -1)
        {
            Heading = Translator.GetString("Solicitudes de clientes")
        };
        sheet.OptionsButton.Visible = false;
        sheet.OptionsButton.NoShowAll = true;
        sheet.HideButton.GtkLabel.Markup = "<b>" + GLib.Markup.EscapeText(Translator.GetString("Cerrar")) + "</b>";
        FillSheet();
        sheet.Run(true);
        sheet.KillWindow(true);
        sheet = null;
        Refresh();
    }

    /// <summary>
    /// Removes every existing child before rebuilding, so the same method serves both the first
    /// fill and later refreshes.
    /// </summary>
    private void FillSheet()
    {
        while (sheetList.FirstChild != null)
        {
            sheetList.Remove(sheetList.FirstChild);
        }

        if (pending.Count == 0)
        {
            Label label = CardStyles.CreateLabel(StringTable.GetString4(), "cambria", 0.0F);
            label.Text = Translator.GetString("No hay solicitudes pendientes.");
            label.MarginTop = label.MarginBottom = 24;
            sheetList.Append(label);
            return;
        }

        DateTime now = BusinessDomain.Now;
        // Groups keep the order of each location's first row, so locations appear oldest request
        // first.
        foreach (IGrouping<long, GuestRequestRow> item in pending.GroupBy(static row => row.LocationId))
        {
            Box widget = new Box(Orientation.Horizontal, 8)
            {
                MarginTop = 4
            };
            Label label2 = CardStyles.CreateLabel(StringTable.GetString3(), null, 0.0F);
            label2.Text = LocationName(item.Key);
            label2.Hexpand = true;
            widget.Append(label2);
            // A location missing from the cache gives group 0, which never has settings, so no
            // pair code is shown for it.
            long key = Math.Abs(Location.Cache.GetById(item.Key)?.GroupId ?? 0L);
            // The pair code label is shown only when the location has requests other than
            // PartnerReady and its group requires a pair code; EnsurePairCode is called with the
            // current time.
            if (item.Any(static row =>
                {
                    return row.Kind != GuestRequestKind.PartnerReady;
                }) && settings.TryGetValue(key, out GuestSettings value) && value.RequirePairCode)
            {
                Label widget2 = CardStyles.CreateStyledLabel(string.Format(Translator.GetString("Código del local: {0}"), GuestTables.EnsurePairCode(item.Key, now)), StringTable.GetString19());
                widget.Append(widget2);
            }

            sheetList.Append(widget);
            foreach (GuestRequestRow item2 in item)
            {
                sheetList.Append((item2.Kind == GuestRequestKind.PartnerReady) ? BuildOnlineCard(item2, now) : BuildRequestCard(item2, now));
            }
        }
    }

    /// <summary>
    /// Card for a waiter call, bill request or table order. Any kind other than CallWaiter and
    /// HandTheBill gets the table-order title.
    /// </summary>
    private Widget BuildRequestCard(GuestRequestRow request, DateTime now)
    {
        Box box = new Box(Orientation.Vertical, 4);
        box.AddCssClass("axis-cell");
        Box box2 = new Box(Orientation.Horizontal, 8);
        Label label = CardStyles.CreateLabel(StringTable.GetString39(), null, 0.0F);
        label.Hexpand = true;
        label.Text = ((request.Kind != GuestRequestKind.CallWaiter)
            ? ((request.Kind == GuestRequestKind.HandTheBill)
                ? Translator.GetString("Pide la cuenta")
                : Translator.GetString("Pedido en el salón"))
            : Translator.GetString("Llama al mozo"));
        box2.Append(label);
        // Age in whole minutes is clamped at zero so a CreatedAt in the future does not show a
        // negative value; from 5 minutes on, the age label gets a different style.
        int num = Math.Max(0, (int)(now - request.CreatedAt).TotalMinutes);
        box2.Append(CardStyles.CreateStyledLabel(string.Format(Translator.GetString("hace {0} min"), num), (num >= 5) ? StringTable.GetString14() : null));
        box.Append(box2);
        if (!string.IsNullOrEmpty(request.Note))
        {
            Label label2 = CardStyles.CreateLabel(StringTable.GetString35(), "cambria", 0.0F);
            label2.Wrap = true;
            label2.Markup = StringTable.GetString47() + GLib.Markup.EscapeText(request.Note) + StringTable.GetString48();
            box.Append(label2);
        }

        // The payload is parsed only for Order rows; when parsing yields null no lines are listed,
        // and AcceptOrder then returns without doing anything.
        GuestOrderPayload payload = ((request.Kind == GuestRequestKind.Order) ? GuestOrderPayload.FromJson(request.Payload) : null);
        if (payload != null)
        {
            foreach (GuestOrderLine line in payload.Lines)
            {
                Label label3 = CardStyles.CreateLabel(StringTable.GetString35(), null, 0.0F);
                label3.Wrap = true;
                string value = string.Join(", ", line.Modifiers);
                if (!string.IsNullOrEmpty(line.Note))
                {
                    // Modifiers and the line note are joined with a separator; a note alone is
                    // shown by itself, and with neither the suffix is omitted.
                    value = ((value.Length <= 0)
                        ? line.Note
                        : (value + StringTable.GetString66() + line.Note));
                }

                label3.Markup = "<b>" + line.Quantity + StringTable.GetString124() + GLib.Markup.EscapeText(line.ItemName) +
                                ((value.Length <= 0)
                                    ? string.Empty
                                    : (StringTable.GetString125() + GLib.Markup.EscapeText(value) + StringTable.GetString48()));
                box.Append(label3);
                foreach (string component in line.Components)
                {
                    Label label4 = CardStyles.CreateLabel(StringTable.GetString35(), null, 0.0F);
                    label4.Wrap = true;
                    label4.MarginStart = 24;
                    label4.Markup = StringTable.GetString36() + GLib.Markup.EscapeText(component);
                    box.Append(label4);
                }
            }
        }

        Box box3 = new Box(Orientation.Horizontal, 8)
        {
            Halign = Align.End,
            MarginTop = 4
        };
        // Orders offer reject and dispatch; every other kind offers only mark attended.
        if (request.Kind == GuestRequestKind.Order)
        {
            box3.Append(CreateActionButton(Translator.GetString("Rechazar"), "request-reject", () =>
            {
                RejectRequest(request);
            }, false));
            box3.Append(CreateActionButton(Translator.GetString("Despachar a la cocina"), "request-dispatch", () =>
            {
                AcceptOrder(request, payload);
            }, suggested: true));
        }
        else
        {
            box3.Append(CreateActionButton(Translator.GetString("Marcar atendida"), "request-attend", () =>
            {
                MarkHandled(request);
            }, suggested: true));
        }

        box.Append(box3);
        return box;
    }

    /// <summary>
    /// Card for a PartnerReady row. When the payload cannot be parsed it shows a generic title and
    /// no details, and only the reject button is offered.
    /// </summary>
    private Widget BuildOnlineCard(GuestRequestRow request, DateTime now)
    {
        OnlineOrderPayload payload = OnlineOrderPayload.FromJson(request.Payload);
        Box box = new Box(Orientation.Vertical, 4);
        box.AddCssClass("axis-cell");
        Box box2 = new Box(Orientation.Horizontal, 8);
        Label label = CardStyles.CreateLabel(StringTable.GetString39(), null, 0.0F);
        label.Hexpand = true;
        label.Text = ((payload == null)
            ? Translator.GetString("Pedido online")
            : string.Format(Translator.GetString("Pedido online #{0}  ·  {1}"), payload.Number, payload.Source));
        box2.Append(label);
        int num = Math.Max(0, (int)(now - request.CreatedAt).TotalMinutes);
        box2.Append(CardStyles.CreateStyledLabel(string.Format(Translator.GetString("hace {0} min"), num), (num >= 5) ? StringTable.GetString14() : null));
        box.Append(box2);
        if (payload != null)
        {
            AddMarkupLine(box, "<b>" + GLib.Markup.EscapeText(payload.DeliveryText()) + "</b>");
            // The buyer name is shown only when it differs from the customer name, and the
            // WhatsApp number below it only when it differs from the phone.
            if (!string.IsNullOrWhiteSpace(payload.Customer?.BuyerName) && payload.Customer.BuyerName != payload.Customer.Name)
            {
                AddMarkupLine(box, GLib.Markup.EscapeText(string.Format(Translator.GetString("Pago a nombre de {0}"), payload.Customer.BuyerName)));
            }

            if (!string.IsNullOrWhiteSpace(payload.Customer?.Whatsapp) && payload.Customer.Whatsapp != payload.Customer.Phone)
            {
                AddMarkupLine(box, GLib.Markup.EscapeText(Translator.GetString("WhatsApp: ") + payload.Customer.Whatsapp));
            }

            // Payment method and paid state are combined, e.g. "Card  ·  " plus the paid text;
            // without a method only the paid state remains.
            string text = string.IsNullOrWhiteSpace(payload.PaymentMethod)
                ? string.Empty
                : payload.PaymentMethod;
            text = text + ((text.Length > 0) ? "  ·  " : string.Empty) +
                   (payload.Paid ? Translator.GetString("PAGO ACREDITADO") : Translator.GetString("PENDIENTE DE PAGO"));
            box.Append(CardStyles.CreateStyledLabel(text, payload.Paid ? StringTable.GetString19() : StringTable.GetString14()));
            if (!string.IsNullOrWhiteSpace(payload.Note))
            {
                AddMarkupLine(box, StringTable.GetString47() + GLib.Markup.EscapeText(payload.Note) + StringTable.GetString48(), "cambria");
            }

            foreach (OnlineOrderLine line in payload.Lines)
            {
                // Each line shows price times quantity, e.g. 2 at 3.50 shows 7.00.
                AddMarkupLine(box, "<b>" + line.Quantity + StringTable.GetString124() + GLib.Markup.EscapeText(line.Name) + "   " +
                                   GLib.Markup.EscapeText(Currency.ToString(line.Price * line.Quantity)));
            }

            // Shipping appears only when the delivery price is above zero.
            if (payload.DeliveryPrice > 0.0)
            {
                AddMarkupLine(box, GLib.Markup.EscapeText(Translator.GetString("Envío") + "   " +
                                                          Currency.ToString(payload.DeliveryPrice)));
            }

            AddMarkupLine(box, "<b>" + GLib.Markup.EscapeText(Translator.GetString("TOTAL") + "   " + Currency.ToString(payload.Total)) +
                               "</b>");
            string text2 = payload.CustomerPaysText();
            if (text2.Length > 0)
            {
                AddMarkupLine(box, "<b>" + GLib.Markup.EscapeText(text2) + "</b>");
            }
        }

        Box box3 = new Box(Orientation.Horizontal, 8)
        {
            Halign = Align.End,
            MarginTop = 4
        };
        box3.Append(CreateActionButton(Translator.GetString("Rechazar"), "online-reject", () =>
        {
            RejectRequest(request);
        }, false));
        if (payload != null)
        {
            box3.Append(CreateActionButton(Translator.GetString("Aceptar"), "online-accept", () =>
            {
                AcceptOnlineOrder(request, payload);
            }, suggested: true));
        }

        box.Append(box3);
        return box;
    }

    /// <summary>
    /// The markup is set as given, so callers must escape any user text themselves.
    /// </summary>
    private static void AddMarkupLine(Box box, string markup, string style = null)
    {
        Label label = CardStyles.CreateLabel(StringTable.GetString35(), style, 0.0F);
        label.Wrap = true;
        label.Markup = markup;
        box.Append(label);
    }

    private static Button CreateActionButton(string text, string name, System.Action action, bool suggested)
    {
        Button button = new Button
        {
            Label = text,
            Name = name
        };
        button.AddCssClass("hover-3");
        if (suggested)
        {
            button.AddCssClass("suggested-action");
        }

        button.Clicked += delegate { action(); };
        return button;
    }

    /// <summary>
    /// Falls back to 0 when no user is logged in.
    /// </summary>
    private static long UserId => BusinessDomain.LoggedUser?.Id ?? 0L;

    /// <summary>
    /// A failed update only warns; Refresh runs in both cases so the sheet and banner match the
    /// store.
    /// </summary>
    private void MarkHandled(GuestRequestRow request)
    {
        if (!new GuestRequestStore(null).Handle(request.Id, GuestRequestState.Handled, UserId, string.Empty, BusinessDomain.Now))
        {
            MessageError.ShowDialog(Translator.GetString("No se pudo actualizar la solicitud."),
                ErrorSeverity.Warning, null);
        }

        Refresh();
    }

    /// <summary>
    /// Asks for a reason of at most 120 characters that the customer will see. Cancelling or
    /// leaving it blank returns without touching the store or refreshing.
    /// </summary>
    private void RejectRequest(GuestRequestRow request)
    {
        Entry entry = new Entry
        {
            PlaceholderText = Translator.GetString("Motivo del rechazo (se le muestra al cliente)"),
            MaxLength = 120
        };
        Box box = new Box(Orientation.Vertical, 8);
        box.Append(entry);
        box.SetSizeRequest(420, -1);
        AxisWindow axisWindow = new AxisWindow(box, "request-reject", WindowType.Toplevel, false, -1, -1)
        {
            Heading = Translator.GetString("Rechazar la solicitud")
        };
        axisWindow.OptionsButton.GtkLabel.Markup = "<b>" + GLib.Markup.EscapeText(Translator.GetString("Rechazar")) +
                                                   "</b>";
        if (axisWindow.Run(true) != AxisDialogResult.Yes)
        {
            return;
        }

        string text = (entry.Text ?? string.Empty).Trim();
        if (text.Length == 0)
        {
            MessageError.ShowDialog(Translator.GetString("Indicá el motivo del rechazo."), ErrorSeverity.Warning, null);
            return;
        }

        if (!new GuestRequestStore(null).Handle(request.Id, GuestRequestState.Rejected, UserId, text,
                BusinessDomain.Now))
        {
            MessageError.ShowDialog(Translator.GetString("No se pudo actualizar la solicitud."),
                ErrorSeverity.Warning, null);
        }
        else if (request.Kind == GuestRequestKind.PartnerReady)
        {
            ApplicationLogEntry.AddNew(string.Format(Translator.GetString("Pedido de mostrador #{0} rechazado: {1}"), OnlineOrderPayload.FromJson(request.Payload)?.Number, text));
        }
        else
        {
            ApplicationLogEntry.AddNew(string.Format(Translator.GetString("Solicitud de {0} rechazada: {1}"), LocationName(request.LocationId), text));
        }

        Refresh();
    }

    /// <summary>
    /// Checks rights and payload before anything else. The request is marked handled before the
    /// order is applied, so a failed store update leaves the table untouched.
    /// </summary>
    private void AcceptOrder(GuestRequestRow request, GuestOrderPayload payload)
    {
        if (AccessRights.IsDenied(AccessRights.NewOperation, true, false))
        {
            return;
        }

        if (payload == null || payload.Lines.Count == 0)
        {
            return;
        }

        if (!new GuestRequestStore(null).Handle(request.Id, GuestRequestState.Handled, UserId, string.Empty,
                BusinessDomain.Now))
        {
            MessageError.ShowDialog(Translator.GetString("No se pudo actualizar la solicitud."),
                ErrorSeverity.Warning, null);
            Refresh();
            return;
        }

        // The sheet is closed before the order is applied to the picker; no Refresh is called in
        // this method.
        sheet?.KillWindow(true);
        List<string> list = page.ApplyGuestOrder(request.LocationId, payload);
        ApplicationLogEntry.AddNew(string.Format(Translator.GetString("Pedido aceptado del celular de {0}"), LocationName(request.LocationId)));
        // Items the picker could not add are listed in a warning, but the order itself stays
        // applied.
        if (list.Count > 0)
        {
            MessageError.ShowDialog(
                string.Format(Translator.GetString("Ingresado, pero algunos productos se omitieron: {0}."), string.Join(", ", list)),
                ErrorSeverity.Warning, null);
        }
    }

    /// <summary>
    /// The customer is resolved before any state change, so a failure there leaves the request
    /// pending.
    /// </summary>
    private void AcceptOnlineOrder(GuestRequestRow request, OnlineOrderPayload payload)
    {
        if (AccessRights.IsDenied(AccessRights.NewOperation, true, false))
        {
            return;
        }

        Partner partner;
        try
        {
            partner = OnlineCustomers.FindOrCreate(payload.Customer, payload.Delivery);
        }
        catch (Exception ex)
        {
            ErrorHandling.LogException(ex, ErrorSeverity.Error);
            MessageError.ShowDialog(Translator.GetString("No se pudo identificar al cliente del pedido."), ErrorSeverity.Error, ex);
            return;
        }

        GuestRequestStore guestRequestStore = new GuestRequestStore(null);
        DateTime now = BusinessDomain.Now;
        if (!guestRequestStore.Handle(request.Id, GuestRequestState.Handled, UserId, string.Empty, now))
        {
            MessageError.ShowDialog(Translator.GetString("No se pudo actualizar la solicitud."), ErrorSeverity.Warning, null);
            Refresh();
            return;
        }

        // The payload is stamped with the partner id (0 when none was found) and the acceptance
        // time and written back before the order is applied.
        payload.PartnerId = partner?.Id ?? 0L;
        payload.AcceptedAt = now;
        guestRequestStore.UpdatePayload(request.Id, payload.ToJson());
        sheet?.KillWindow(true);
        List<string> list = page.ApplyOnlineOrder(request.LocationId, payload, partner);
        ApplicationLogEntry.AddNew(string.Format(Translator.GetString("Pedido online #{0} aceptado de {1}"), payload.Number, partner?.Name ?? string.Empty));
        if (list.Count > 0)
        {
            MessageError.ShowDialog(
                string.Format(Translator.GetString("Ingresado, pero algunos productos se omitieron: {0}."), string.Join(", ", list)),
                ErrorSeverity.Warning, null);
        }
    }

    private void OnBannerClicked(object sender, EventArgs e)
    {
        ShowSheet();
    }

    /// <summary>
    /// Only called after known has been checked for null in Refresh.
    /// </summary>
    private bool IsNewRequest(long requestId)
    {
        return !known.Contains(requestId);
    }

    /// <summary>
    /// Indexes settings directly; it is called only for ids taken from groups, each of which has an
    /// entry.
    /// </summary>
    private bool IsGroupEnabled(long groupId)
    {
        return settings[groupId].Enabled;
    }
}
