/*
 * Builds a label-design page: a layer list and symbol tray on the left, a canvas with name and
 * size fields in the middle, a tabbed side pad with print actions on the right, and a status bar
 * with zoom controls. The page owns a LabelTemplate and the LabelDefinition parsed from it, and
 * the canvas and panels all edit that one definition. Layout edits pass through onLayoutChanged,
 * which serialises the definition, pushes the previous snapshot onto the undo stack, clears redo
 * and marks the page dirty. Preview rows come from the filter panel and reach the canvas as
 * sampleRow, falling back to a representative row when no record is chosen. The syncing flag is
 * raised while the page writes into its own widgets, so their change handlers do not feed those
 * writes back. DoSwitch sends the definition, sheet options and up to 2000 queried rows to the
 * print dialog, a labeler or a PDF file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Gtk;
using Localization;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Labels;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;

namespace LabelPrinting
{
	/// <summary>
	/// Canvas-based editor for a <see cref="LabelTemplate"/>.
	/// </summary>
	public partial class LabelDesignerPage : WbpBase
	{
		/// <summary>
		/// View toggles are static, so they are shared by every instance of the page and a newly
		/// opened designer starts with the last grid, ruler, snap and lock choices.
		/// </summary>
		private static bool showGrid = true;
		private static bool showRulers = true;
		private static bool snapToGrid = false;
		private static bool lockElements = false;

		/// <summary>
		/// The stored template; its Definition text is parsed into the definition field on load and
		/// written back from it on save.
		/// </summary>
		private LabelTemplate template;
		/// <summary>
		/// The live layout the canvas draws and edits; open, new, import, undo and redo replace it
		/// as a whole rather than changing it in place.
		/// </summary>
		private LabelDefinition definition;
		/// <summary>
		/// Sheet options are created once with the page and are never replaced, so the sheet editor
		/// and the printing calls always share this same object.
		/// </summary>
		private readonly LabelSheetOptions sheet = new LabelSheetOptions();
		/// <summary>
		/// Rows from the filter panel, at most 300 as queried by RefreshRecords; empty when the
		/// filter is empty.
		/// </summary>
		private List<IDictionary<string, string>> records = new List<IDictionary<string, string>>();
		/// <summary>
		/// Index into records of the row on the canvas, or -1 when the representative sample row is
		/// shown instead.
		/// </summary>
		private int record = -1;
		private IDictionary<string, string> sampleRow;
		/// <summary>
		/// Set by MarkDirty and cleared only by save, new and open; ConfirmLeave and the close
		/// request prompt only while it is true.
		/// </summary>
		private bool dirty;
		/// <summary>
		/// True while the page itself writes into its name, size, copies or chip widgets, so their
		/// change handlers return without treating the write as a user edit.
		/// </summary>
		private bool syncing;

		// Tabs of the right-hand side pad.
		private const int ElementTab = 0, RecordsTab = 1, SheetTab = 2, FilterTab = 3;

		// Undo/redo, recorded as whole-layout snapshots.
		private readonly Stack<string> undo = new Stack<string>();
		/// <summary>
		/// Snapshots undone and available to redo; any new layout edit clears it.
		/// </summary>
		private readonly Stack<string> redo = new Stack<string>();
		/// <summary>
		/// Serialised form of the definition as last recorded; onLayoutChanged compares against it
		/// to skip no-op changes and pushes it onto undo as the state before an edit.
		/// </summary>
		private string committed;
		/// <summary>
		/// Key of the last recorded edit; a following edit with an equal non-null key is merged
		/// into the same undo step.
		/// </summary>
		private object commitKey;

		/// <summary>
		/// The canvas, properties panel and sheet editor are built in the constructor because they
		/// need the template's source, the toggles or the sheet options.
		/// </summary>
		private readonly LabelEditor canvas;
		private readonly LabelPropertiesPanel properties;
		private readonly LabelSheetEditor sheetPanel;
		private readonly LabelPickerPanel filterPanel = new LabelPickerPanel();
		private readonly LabelElementPicker layersPanel = new LabelElementPicker();
		private readonly LabelPicker2 recordsPanel = new LabelPicker2();
		/// <summary>
		/// Assigned in BuildRightPad; later tab switches still check it for null.
		/// </summary>
		private Notebook sideNotebook;
		private Expander symbolsExpander;
		private Widget classicTools;
		/// <summary>
		/// Callback returned by RibbonFactory.BuildPanel; RefreshView invokes it so the ribbon
		/// panel follows the page's state.
		/// </summary>
		private System.Action updateClassicTools;

		// Soft banner over the canvas, shown while the data source cannot be used.
		private Box sourceBanner;
		private Label lblSourceBanner;

		// header/footer
		private readonly Entry txtName = new Entry();
		/// <summary>
		/// Label size fields accept 1 to 100000 in steps of 0.5 and show one decimal.
		/// </summary>
		private readonly SpinButton spbWidth = new SpinButton(1, 100000, 0.5) { Digits = 1 };
		private readonly SpinButton spbHeight = new SpinButton(1, 100000, 0.5) { Digits = 1 };
		private Label lblSubtitle;
		private ToggleButton chipSnap, chipLock;

		// status bar
		private Label lblStatusRecord, lblStatusSize, lblStatusSelected, lblStatusPrinter, lblZoom;
		private Box printerDot;
		/// <summary>
		/// Zoom runs from 0.25 to 8 in steps of 0.25; the initial 2 is replaced by the canvas's own
		/// zoom in the constructor.
		/// </summary>
		private readonly Adjustment zoomAdj = new Adjustment(2, 0.25, 8, 0.25, 1, 0);
		private SpinButton spbCopies;

		// Where the last exported PDF was written, so the file chooser opens there again.
		static string lastPdfFolder;

		/// <summary>
		/// Builds the widget tree, then hooks events, then loads records and paints; the refresh
		/// calls at the end need every widget created by the Build methods.
		/// </summary>
		public LabelDesignerPage(LabelTemplate template = null)
		{
			LabelTheme.ApplyTheme();

			// With no template given, an Item-source label of 50 by 30 is edited.
			this.template = template ?? new LabelTemplate { Source = LabelSource.Item, Width = 50, Height = 30 };
			// Parse may yield null, for example on an empty Definition; the fallback takes the
			// template's size when positive, else 50 by 30.
			this.definition = LabelDefinition.Parse(this.template.Definition)
				?? new LabelDefinition { Width = this.template.Width > 0 ? this.template.Width : 50,
				                         Height = this.template.Height > 0 ? this.template.Height : 30 };
			sampleRow = LabelRowBuilder.GetRows(this.template.Source);

			canvas = new LabelEditor(true, null) {
				ShowGrid = showGrid, ShowRulers = showRulers, SnapToGrid = snapToGrid, Locked = lockElements
			};
			properties = new LabelPropertiesPanel { Source = this.template.Source };
			sheetPanel = new LabelSheetEditor(sheet);

			// These values are written before BuildCanvasArea hooks ValueChanged, so they are not
			// recorded as layout edits.
			spbWidth.Value = definition.Width;
			spbHeight.Value = definition.Height;
			zoomAdj.Value = canvas.Zoom;

			// Classic menu
			var root = new Box(Orientation.Vertical, 0);
			root.AddCssClass(StringTable.CachedString397());
			classicTools = RibbonFactory.BuildPanel(this, out updateClassicTools);
			classicTools.Visible = BusinessDomain.AppConfiguration.UseClassicMenu;
			root.Append(classicTools);
			root.Append(BuildSourceBanner());

			var main = new Box(Orientation.Horizontal, 8) { Vexpand = true, MarginStart = 8, MarginEnd = 8, MarginTop = 8 };
			main.Append(BuildElementTray());
			main.Append(BuildCanvasArea());
			main.Append(BuildRightPad());
			root.Append(main);

			root.Append(BuildStatusBar());
			Add(root);
			root.ShowAll();
			// ShowAll makes every descendant visible, so the configured visibility of the classic
			// tools is applied again after it.
			classicTools.Visible = BusinessDomain.AppConfiguration.UseClassicMenu;
			// So are the filter panel's boxes for its source (nothing picked yet).
			filterPanel.SetPickedItems(null);

			// The configuration object outlives the page, so OnPageClose unsubscribes this
			// handler; the other handlers sit on widgets the page owns.
			BusinessDomain.AppConfiguration.PropertyChanged += onAppConfigurationChanged;
			canvas.SelectionChanged += onSelectionChanged;
			canvas.ElementChanged += onElementChanged;
			canvas.ElementNudged += onElementNudged;
			layersPanel.ElementChosen += onLayerChosen;
			properties.Changed += onPropertiesChanged;
			properties.SourceChanged += onSourceChanged;
			properties.SetElement(null);

			filterPanel.ChangeSource(this.template.Source);
			// The sheet editor gets delegates rather than values, so it reads the current source
			// and size whenever it needs them.
			sheetPanel.SetSources(CurrentSource, CurrentSize);
			sheetPanel.Changed += onSheetChanged;
			filterPanel.Changed += onFilterChanged;
			recordsPanel.RowChosen += (i, row) => SetRecord(i);
			// The records panel can ask for the filter tab, whose index must match the order of
			// pages in BuildRightPad.
			recordsPanel.FilterRequested += (s, e) => sideNotebook.CurrentPage = FilterTab;

			// Tracking starts from the initial layout, so the first edit pushes exactly that state
			// onto undo.
			ResetTracking();
			RefreshRecords();
			RefreshCanvas();
			RefreshSourceBanner();
			UpdatePrinterStatus();
			RefreshView();
		}

		private static Box NewCellBox(Orientation o = Orientation.Vertical)
		{
			var box = new Box(o, 0);
			box.AddCssClass(StringTable.CachedString398());
			return box;
		}

		// A small banner over the canvas while the data source cannot be used.
		Widget BuildSourceBanner()
		{
			sourceBanner = new Box(Orientation.Horizontal, 8) {
				MarginStart = 8, MarginEnd = 8, MarginTop = 6,
				Name = StringTable.CachedString399()
			};
			sourceBanner.Append(new Image {
				IconName = StringTable.CachedString400(), PixelSize = 18,
				Valign = Align.Start
			});
			lblSourceBanner = new Label {
				Xalign = 0, Wrap = true, Hexpand = true, Name = StringTable.CachedString401()
			};
			lblSourceBanner.AddCssClass(StringTable.CachedString402());
			sourceBanner.Append(lblSourceBanner);
			return sourceBanner;
		}

		/// <summary>
		/// Shows the banner with LabelSources' text only while the source is reported unavailable;
		/// CanPrint and DoSwitch use the same check.
		/// </summary>
		void RefreshSourceBanner()
		{
			bool picked = LabelSources.IsAvailable(template.Source);
			lblSourceBanner.Text = picked ? string.Empty : LabelSources.GetDisplayText(template.Source);
			sourceBanner.Visible = !picked;
		}

		// The layer list, with the symbols below it. Each click places a symbol on the label.
		Widget BuildElementTray()
		{
			var box = NewCellBox(Orientation.Vertical);
			box.WidthRequest = 250;
			box.Append(new ScrolledWindow {
				HscrollbarPolicy = PolicyType.Never, VscrollbarPolicy = PolicyType.Automatic,
				Vexpand = true, Child = layersPanel
			});

			var symbols = new SymbolPicker { Vexpand = true, HeightRequest = 260 };
			symbols.SymbolChosen += AddSymbol;
			var title = new Label { Text = Translator.GetString(StringTable.CachedString403()) };
			title.AddCssClass(StringTable.CachedString225());
			symbolsExpander = new Expander(string.Empty) {
				LabelWidget = title, Child = symbols, MarginStart = 6, MarginEnd = 6, MarginBottom = 6
			};
			box.Append(new Separator(Orientation.Horizontal));
			box.Append(symbolsExpander);
			return box;
		}

		/// <summary>
		/// Places the chosen symbol as a 15 by 15 image at 5,5, records the addition as one undo
		/// step, then selects it and shows its properties.
		/// </summary>
		void AddSymbol(LabelResource symbol)
		{
			var el = new LabelElement { Type = StringTable.CachedString233(), Image = symbol.Address,
				X = 5, Y = 5, Width = 15, Height = 15 };
			definition.Elements.Add(el);
			onLayoutChanged();
			canvas.Selected = el;
			properties.SetElement(el);
			RefreshCanvas();
		}

		Widget BuildCanvasArea()
		{
			var box = NewCellBox(Orientation.Vertical);
			box.Hexpand = true;

			// Header: the label's name, its width × height fields, with the snap and lock toggles
			// beside them.
			var header = new Box(Orientation.Horizontal, 6) { MarginStart = 12, MarginEnd = 12, MarginTop = 8, MarginBottom = 8 };
			var titleBox = new Box(Orientation.Vertical, 2) { Hexpand = true };
			var subLine = new Box(Orientation.Horizontal, 6);
			txtName.Text = template.Name ?? string.Empty;
			txtName.PlaceholderText = Translator.GetString(StringTable.CachedString404());
			txtName.HasFrame = false;
			txtName.Hexpand = true;
			txtName.AddCssClass(StringTable.CachedString405());
			txtName.Changed += onNameChanged;
			subLine.Append(txtName);
			spbWidth.TooltipText = Translator.GetString(StringTable.CachedString406());
			spbWidth.ValueChanged += onWidthChanged;
			spbHeight.TooltipText = Translator.GetString(StringTable.CachedString407());
			spbHeight.ValueChanged += onHeightChanged;
			subLine.Append(spbWidth);
			subLine.Append(new Label { Text = StringTable.CachedString217() });
			subLine.Append(spbHeight);
			subLine.Append(new Label { Text = StringTable.CachedString408() });
			titleBox.Append(subLine);
			lblSubtitle = new Label { Xalign = 0, MarginStart = 4, Ellipsize = Pango.EllipsizeMode.End };
			lblSubtitle.AddCssClass(StringTable.CachedString229());
			titleBox.Append(lblSubtitle);
			header.Append(titleBox);
			chipSnap = Chip(Translator.GetString(StringTable.CachedString52()));
			chipSnap.Clicked += onSnapClicked;
			header.Append(chipSnap);
			chipLock = Chip(string.Empty);
			chipLock.Clicked += onLockClicked;
			header.Append(chipLock);
			box.Append(header);
			box.Append(new Separator(Orientation.Horizontal));

			canvas.Hexpand = true;
			canvas.Vexpand = true;
			canvas.TooltipText = Translator.GetString(StringTable.CachedString409());
			box.Append(canvas);
			return box;
		}

		static ToggleButton Chip(string text)
		{
			var c = new ToggleButton { Label = text, Valign = Align.Center };
			c.AddCssClass(StringTable.CachedString410());
			return c;
		}

		void RefreshHeader()
		{
			// A null Elements list counts as zero elements in the subtitle.
			int elements = definition.Elements?.Count ?? 0;
			lblSubtitle.Text = string.Format(Translator.GetString(StringTable.CachedString411()), LabelSources.GetTitle(template.Source))
				+ StringTable.CachedString209() + string.Format(Translator.GetString(StringTable.CachedString412()), elements);
		}

		Widget BuildRightPad()
		{
			var box = NewCellBox(Orientation.Vertical);
			box.WidthRequest = 400;

			// Pages are appended in the order 0 to 3 that ElementTab, RecordsTab, SheetTab and
			// FilterTab name; reordering them breaks every tab switch in the page.
			var notebook = new Notebook { Vexpand = true };
			notebook.AppendPage(Scrolled(properties), new Label { Text = Translator.GetString(StringTable.CachedString283()) });
			notebook.AppendPage(recordsPanel, new Label { Text = Translator.GetString(StringTable.CachedString413()) });
			notebook.AppendPage(Scrolled(sheetPanel), new Label { Text = Translator.GetString(StringTable.CachedString414()) });
			notebook.AppendPage(Scrolled(filterPanel), new Label { Text = Translator.GetString(StringTable.CachedString415()) });
			sideNotebook = notebook;
			box.Append(notebook);
			box.Append(BuildActionsPanel());

			// Once idle, the pad lands on the records page.
			GLib.Idle.Add(() => { notebook.CurrentPage = RecordsTab; return false; });
			return box;
		}

		static ScrolledWindow Scrolled(Widget child)
		{
			return new ScrolledWindow { HscrollbarPolicy = PolicyType.Never, VscrollbarPolicy = PolicyType.Automatic, Child = child, Vexpand = true };
		}

		// The print actions, pinned under the side pad instead of being buried in a tab.
		Widget BuildActionsPanel()
		{
			var panel = new Box(Orientation.Vertical, 8);
			panel.AddCssClass(StringTable.CachedString416());

			var buttons = new Box(Orientation.Horizontal, 6) { Homogeneous = true };
			var btnPrint = ActionButton(StringTable.CachedString63(), Translator.GetString(StringTable.CachedString62()), StringTable.CachedString417());
			btnPrint.Name = StringTable.CachedString418();
			btnPrint.AddCssClass(StringTable.CachedString419());
			btnPrint.AddCssClass(StringTable.CachedString420());
			btnPrint.TooltipText = Translator.GetString(StringTable.CachedString421());
			btnPrint.Clicked += onDialogClicked;
			var btnLabeler = ActionButton(StringTable.CachedString65(), Translator.GetString(StringTable.CachedString64()));
			btnLabeler.Name = StringTable.CachedString422();
			btnLabeler.TooltipText = Translator.GetString(StringTable.CachedString423());
			btnLabeler.Clicked += onLabelerClicked;
			var btnPdf = ActionButton(StringTable.CachedString67(), Translator.GetString(StringTable.CachedString424()));
			btnPdf.Name = StringTable.CachedString425();
			btnPdf.TooltipText = Translator.GetString(StringTable.CachedString426());
			btnPdf.Clicked += onPdfClicked;
			buttons.Append(btnPrint); buttons.Append(btnLabeler); buttons.Append(btnPdf);
			panel.Append(buttons);

			var copies = new Box(Orientation.Horizontal, 8);
			copies.Append(new Label { Text = Translator.GetString(StringTable.CachedString427()), Xalign = 0 });
			// Math.Max keeps the field at 1 or more even when sheet.Copies holds zero or a
			// negative count.
			spbCopies = new SpinButton(1, 100000, 1) { Digits = 0, Value = Math.Max(1, sheet.Copies),
				Name = StringTable.CachedString428() };
			spbCopies.TooltipText = Translator.GetString(StringTable.CachedString355());
			spbCopies.ValueChanged += onCopiesChanged;
			copies.Append(spbCopies);
			panel.Append(copies);

			return panel;
		}

		static Button ActionButton(string icon, string text, string tint = null)
		{
			var content = new Box(Orientation.Horizontal, 6) { Halign = Align.Center };
			// Without a tint the icon takes the palette's Link colour.
			content.Append(TablerIcons.Image(icon, tint ?? AppStyle.Hex(AppStyle.Palette.Link), 18));
			content.Append(new Label { Text = text });
			return new Button { Child = content };
		}

		Widget BuildStatusBar()
		{
			var status = new Box(Orientation.Horizontal, 18);
			status.AddCssClass(StringTable.CachedString429());

			lblStatusRecord = new Label { Name = StringTable.CachedString430() };
			lblStatusSize = new Label();
			lblStatusSelected = new Label { Ellipsize = Pango.EllipsizeMode.End, MaxWidthChars = 40 };
			status.Append(lblStatusRecord);
			status.Append(lblStatusSize);
			status.Append(lblStatusSelected);
			// An expanding empty box pushes the printer and zoom cells to the right end.
			status.Append(new Box(Orientation.Horizontal, 0) { Hexpand = true });

			var printerCell = new Box(Orientation.Horizontal, 6);
			printerDot = new Box(Orientation.Horizontal, 0) { Valign = Align.Center };
			printerDot.AddCssClass(StringTable.CachedString431());
			lblStatusPrinter = new Label();
			printerCell.Append(printerDot);
			printerCell.Append(lblStatusPrinter);
			status.Append(printerCell);

			var zoomCell = new Box(Orientation.Horizontal, 2);
			var btnZoomFit = new Button { Child = TablerIcons.Image(StringTable.CachedString57(), AppStyle.Hex(AppStyle.Palette.InkMuted), 14), TooltipText = Translator.GetString(StringTable.CachedString56()) };
			btnZoomFit.Clicked += onZoomFitClicked;
			var btnZoomOut = new Button { Label = StringTable.CachedString432(), TooltipText = Translator.GetString(StringTable.CachedString60()) };
			btnZoomOut.Clicked += onZoomOutClicked;
			// The scale and the three zoom buttons all move zoomAdj; onZoomValueChanged alone
			// passes the value to the canvas.
			var scale = new Scale(Orientation.Horizontal, zoomAdj) { DrawValue = false, WidthRequest = 130, Valign = Align.Center };
			var btnZoomIn = new Button { Label = StringTable.CachedString210(), TooltipText = Translator.GetString(StringTable.CachedString58()) };
			btnZoomIn.Clicked += onZoomInClicked;
			lblZoom = new Label { WidthChars = 6, Xalign = 1 };
			zoomAdj.ValueChanged += onZoomValueChanged;
			zoomCell.Append(btnZoomFit); zoomCell.Append(btnZoomOut); zoomCell.Append(scale); zoomCell.Append(btnZoomIn); zoomCell.Append(lblZoom);
			status.Append(zoomCell);

			// Needs lblZoom, so it runs only after the zoom cell is built.
			UpdateZoomLabel();
			return status;
		}

		void UpdateZoomLabel()
		{
			// Shows the factor as a percentage: a zoom of 1.25 becomes 125 before the format and
			// suffix are applied.
			lblZoom.Text = (zoomAdj.Value * 100).ToString(StringTable.CachedString433(), CultureInfo.CurrentCulture) + StringTable.CachedString434();
		}

		void UpdateStatus()
		{
			// The record is shown one-based against the larger of the filter count and the loaded
			// rows, since loaded rows are capped; e.g. index 4 with 300 loaded of 1200 matching
			// gives 5 of 1200.
			lblStatusRecord.Text = record >= 0
				? string.Format(Translator.GetString(StringTable.CachedString436()), record + 1, Math.Max(filterPanel.Count, records.Count))
				: Translator.GetString(StringTable.CachedString435());
			lblStatusSize.Text = string.Format(Translator.GetString(StringTable.CachedString437()),
				FormatNum(definition.Width) + StringTable.CachedString438() + FormatNum(definition.Height));
			lblStatusSelected.Text = canvas.Selected == null ? string.Empty
				: string.Format(Translator.GetString(StringTable.CachedString439()), LabelElementPicker.GetElementText(canvas.Selected, template.Source));
		}

		static string FormatNum(double v) => v.ToString(StringTable.CachedString440(), CultureInfo.CurrentCulture);

		/// <summary>
		/// A failed device lookup is logged and treated like no printer; the dot's CSS class is
		/// added whenever no printer is found or the one found is disabled.
		/// </summary>
		void UpdatePrinterStatus()
		{
			Device printer = null;
			try { printer = BarcodePrinting.FindFirstDevice(); }
			catch (Exception ex) { ErrorHandling.LogException(ex, ErrorSeverity.Medium); }
			lblStatusPrinter.Text = printer == null ? Translator.GetString(StringTable.CachedString441()) : printer.Name;
			if (printer != null && printer.Enabled)
				printerDot.RemoveCssClass(StringTable.CachedString442());
			else
				printerDot.AddCssClass(StringTable.CachedString442());
		}

		void onAppConfigurationChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only one configuration property is acted on; other changes are ignored.
			if (e.PropertyName == StringTable.CachedString443())
				classicTools.Visible = BusinessDomain.AppConfiguration.UseClassicMenu;
		}

		// Brings the header chips, the status bar and the toolbars in step with the view state.
		void RefreshView()
		{
			// The chips are written under syncing so their Clicked handlers, if these writes raise
			// them, do not set the toggles again.
			syncing = true;
			chipSnap.Active = snapToGrid;
			chipLock.Active = lockElements;
			chipLock.Label = lockElements ? Translator.GetString(StringTable.CachedString445()) : Translator.GetString(StringTable.CachedString444());
			syncing = false;

			UpdateStatus();
			updateClassicTools?.Invoke();
			RibbonContextualTabs.Update();
		}

		/// <summary>
		/// The selection counts only while it is still an element of the current definition, so
		/// actions never work on an element no longer in the list.
		/// </summary>
		internal bool HasSelection => canvas.Selected != null && definition.Elements.Contains(canvas.Selected);
		internal bool CanUndo => undo.Count > 0;
		internal bool CanRedo => redo.Count > 0;
		internal bool CanPrint => LabelSources.IsAvailable(template.Source);

		/// <summary>
		/// Each setter writes the static field and the canvas together, so later pages also start
		/// with the new value, then refreshes the chips and status.
		/// </summary>
		internal bool ShowGrid { get => showGrid; set { showGrid = canvas.ShowGrid = value; RefreshView(); } }
		internal bool ShowRulers { get => showRulers; set { showRulers = canvas.ShowRulers = value; RefreshView(); } }
		internal bool SnapToGrid { get => snapToGrid; set { snapToGrid = canvas.SnapToGrid = value; RefreshView(); } }
		internal bool LockElements { get => lockElements; set { lockElements = canvas.Locked = value; RefreshView(); } }

		internal void AddElementKind(string kind) => AddElement(kind);

		internal void FocusSymbols()
		{
			symbolsExpander.Expanded = true;
			symbolsExpander.GrabFocus();
		}

		internal void PrintFromDialog() => DoSwitch(PrintTarget.Dialog);
		internal void PrintToLabeler() => DoSwitch(PrintTarget.Labeler);
		internal void ExportPdf() => DoSwitch(PrintTarget.Pdf);

		internal void SaveTemplate(bool asNew) => TrySaveTemplate(asNew);

		/// <summary>
		/// Multiplies and clamps to the adjustment's range: 2 × 1.25 gives 2.5, while 8 × 1.25
		/// gives 10 and is held at 8.
		/// </summary>
		internal void ZoomBy(double factor) => zoomAdj.Value = Math.Max(zoomAdj.Lower, Math.Min(zoomAdj.Upper, zoomAdj.Value * factor));
		/// <summary>
		/// The canvas's fit zoom is clamped to 0.25 to 8 as well.
		/// </summary>
		internal void ZoomToFit() => zoomAdj.Value = Math.Max(zoomAdj.Lower, Math.Min(zoomAdj.Upper, canvas.ComputeFitZoom()));
		internal void BringToFront() => Restack(true);
		internal void SendToBack() => Restack(false);

		/// <summary>
		/// Moves the selected element to the end of the element list for BringToFront or to index 0
		/// for SendToBack, then records the change.
		/// </summary>
		void Restack(bool toFront)
		{
			var element = canvas.Selected;
			if (!HasSelection)
				return;
			definition.Elements.Remove(element);
			if (toFront)
				definition.Elements.Add(element);
			else
				definition.Elements.Insert(0, element);
			onLayoutChanged();
			RefreshCanvas();
		}

		internal void DuplicateSelected()
		{
			if (!HasSelection)
				return;
			// The copy is moved 2 units right and down so it does not lie exactly over the
			// original.
			var copy = canvas.Selected.Copy();
			copy.X += 2;
			copy.Y += 2;
			definition.Elements.Add(copy);
			onLayoutChanged();
			canvas.Selected = copy;
			RefreshCanvas();
		}

		internal void DeleteSelected()
		{
			if (!HasSelection)
				return;
			definition.Elements.Remove(canvas.Selected);
			// The selection is cleared before the change is recorded, so the refreshed status
			// shows no selected element.
			canvas.Selected = null;
			onLayoutChanged();
			RefreshCanvas();
		}

		internal void AlignSelected(string side)
		{
			if (!HasSelection)
				return;
			var element = canvas.Selected;

			// Counts quarter turns modulo 4 even for negative angles: -90 gives -1 % 4 = -1, plus
			// 4 is 3, so the element counts as sideways and its width and height swap.
			int quarterTurns = ((int)Math.Round(element.Rotation / 90) % 4 + 4) % 4;
			bool sideways = quarterTurns == 1 || quarterTurns == 3;
			double w = sideways ? element.Height : element.Width;
			double h = sideways ? element.Width : element.Height;
			// Worked case: a 20 by 10 element at 90 degrees gives w = 10, h = 20, gx = 5 and gy =
			// -5; on a 50-wide label the third X branch sets X to 50 - 10 + 5 = 45.
			double gx = (element.Width - w) / 2, gy = (element.Height - h) / 2;
			// The first three side values set X and the last three set Y; any other value changes
			// neither, yet the rounding and recording below still run.
			if (side == StringTable.CachedString269()) element.X = gx;
			else if (side == StringTable.CachedString270()) element.X = (definition.Width - w) / 2 + gx;
			else if (side == StringTable.CachedString271()) element.X = definition.Width - w + gx;
			else if (side == StringTable.CachedString273()) element.Y = gy;
			else if (side == StringTable.CachedString274()) element.Y = (definition.Height - h) / 2 + gy;
			else if (side == StringTable.CachedString275()) element.Y = definition.Height - h + gy;

			// Positions are rounded to one decimal, so 12.345 becomes 12.3.
			element.X = Math.Round(element.X * 10) / 10;
			element.Y = Math.Round(element.Y * 10) / 10;
			onLayoutChanged();
			properties.SetElement(element);
			RefreshCanvas();
		}

		public override string PageTitle => string.Format(Translator.GetString(StringTable.CachedString446()), string.IsNullOrEmpty(template.Name) ? Translator.GetString(StringTable.CachedString447()) : template.Name);
		protected override string PageDescription => StringTable.CachedString448();

		protected override void OnPageCloseRequested(object sender, Warehouse.Component.WorkBook.WorkBookPageCloseArgs args)
		{
			if (!dirty)
				return;
			var response = Warehouse.Presentation.Dialogs.Message.ShowDialog(
				Translator.GetString(StringTable.CachedString449()), string.Empty, Translator.GetString(StringTable.CachedString450()), StringTable.CachedString451(),
				MessageButtons.Cancel | MessageButtons.No | MessageButtons.Yes);
			if (response == ResponseType.Cancel)
				args.Canceled = true;
			else if (response == ResponseType.Yes && !TrySaveTemplate(false))
				args.Canceled = true;
		}

		protected override void OnPageClose()
		{
			// Detaches from the long-lived configuration object so a closed page no longer
			// receives its events.
			BusinessDomain.AppConfiguration.PropertyChanged -= onAppConfigurationChanged;
			base.OnPageClose();
		}

		public override void OnPageShown()
		{
			base.OnPageShown();
			// The printer may have been set up elsewhere while the page was hidden, so its status
			// is read again.
			UpdatePrinterStatus();
			RefreshView();
		}

		internal void NewTemplate()
		{
			if (!ConfirmLeave())
				return;
			template = new LabelTemplate { Source = LabelSource.Item, Width = 50, Height = 30 };
			definition = new LabelDefinition { Width = 50, Height = 30 };
			ResetTracking();
			dirty = false;
			AfterTemplateSwitched();
		}

		internal void OpenTemplate()
		{
			if (!ConfirmLeave())
				return;
			using (var chooser = new LabelPicker())
			{
				// Leaving the chooser without OK, or with no template picked, changes nothing.
				if (chooser.Run() != ResponseType.Ok || chooser.SelectedId < 0)
					return;
				var loaded = LabelTemplate.GetById(chooser.SelectedId);
				if (loaded == null)
					return;
				template = loaded;
				// A definition that fails to parse is replaced by an empty one of the stored size.
				definition = LabelDefinition.Parse(loaded.Definition) ?? new LabelDefinition { Width = loaded.Width, Height = loaded.Height };
				ResetTracking();
				dirty = false;
				AfterTemplateSwitched();
			}
		}

		bool TrySaveTemplate(bool asNew)
		{
			try
			{
				if (asNew || string.IsNullOrWhiteSpace(template.Name))
				{
					using (var entry = new MessageEntry(Translator.GetString(StringTable.CachedString452()), StringTable.CachedString453(), Translator.GetString(StringTable.CachedString454()), string.Empty))
					{
						entry.Text = asNew ? string.Empty : (template.Name ?? string.Empty);
						if (entry.Run() != ResponseType.Ok)
							return false;
						string name = entry.Text.Trim();
						if (name.Length == 0)
							return false;
						if (asNew)
							template = new LabelTemplate { Source = template.Source };
						template.Name = name;
					}
				}
				template.Width = definition.Width;
				template.Height = definition.Height;
				template.Definition = LabelDefinition.Serialise(definition);
				// With no user logged in the user id is stored as 0.
				template.UserId = BusinessDomain.LoggedUser?.Id ?? 0;
				template.CommitChanges();
				dirty = false;
				// The name is echoed back under syncing so onNameChanged does not mark the
				// just-saved page dirty again.
				syncing = true;
				txtName.Text = template.Name ?? string.Empty;
				syncing = false;
				return true;
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, ErrorSeverity.High);
				MessageError.ShowDialog(ex.Message, ErrorSeverity.High, ex, MessageButtons.Ok);
				return false;
			}
		}

		internal void DeleteTemplate()
		{
			// A negative Id means the template was never saved, so there is nothing to delete and
			// a blank label is started instead.
			if (template.Id < 0)
			{
				NewTemplate();
				return;
			}
			if (Warehouse.Presentation.Dialogs.Message.ShowDialog(
				    Translator.GetString(StringTable.CachedString455()), string.Empty, Translator.GetString(StringTable.CachedString456()),
				    StringTable.CachedString451(), MessageButtons.No | MessageButtons.Yes) != ResponseType.Yes)
				return;
			try
			{
				LabelTemplate.Delete(template.Id);
				NewTemplate();
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, ErrorSeverity.High);
				MessageError.ShowDialog(ex.Message, ErrorSeverity.High, ex, MessageButtons.Ok);
			}
		}

		// true when it is all right to discard unsaved changes
		bool ConfirmLeave()
		{
			if (!dirty)
				return true;
			var response = Warehouse.Presentation.Dialogs.Message.ShowDialog(
				Translator.GetString(StringTable.CachedString449()), string.Empty, Translator.GetString(StringTable.CachedString457()), StringTable.CachedString451(),
				MessageButtons.No | MessageButtons.Yes);
			return response == ResponseType.Yes;
		}

		// Reads a label layout out of an RTF file and opens it in the canvas, then reports the
		// place-holders it held and those that name no known field.
		internal void ImportTrix()
		{
			if (!ConfirmLeave())
				return;
			string path;
			if (!PresentationDomain.OSIntegration.ChooseFileForOpen(
				Translator.GetString(StringTable.CachedString460()), null, out path,
				new[] { new FileChooserFilter { Name = Translator.GetString(StringTable.CachedString458()), FileMasks = new[] { StringTable.CachedString459() } } }))
				return;

			string text;
			try
			{
				// Files over 512 KiB, that is 524288 bytes, are refused before being read.
				if (new FileInfo(path).Length > 512 * 1024)
				{ ImportFailed(Translator.GetString(StringTable.CachedString461())); return; }
				text = File.ReadAllText(path);
			}
			catch (Exception ex)
			{
				ImportFailed(ex.Message);
				return;
			}

			IList<string> placeholders;
			LabelDefinition definition = LabelTrixImport.Read(text, out placeholders);
			// A layout that cannot be read, or whose size is below 0.1 or above 1000 on either
			// side, is rejected.
			if (definition == null || definition.Width < 0.1 || definition.Height < 0.1
				|| definition.Width > 1000 || definition.Height > 1000)
			{
				ImportFailed(Translator.GetString(StringTable.CachedString462()));
				return;
			}

			// The import becomes a new unsaved Item-source template named after the file; the
			// local definition here shadows the field, which is assigned next.
			template = new LabelTemplate { Name = Path.GetFileNameWithoutExtension(path),
				Source = LabelSource.Item, Width = definition.Width, Height = definition.Height };
			this.definition = definition;
			ResetTracking();
			AfterTemplateSwitched();
			// Set after AfterTemplateSwitched, since the imported layout has not been saved yet.
			dirty = true;

			// Each place-holder the reader reported becomes one translated note.
			var notes = placeholders.Select(p => Translator.GetString(p)).ToList();
			var known = new HashSet<string>(LabelFieldCatalog.BuildFieldList(LabelSource.Item).Select(c => c.Name),
				StringComparer.OrdinalIgnoreCase);
			// Field names are taken from the first group of each pattern match in element texts,
			// kept only when absent from the Item field list, and deduplicated without regard to
			// case.
			var unknown = definition.Elements.SelectMany(e => Regex.Matches(e.Text ?? string.Empty, StringTable.CachedString237())
					.Cast<Match>().Select(match => match.Groups[1].Value))
				.Where(name => !known.Contains(name)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
			if (unknown.Count > 0)
				notes.Add(string.Format(Translator.GetString(StringTable.CachedString463()),
					string.Join(StringTable.CachedString464(), unknown.Select(n => StringTable.CachedString496() + n + StringTable.CachedString295()))));
			// The dialog appears only when there is at least one note or unknown field.
			if (notes.Count > 0)
				Warehouse.Presentation.Dialogs.Message.ShowDialog(
					Translator.GetString(StringTable.CachedString465()), string.Empty,
					Translator.GetString(StringTable.CachedString466()) + Environment.NewLine + StringTable.CachedString467() +
					string.Join(Environment.NewLine + StringTable.CachedString467(), notes),
					StringTable.CachedString468(), MessageButtons.Ok);
		}

		static void ImportFailed(string reason)
		{
			Warehouse.Presentation.Dialogs.Message.ShowDialog(Translator.GetString(StringTable.CachedString465()), string.Empty,
				reason, StringTable.CachedString469(), MessageButtons.Ok);
		}

		// Reset after switching template: reloads the records, the sheet and the sample, and
		// repaints everything.
		void AfterTemplateSwitched()
		{
			// Widget writes run under syncing so onNameChanged and the size handlers do not record
			// them as edits.
			syncing = true;
			txtName.Text = template.Name ?? string.Empty;
			spbWidth.Value = definition.Width;
			spbHeight.Value = definition.Height;
			properties.Source = template.Source;
			filterPanel.ChangeSource(template.Source);
			syncing = false;
			// Records are reloaded after the filter panel has switched to the new source, then the
			// stale selection is dropped before repainting.
			RefreshRecords();
			canvas.Selected = null;
			properties.SetElement(null);
			sheetPanel.UpdateComputedLabel();
			RefreshCanvas();
			RefreshView();
			RefreshSourceBanner();
		}

		void AddElement(string kind)
		{
			var element = NewElement(kind);
			definition.Elements.Add(element);
			onLayoutChanged();
			canvas.Selected = element;
			properties.SetElement(element);
			RefreshCanvas();
		}

		/// <summary>
		/// Every element starts at 5,5 with a 30 by 8 box that each kind then adjusts; three of the
		/// kinds share one Type and differ only in size, symbology and whether text is shown.
		/// </summary>
		static LabelElement NewElement(string kind)
		{
			var el = new LabelElement { X = 5, Y = 5, Width = 30, Height = 8 };
			if (kind == StringTable.CachedString5())
			{
				el.Type = StringTable.CachedString5(); el.Text = StringTable.CachedString68();
			}
			else if (kind == StringTable.CachedString231())
			{
				el.Type = StringTable.CachedString231(); el.Text = StringTable.CachedString472(); el.Width = 40;
			}
			else if (kind == StringTable.CachedString232())
			{
				el.Type = StringTable.CachedString232(); el.Text = StringTable.CachedString473();
				el.Width = 25; el.Height = 10; el.FontSize = 12; el.Multiplier = 1;
			}
			else if (kind == StringTable.CachedString74())
			{
				el.Type = StringTable.CachedString74(); el.Text = StringTable.CachedString474();
				el.Width = 40; el.Height = 15; el.Symbology = Symbology.Code128; el.ShowText = true;
			}
			else if (kind == StringTable.CachedString470())
			{
				el.Type = StringTable.CachedString74(); el.Text = StringTable.CachedString474();
				el.Width = 18; el.Height = 18; el.Symbology = Symbology.QR; el.ShowText = false;
			}
			else if (kind == StringTable.CachedString471())
			{
				el.Type = StringTable.CachedString74(); el.Text = StringTable.CachedString474();
				el.Width = 16; el.Height = 16; el.Symbology = Symbology.DataMatrix; el.ShowText = false;
			}
			else if (kind == StringTable.CachedString233())
			{
				el.Type = StringTable.CachedString233(); el.Width = 20; el.Height = 20;
			}
			else if (kind == StringTable.CachedString80())
			{
				// This kind is made with a height of 0, so only its 30-unit width and 0.3 stroke
				// give it extent.
				el.Type = StringTable.CachedString80(); el.Width = 30; el.Height = 0; el.Stroke = StringTable.CachedString475(); el.StrokeWidth = 0.3;
			}
			else if (kind == StringTable.CachedString235())
			{
				el.Type = StringTable.CachedString235(); el.Width = 25; el.Height = 15; el.Stroke = StringTable.CachedString475(); el.StrokeWidth = 0.3;
			}
			else if (kind == StringTable.CachedString234())
			{
				el.Type = StringTable.CachedString234(); el.Width = 20; el.Height = 20; el.Stroke = StringTable.CachedString475(); el.StrokeWidth = 0.3;
			}
			else
			{
				el.Type = StringTable.CachedString5(); el.Text = StringTable.CachedString68();
			}
			return el;
		}

		// All layout mutation routes through here: refresh the serialised definition, remember the
		// previous one so the change can be undone, mark unsaved. A commit key groups several
		// changes of one drag into a single undo step.
		void onLayoutChanged(object key = null)
		{
			string now = LabelDefinition.Serialise(definition);
			// A change that leaves the serialised layout as it was is ignored and does not touch
			// the key.
			if (now == committed)
				return;
			// Worked case: the first edit with key k pushes the prior snapshot; further edits with
			// the same k only move committed forward, so one undo returns to the state before the
			// first. A null key always pushes.
			if (key == null || !object.Equals(key, commitKey))
				undo.Push(committed);
			committed = now;
			commitKey = key;
			// A new edit after an undo discards what could have been redone.
			redo.Clear();
			MarkDirty();
			RefreshView();
		}

		// The history is tied to the current layout; entering a fresh one starts it over.
		void ResetTracking()
		{
			undo.Clear();
			redo.Clear();
			committed = LabelDefinition.Serialise(definition);
			commitKey = null;
		}

		internal void Undo()
		{
			if (undo.Count == 0)
				return;
			redo.Push(LabelDefinition.Serialise(definition));
			// Current state goes onto redo before the popped snapshot is applied; if the snapshot
			// fails to parse, the definition stays as it is.
			definition = LabelDefinition.Parse(undo.Pop()) ?? definition;
			RestoreLayout();
		}

		internal void Redo()
		{
			if (redo.Count == 0)
				return;
			// Mirror of Undo: the current state moves to undo and the popped redo snapshot is
			// applied.
			undo.Push(LabelDefinition.Serialise(definition));
			definition = LabelDefinition.Parse(redo.Pop()) ?? definition;
			RestoreLayout();
		}

		// Applies the snapshot now in the definition and clears the selection.
		void RestoreLayout()
		{
			// The restored snapshot becomes the new baseline and the key is cleared, so the next
			// edit starts a separate undo step.
			committed = LabelDefinition.Serialise(definition);
			commitKey = null;
			syncing = true;
			spbWidth.Value = definition.Width;
			spbHeight.Value = definition.Height;
			syncing = false;
			canvas.Selected = null;
			properties.SetElement(null);
			// Any undo or redo marks the page dirty, even one that returns to the saved layout.
			MarkDirty();
			RefreshCanvas();
			RefreshView();
		}

		// Redraws the design, then the layers, the title and the status bar.
		void RefreshCanvas()
		{
			// The canvas is given the current definition together with the current sample row.
			canvas.SetDefinition(definition, sampleRow);
			layersPanel.Refresh(definition, template.Source, canvas.Selected);
			RefreshHeader();
			UpdateStatus();
		}

		// Preview draws the filtered records, one per label; without a filter it shows a
		// representative row.
		void RefreshRecords()
		{
			// With an empty filter no rows are loaded and the canvas falls back to the sample row;
			// otherwise up to 300 rows are fetched, passing whether the layout refers to one
			// particular field.
			records = filterPanel.Filter.IsEmpty
				? new List<IDictionary<string, string>>()
				: filterPanel.QueryRows(ReferencesField(StringTable.CachedString131()), 300);
			recordsPanel.SetRows(records, filterPanel.Count, template.Source, SourceWithoutRecords(template.Source));
			// The first row is shown when any were loaded, otherwise -1 selects the sample row.
			SetRecord(records.Count > 0 ? 0 : -1);
		}

		void SetRecord(int index)
		{
			// Out-of-range indexes fall back to -1; e.g. asking for 5 with three rows shows the
			// sample row.
			@record = index >= 0 && index < records.Count ? index : -1;
			sampleRow = @record >= 0 ? records[@record] : LabelRowBuilder.GetRows(template.Source);
			recordsPanel.SelectVisibleRow(@record);
			RefreshCanvas();
		}

		bool ReferencesField(string name)
		{
			// Matches case-insensitively when any element's text contains the table prefix
			// followed by the name; null texts count as empty.
			return definition.Elements.Any(e => (e.Text ?? string.Empty).IndexOf(StringTable.CachedString496() + name, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		public void ApplyItemSource(IEnumerable<Item> items)
		{
			// The source switch applies only to an unsaved, empty label; the items are shown in
			// the filter panel and the records tab is brought forward either way.
			SwitchSource(LabelSource.Item);
			filterPanel.ShowItems(items);
			if (sideNotebook != null)
				sideNotebook.CurrentPage = RecordsTab;
		}

		public void ApplyOperationSource(Operation transaction)
		{
			SwitchSource(LabelSource.Operation);
			// An operation source gets a default copies field only when none is set, so an
			// existing choice is kept.
			if (string.IsNullOrEmpty(sheet.CopiesField))
			{
				sheet.CopiesField = StringTable.CachedString137();
				sheetPanel.Reload();
			}
			filterPanel.ShowOperation(transaction);
			if (sideNotebook != null)
				sideNotebook.CurrentPage = RecordsTab;
		}

		public void ApplyItemSource(IEnumerable<Partner> partners)
		{
			SwitchSource(LabelSource.Partner);
			filterPanel.ShowPartners(partners);
			if (sideNotebook != null)
				sideNotebook.CurrentPage = RecordsTab;
		}

		// Swaps the data source to the context that was opened, when nothing has been designed
		// yet.
		void SwitchSource(LabelSource source)
		{
			// Only an unsaved template with no elements is switched, and only when the source
			// differs; unlike ChangeSource this does not mark the page dirty.
			if (template.Id >= 0 || definition.Elements.Count > 0 || template.Source == source)
				return;
			template.Source = source;
			properties.Source = source;
			properties.SetElement(canvas.Selected);
			filterPanel.ChangeSource(source);
			sheetPanel.Reload();
			RefreshRecords();
			RefreshSourceBanner();
			RefreshCanvas();
		}

		void MarkDirty() => dirty = true;

		/// <summary>
		/// Runs when the properties panel changes the source; a copies field that the new source's
		/// field list lacks, compared without regard to case, is cleared.
		/// </summary>
		void ChangeSource(LabelSource source)
		{
			if (template.Source == source)
				return;
			template.Source = source;
			MarkDirty();
			if (!string.IsNullOrEmpty(sheet.CopiesField))
			{
				bool fieldExists = LabelFieldCatalog.BuildFieldList(source)
					.Any(c => string.Equals(c.Name, sheet.CopiesField, StringComparison.OrdinalIgnoreCase));
				if (!fieldExists)
					sheet.CopiesField = null;
			}
			sheetPanel.Reload();
			filterPanel.ChangeSource(source);
			RefreshRecords();
			RefreshSourceBanner();
			RefreshCanvas();
		}

		static string SourceWithoutRecords(LabelSource source)
		{
			switch (source)
			{
				case LabelSource.Operation: return Translator.GetString(StringTable.CachedString476());
				case LabelSource.Partner: return Translator.GetString(StringTable.CachedString477());
				case LabelSource.Remission: return Translator.GetString(StringTable.CachedString478());
				default: return Translator.GetString(StringTable.CachedString479());
			}
		}

		private enum PrintTarget { Dialog, Labeler, Pdf }

		/// <summary>
		/// Checks source availability, loads up to 2000 rows, then hands the definition, sheet and
		/// rows to the chosen output; any exception is logged and shown, and nothing is printed.
		/// </summary>
		void DoSwitch(PrintTarget target)
		{
			if (!LabelSources.IsAvailable(template.Source))
			{
				Warehouse.Presentation.Dialogs.Message.ShowDialog(Translator.GetString(StringTable.CachedString480()), string.Empty, LabelSources.GetDisplayText(template.Source),
					StringTable.CachedString468(), MessageButtons.Ok);
				return;
			}
			try
			{
				var filter = filterPanel.QueryRows(ReferencesField(StringTable.CachedString131()), 2000);
				// No matching rows stops the print and opens the filter tab so the user can pick
				// some.
				if (filter.Count == 0)
				{
					Warehouse.Presentation.Dialogs.Message.ShowDialog(Translator.GetString(StringTable.CachedString480()), string.Empty, SourceWithoutRecords(template.Source),
						StringTable.CachedString481(), MessageButtons.Ok);
					if (sideNotebook != null)
						sideNotebook.CurrentPage = FilterTab;
					return;
				}

				IReadOnlyList<LabelPrintWarning> warnings;
				if (target == PrintTarget.Labeler)
				{
					// Without a device the user may configure one, but the page returns afterwards
					// without printing, so the print has to be started again.
					if (!BarcodePrinting.HasDevice)
					{
						if (Warehouse.Presentation.Dialogs.Message.ShowDialog(Translator.GetString(StringTable.CachedString480()), string.Empty,
							    Translator.GetString(StringTable.CachedString482()), StringTable.CachedString451(), MessageButtons.No | MessageButtons.Yes) == ResponseType.Yes)
							using (var choose = new ChooseEditDevice())
								choose.Run();
						UpdatePrinterStatus();
						return;
					}
					warnings = BarcodePrinting.PrintLabels(definition, sheet, filter);
				}
				else if (target == PrintTarget.Pdf)
				{
					var chooser = new FileChooserFilter { Name = Translator.GetString(StringTable.CachedString483()), FileMasks = new[] { StringTable.CachedString484() } };
					string initial = (string.IsNullOrWhiteSpace(template.Name) ? StringTable.CachedString485() : template.Name) + StringTable.CachedString486();
					string path;
					// The chooser opens in the folder of the previous export, or on the desktop
					// the first time; cancelling or a blank path stops here.
					if (!PresentationDomain.OSIntegration.ChooseFileForSave(Translator.GetString(StringTable.CachedString66()),
						    lastPdfFolder ?? Environment.GetFolderPath(Environment.SpecialFolder.Desktop), initial, out path, new[] { chooser }) || string.IsNullOrWhiteSpace(path))
						return;
					// The extension is appended when missing, compared without regard to case.
					if (!path.EndsWith(StringTable.CachedString486(), StringComparison.OrdinalIgnoreCase))
						path += StringTable.CachedString486();
					lastPdfFolder = Path.GetDirectoryName(path);
					warnings = LabelPrinter.PrintToFile(definition, sheet, filter, path, null);
					Warehouse.Presentation.Dialogs.Message.ShowDialog(Translator.GetString(StringTable.CachedString66()), string.Empty,
						string.Format(Translator.GetString(StringTable.CachedString487()), path), StringTable.CachedString481(), MessageButtons.Ok);
				}
				else
					warnings = LabelPrinter.Print(definition, sheet, filter, PrintOperationAction.PrintDialog, null);

				// Output warnings are only counted in a message, not listed.
				if (warnings != null && warnings.Count > 0)
					Warehouse.Presentation.Dialogs.Message.ShowDialog(Translator.GetString(StringTable.CachedString480()), string.Empty,
						string.Format(Translator.GetString(StringTable.CachedString488()), warnings.Count), StringTable.CachedString468(), MessageButtons.Ok);
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, ErrorSeverity.High);
				MessageError.ShowDialog(ex.Message, ErrorSeverity.High, ex, MessageButtons.Ok);
			}
		}

		void onSelectionChanged(object o, EventArgs args)
		{
			properties.SetElement(canvas.Selected);
			layersPanel.SelectElement(canvas.Selected);
			// Selecting an element brings the element tab forward; clearing the selection leaves
			// the tab as it is.
			if (canvas.Selected != null && sideNotebook != null)
				sideNotebook.CurrentPage = ElementTab;
			RefreshView();
		}

		void onElementChanged(object o, EventArgs args)
		{
			// Canvas edits pass no key, so each one is its own undo step.
			onLayoutChanged();
			properties.SetElement(canvas.Selected);
			RefreshCanvas();
		}

		// Arrow presses travel together, so a run of them is one step to undo.
		void onElementNudged(object o, EventArgs args)
		{
			// ValueTuple compares its parts, so repeated nudges of the same element share one key,
			// while a nudge of another element or any keyed edit in between starts a new step.
			onLayoutChanged(new ValueTuple<string, LabelElement>(StringTable.CachedString489(), canvas.Selected));
			properties.SetElement(canvas.Selected);
		}

		void onLayerChosen(LabelElement element)
		{
			canvas.Selected = element;
		}

		// Edits of one element group into a single undo step.
		void onPropertiesChanged(object o, EventArgs args)
		{
			// The key is the selected element, so consecutive edits to it merge; with no selection
			// the key is null and every edit is separate.
			onLayoutChanged(canvas.Selected);
			RefreshCanvas();
		}

		void onSourceChanged(object o, EventArgs args) => ChangeSource(properties.Source);

		LabelSource CurrentSource() => template.Source;
		(double, double) CurrentSize() => (definition.Width, definition.Height);

		void onSheetChanged(object o, EventArgs args)
		{
			// Sheet edits mark the page dirty but are not layout changes, so they have no undo
			// step.
			MarkDirty();
			syncing = true;
			// Copies are mirrored into the field under syncing so onCopiesChanged does not write
			// them back and reload the sheet editor.
			spbCopies.Value = Math.Max(1, sheet.Copies);
			syncing = false;
		}

		void onFilterChanged(object o, EventArgs args)
		{
			RefreshRecords();
			RefreshCanvas();
		}

		void onNameChanged(object o, EventArgs args)
		{
			// Name edits mark the page dirty but do not create an undo step.
			if (!syncing)
			{ template.Name = txtName.Text; MarkDirty(); }
		}

		void onWidthChanged(object o, EventArgs args)
		{
			if (!syncing)
			{ definition.Width = spbWidth.Value; sheetPanel.UpdateComputedLabel(); onLayoutChanged(spbWidth); RefreshCanvas(); }
		}

		void onHeightChanged(object o, EventArgs args)
		{
			if (!syncing)
			{ definition.Height = spbHeight.Value; sheetPanel.UpdateComputedLabel(); onLayoutChanged(spbHeight); RefreshCanvas(); }
		}

		void onSnapClicked(object o, EventArgs args) { if (!syncing) SnapToGrid = chipSnap.Active; }
		void onLockClicked(object o, EventArgs args) { if (!syncing) LockElements = chipLock.Active; }
		void onDialogClicked(object o, EventArgs args) => DoSwitch(PrintTarget.Dialog);
		void onLabelerClicked(object o, EventArgs args) => DoSwitch(PrintTarget.Labeler);
		void onPdfClicked(object o, EventArgs args) => DoSwitch(PrintTarget.Pdf);

		void onCopiesChanged(object o, EventArgs args)
		{
			if (syncing)
				return;
			// The field shows no decimals, and the cast drops any fraction.
			sheet.Copies = (int)spbCopies.Value;
			sheetPanel.Reload();
			MarkDirty();
		}

		void onZoomFitClicked(object o, EventArgs args) => ZoomToFit();
		/// <summary>
		/// Zoom out and zoom in are inverse factors: 2 × 0.8 gives 1.6, and 1.6 × 1.25 gives 2
		/// again, unless clamping intervened.
		/// </summary>
		void onZoomOutClicked(object o, EventArgs args) => ZoomBy(0.8);
		void onZoomInClicked(object o, EventArgs args) => ZoomBy(1.25);
		void onZoomValueChanged(object o, EventArgs args)
		{
			canvas.Zoom = zoomAdj.Value;
			UpdateZoomLabel();
		}
	}
}
