/*
 * Shows a searchable list of source rows, each a column-name-to-value dictionary, with a count
 * line, and maps the user's pick back to an index in the full row set. SetRows stores the rows,
 * the matched total and the source kind, then Reload rebuilds the list from scratch. Reload keeps
 * two parallel lists: the row widgets, and the source index each widget shows. Typing restarts a
 * 200 ms timer whose expiry calls Reload with the trimmed query. A selection is looked up in the
 * parallel lists and raised as RowChosen with its source index, while the syncing flag keeps
 * rebuilds and programmatic selections from being reported as user choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Localization;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Labels;

namespace LabelPrinting
{
    /// <summary>
    /// Source-row list: a search entry, a count line and a row list. It filters only its own
    /// copy of the rows, raises <see cref="RowChosen"/>, and offers a way back to the filter
    /// when there is nothing to show.
    /// </summary>
    public class LabelPicker2 : Gtk.Box
    {
        public const int MaxShown = 300;

        /// <summary>Raised with the <i>source</i> index and its row whenever the cursor lands on an entry.</summary>
        public event Action<int, IDictionary<string, string>> RowChosen;
        /// <summary>Raised by the empty state's action button.</summary>
        public event EventHandler FilterRequested;

        /// <summary>
        /// Parallel to visible: rowWidgets[k] is the list row that displays rows[visible[k]].
        /// Reload clears and refills both together, so a position found in one list is valid in the
        /// other.
        /// </summary>
        readonly List<ListBoxRow> rowWidgets = new List<ListBoxRow>();
        readonly List<int> visible = new List<int>();
        readonly Entry txtSearch;
        readonly Label lblCount;
        readonly ListBox list;
        readonly Box emptyBox;
        readonly Label lblEmpty;
        readonly ScrolledWindow scroll;
        /// <summary>
        /// SetRows replaces a null argument with an empty list, so Reload, RowWidget and
        /// OnRowSelected can index it without null checks.
        /// </summary>
        List<IDictionary<string, string>> rows = new List<IDictionary<string, string>>();
        LabelSource source;
        /// <summary>
        /// Matched count from the caller, clamped to at least rows.Count; when it is larger, the
        /// count line switches to the three-number format.
        /// </summary>
        int total;
        /// <summary>
        /// True while this class changes the list or its selection itself; OnRowSelected ignores
        /// selection signals raised during that time.
        /// </summary>
        bool syncing;
        /// <summary>
        /// Id of the pending GLib debounce timeout, or 0 when none is pending.
        /// </summary>
        uint searchTimer;

        public LabelPicker2() : base(Orientation.Vertical, 6)
        {
            MarginTop = 8;

            txtSearch = new Entry
            {
                Name = StringTable.CachedString298(),
                PlaceholderText = Translator.GetString(StringTable.CachedString299()),
                MarginStart = 10, MarginEnd = 10,
            };
            txtSearch.Changed += OnSearchChanged;
            Append(txtSearch);

            lblCount = new Label
            {
                Xalign = 1, MarginStart = 10, MarginEnd = 12,
                Name = StringTable.CachedString300()
            };
            lblCount.AddCssClass(StringTable.CachedString229());
            Append(lblCount);

            list = new ListBox
            {
                SelectionMode = SelectionMode.Single,
                Name = StringTable.CachedString301()
            };
            list.AddCssClass(StringTable.CachedString302());
            // Selection changes go through OnRowSelected, which turns the list position into a
            // source index.
            list.RowSelected += OnRowSelected;

            scroll = new ScrolledWindow
            {
                HscrollbarPolicy = PolicyType.Never,
                VscrollbarPolicy = PolicyType.Automatic,
                Vexpand = true,
                Child = list,
            };

            // Shown in place of the scrolled list when there are no rows at all. It holds the
            // caller's empty text and a button that raises FilterRequested.
            emptyBox = new Box(Orientation.Vertical, 8)
            {
                MarginStart = 14, MarginEnd = 14, Valign = Align.Start, Visible = false,
            };
            lblEmpty = new Label { Wrap = true, Xalign = 0, Name = StringTable.CachedString303() };
            lblEmpty.AddCssClass(StringTable.CachedString229());
            emptyBox.Append(lblEmpty);
            var emptyIssue = new Button
            {
                Label = Translator.GetString(StringTable.CachedString304()),
                Halign = Align.Start,
            };
            emptyIssue.Clicked += OnFilterClicked;
            emptyBox.Append(emptyIssue);

            Append(emptyBox);
            Append(scroll);
        }

        /// <summary>
        /// Replaces the shown rows. <paramref name="total"/> is how many <i>matched</i> – it can
        /// exceed the rows, which is when the count line uses its longer wording.
        /// </summary>
        public void SetRows(List<IDictionary<string, string>> rows, int total, LabelSource source, string emptyText)
        {
            this.rows = rows ?? new List<IDictionary<string, string>>();
            // E.g. a total of 0 with 50 rows becomes 50, which gives the shorter count wording.
            this.total = Math.Max(total, this.rows.Count);
            this.source = source;
            lblEmpty.Text = emptyText ?? string.Empty;
            // Reload applies whatever text is already in the search entry, so an earlier query
            // also filters the new rows.
            Reload();
        }

        /// <summary>Selects the source entry on the cursor; clears the selection if it is filtered out.</summary>
        public void SelectVisibleRow(int index)
        {
            // Keeps restoring the cursor from outside from coming back as a RowChosen event.
            syncing = true;
            try
            {
                // index is a source index. Its position in visible is also its position in
                // rowWidgets, and it is -1 when the current search hides the row.
                int pos = visible.IndexOf(index);
                if (pos < 0)
                {
                    list.UnselectAll();
                    return;
                }
                list.SelectRow(rowWidgets[pos]);
            }
            finally { syncing = false; }
        }

        void Reload()
        {
            // Removing and appending rows can raise RowSelected; the flag keeps those signals from
            // reaching RowChosen.
            syncing = true;
            try
            {
                while (list.FirstChild != null)
                    list.Remove(list.FirstChild);
                rowWidgets.Clear();
                visible.Clear();

                // An empty query after trimming shows every row.
                string q = (txtSearch.Text ?? string.Empty).Trim();
                for (int i = 0; i < rows.Count; i++)
                {
                    if (q.Length > 0 && !Matches(rows[i], q))
                        continue;
                    var row = new ListBoxRow { Child = RowWidget(rows[i]) };
                    visible.Add(i);
                    rowWidgets.Add(row);
                    list.Append(row);
                }
            }
            finally { syncing = false; }

            // These depend on the rows held, not on the matches. A search that matches nothing
            // leaves an empty list on screen and keeps the entry sensitive, so the query can still
            // be changed.
            emptyBox.Visible = rows.Count == 0;
            scroll.Visible = rows.Count > 0;
            txtSearch.Sensitive = rows.Count > 0;

            if (rows.Count == 0)
            {
                lblCount.Text = string.Empty;
                return;
            }
            // Format arguments are the shown count, the matched total and the rows held. E.g. 300
            // rows held of 1200 matched, with a search leaving 40, gives the longer format with
            // 40, 1200 and 300; with 300 of 300 it gives the shorter format with 40 and 300.
            lblCount.Text = total > rows.Count
                ? string.Format(Translator.GetString(StringTable.CachedString305()), visible.Count, total, rows.Count)
                : string.Format(Translator.GetString(StringTable.CachedString306()), visible.Count, total);
        }

        /// <summary>Case-insensitive "contains" over the identity columns a picker user would name a row by.</summary>
        static bool Matches(IDictionary<string, string> row, string q)
        {
            // Only these columns are searched. A column that is missing or null in a row is
            // skipped, and the first column that contains the query decides the match.
            foreach (var col in new[] { StringTable.CachedString108(), StringTable.CachedString109(), StringTable.CachedString111(),
                StringTable.CachedString112(), StringTable.CachedString113(), StringTable.CachedString115(), StringTable.CachedString117(), StringTable.CachedString139() })
            {
                if (row.TryGetValue(col, out string v) && v != null &&
                    v.IndexOf(q, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// One source row: an initials badge, the primary identity, a smaller secondary line,
        /// and a trailing price for the stock-sourced kinds.
        /// </summary>
        Widget RowWidget(IDictionary<string, string> row)
        {
            // The first of three columns with a non-blank value, trimmed. It is empty when none
            // qualify, and the badge then falls back to the placeholder initials.
            string primary = First(row, StringTable.CachedString108(), StringTable.CachedString139(), StringTable.CachedString111()) ?? string.Empty;

            var line = new Box(Orientation.Horizontal, 10);

            var badge = new Box(Orientation.Horizontal, 0)
            {
                Valign = Align.Center, Halign = Align.Start, Hexpand = false,
            };
            badge.AddCssClass(StringTable.CachedString307());
            badge.Append(new Label { Text = Initials(primary), Halign = Align.Center, Valign = Align.Center, WidthRequest = 34 });
            line.Append(badge);

            var text = new Box(Orientation.Vertical, 1) { Hexpand = true, Valign = Align.Center };
            text.Append(new Label { Text = primary, Xalign = 0, Ellipsize = Pango.EllipsizeMode.End });
            string detail = Detail(row);
            if (detail.Length > 0)
            {
                var lblDetail = new Label { Text = detail, Xalign = 0, Ellipsize = Pango.EllipsizeMode.End };
                lblDetail.AddCssClass(StringTable.CachedString229());
                text.Append(lblDetail);
            }
            line.Append(text);

            // Only the two stock-sourced kinds get a trailing price; other sources show just the
            // badge and the text.
            if (source == LabelSource.Items || source == LabelSource.Operation)
            {
                // Num gives 0 for a missing or unparsable value, so a row without prices shows a
                // zero retail price.
                double retail = Num(row, StringTable.CachedString127());
                double discount = Num(row, StringTable.CachedString131());
                // A discount counts only when it is positive and more than 0.0001 below retail.
                // E.g. retail 5.00 with discount 5.00 shows 5.00 alone, while discount 4.50 shows
                // 4.50 plus a second line whose tooltip carries 5.00.
                bool hasDiscount = discount > 0 && discount < retail - 0.0001;

                var price = new Box(Orientation.Vertical, 1) { Valign = Align.Center };
                var lblPrice = new Label
                {
                    Text = Currency.ToString(hasDiscount ? discount : retail, PriceType.Retail),
                    Xalign = 1,
                };
                lblPrice.AddCssClass(StringTable.CachedString308());
                price.Append(lblPrice);
                if (hasDiscount)
                {
                    var lblStrike = new Label
                    {
                        Text = Translator.GetString(StringTable.CachedString309()),
                        Xalign = 1,
                    };
                    lblStrike.AddCssClass(StringTable.CachedString229());
                    lblStrike.TooltipText = Currency.ToString(retail, PriceType.Retail);
                    price.Append(lblStrike);
                }
                line.Append(price);
            }
            return line;
        }

        /// <summary>
        /// Builds the secondary line from source-dependent columns. Null or blank parts are dropped
        /// before joining, so the result can be empty, and RowWidget then adds no detail label.
        /// </summary>
        string Detail(IDictionary<string, string> row)
        {
            var parts = new List<string>();
            switch (source)
            {
                case LabelSource.Items:
                case LabelSource.Operation:
                    parts.Add(First(row, StringTable.CachedString112(), StringTable.CachedString111()));
                    // Reads the column directly, so a row holding the key with a null value falls
                    // back; for document lines a non-empty value replaces the fallback
                    // column.
                    if (source == LabelSource.Operation && row.TryGetValue(StringTable.CachedString137(), out string c) && !string.IsNullOrEmpty(c))
                        parts.Add(StringTable.CachedString310() + c);
                    else
                        parts.Add(First(row, StringTable.CachedString311()));
                    break;
                case LabelSource.BankAccounts:
                    parts.Add(First(row, StringTable.CachedString139()));
                    parts.Add(First(row, StringTable.CachedString141()));
                    break;
                default:
                    parts.Add(First(row, StringTable.CachedString111()));
                    break;
            }
            return string.Join(StringTable.CachedString209(), parts.Where(p => !string.IsNullOrWhiteSpace(p)));
        }

        /// <summary>
        /// Walks the keys in the order given and returns the trimmed value of the first one that is
        /// not null or whitespace; returns null when none qualify.
        /// </summary>
        static string First(IDictionary<string, string> row, params string[] keys)
        {
            foreach (var k in keys)
                if (row.TryGetValue(k, out string v) && !string.IsNullOrWhiteSpace(v))
                    return v.Trim();
            return null;
        }

        /// <summary>
        /// Parses with the invariant culture, so 12.50 reads as 12.5 in any locale while 12,50
        /// fails. A missing key or failed parse yields 0.
        /// </summary>
        static double Num(IDictionary<string, string> row, string col)
        {
            if (!row.TryGetValue(col, out string v))
                return 0;
            return double.TryParse(v, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : 0;
        }

        /// <summary>Up to two initials off the identity, with a placeholder when there is nothing to take them from.</summary>
        static string Initials(string text)
        {
            // Splits on spaces, hyphens, dots and commas, keeps parts that start with a letter or
            // digit, and upper-cases the first character of the first two parts. E.g. "blue-green
            // mug" gives "BG", and "#12 box" gives "B".
            string t = string.Concat(
                (text ?? string.Empty)
                .Split(new[] { ' ', '-', '.', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(p => p.Length > 0 && char.IsLetterOrDigit(p[0]))
                .Take(2)
                .Select(p => char.ToUpper(p[0], System.Globalization.CultureInfo.CurrentCulture)));
            return t.Length > 0 ? t : StringTable.CachedString312();
        }

        void OnSearchChanged(object o, EventArgs e)
        {
            // Cancels the previous pending timeout, so a burst of keystrokes causes a single
            // Reload 200 ms after the last one.
            if (searchTimer != 0)
                GLib.Source.Remove(searchTimer);
            searchTimer = GLib.Timeout.Add(200, () =>
            {
                // Cleared before Reload, so the next keystroke does not try to remove a timeout
                // that has already fired.
                searchTimer = 0;
                Reload();
                // Returning false ends the timeout after one run.
                return false;
            });
        }

        void OnRowSelected(object o, RowSelectedArgs a)
        {
            // A cleared selection, such as after UnselectAll, has no row to report.
            if (syncing || list.SelectedRow == null)
                return;
            int pos = rowWidgets.IndexOf(list.SelectedRow);
            if (pos < 0 || pos >= visible.Count)
                return;
            int idx = visible[pos];
            // Reports the source index rather than the list position, so the caller can address
            // its own row set whatever the current search shows.
            RowChosen?.Invoke(idx, rows[idx]);
        }

        void OnFilterClicked(object o, EventArgs e)
        {
            FilterRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
