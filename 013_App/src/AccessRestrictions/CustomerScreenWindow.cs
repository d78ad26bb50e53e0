/*
 * Drives a customer-facing display window with three areas: a sliding bill panel of lines and
 * totals, a slideshow stage with a welcome or message band and a payment or thanks card laid over
 * it, and an optional footer with a logo and social handles. The constructor builds the widget
 * tree once and then calls ApplySettings. ApplySettings installs the theme CSS, loads the logo, QR
 * code and tone icons, restarts the slideshow timer and forces a redraw. Render takes state
 * snapshots and detects changes by object reference, tracking the last one in shown. Two GLib
 * timers run ShowNextSlide and a folder rescan, and StopTimers or CloseScreen remove them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Gdk;
using Gtk;
using Pango;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Display;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Component.Barcodes;
using Warehouse.Presentation;

namespace AccessRestrictions
{
	public sealed class CustomerScreenWindow : Window
	{
		/// <summary>
		/// Marks an entry in images as a bundled product resource rather than a file path;
		/// ShowNextSlide strips it to choose the resource loader.
		/// </summary>
		const string ResourcePrefix = "res:";
		/// <summary>
		/// Each file's extension from Path.GetExtension is lowercased and checked against this
		/// list, so an entry only matches if it is written in that same form.
		/// </summary>
		static readonly string[] imageExtensions = { StringTable.GetString675 (), StringTable.GetString265 (), StringTable.GetString676 (), StringTable.GetString677 (), StringTable.GetString678 (), StringTable.GetString679 (), StringTable.GetString680 (), StringTable.GetString588 () };
		/// <summary>
		/// Static, so it is shared by every window of this class; ApplyStyle removes the previous
		/// provider from the display before adding the new one, so only one of these providers is
		/// installed at a time.
		/// </summary>
		static CssProvider provider;

		/// <summary>
		/// unit is the base size for spacing, icons and CSS, taken from the height: 1080 / 54 gives
		/// 20, while 500 / 54 gives 9, which is raised to 12.
		/// </summary>
		readonly int screenWidth, screenHeight, unit;
		private CustomerScreenConfig settings;
		readonly Box root;
		readonly Revealer billRevealer;
		readonly Label lblTitle;
		readonly ScrolledWindow linesScroll;
		readonly Box linesBox, subtotalRow, discountRow, vatRow;
		readonly Label lblSubtotal, lblDiscount, lblVat, lblTotal;
		readonly Gtk.Stack ads;
		readonly Gtk.Picture adA, adB;
		readonly Box adsFallback;
		readonly Gtk.Picture fallbackLogo;
		readonly Label fallbackCompany;
		readonly Revealer welcomeRevealer;
		readonly Gtk.Stack band;
		readonly Label lblWelcome, lblWelcomeCompany;
		readonly Box messageBox;
		readonly Gtk.Picture messageIcon;
		readonly Label lblMessageTitle, lblMessageSubtitle;
		readonly Dictionary<CustomerScreenTone, IPaintable> toneIcons = new Dictionary<CustomerScreenTone, IPaintable>();
		readonly Revealer cardRevealer;
		readonly Gtk.Stack card;
		readonly Label lblPayCaption, lblPayTotal, lblQrCaption, lblThanks, lblReceived, lblChange;
		readonly Gtk.Picture qr;
		readonly Box footer;
		readonly Gtk.Picture footerLogo;
		readonly Box social;
		/// <summary>
		/// Last snapshot drawn. Render reads shown.Lines without a null check, so this must never
		/// be null; it starts as Off.
		/// </summary>
		CustomerScreenState shown = CustomerScreenState.Off;
		/// <summary>
		/// Slide sources: file paths, or ResourcePrefix plus a resource name. imageIndex -1 makes
		/// the next advance land on index 0, and onA records which of the two picture panes is
		/// showing.
		/// </summary>
		List<string> images = new List<string>();
		int imageIndex = -1;
		bool onA;
		/// <summary>
		/// GLib source ids, where 0 means no timer is active.
		/// </summary>
		uint slideTimer, rescanTimer;

		public CustomerScreenWindow(CustomerScreenConfig settings, int screenWidth, int screenHeight) : base()
		{
			this.settings = settings;
			// The window is never smaller than 640 by 400, whatever size the caller passes.
			this.screenWidth = Math.Max(640, screenWidth);
			this.screenHeight = Math.Max(400, screenHeight);
			unit = Math.Max(12, this.screenHeight / 54);

			this.Title = Translator.GetString (StringTable.GetString502 ());
			this.Name = StringTable.GetString541 ();
			this.SetDefaultSize(this.screenWidth, this.screenHeight);

			root = new Box(Orientation.Horizontal, 0);
			root.AddCssClass(StringTable.GetString547 ());

			// ---------------- Left panel: the live bill ----------------
			var panel = new Box(Orientation.Vertical, 0) { WidthRequest = (int)(this.screenWidth * 0.31) };
			panel.AddCssClass(StringTable.GetString548 ());

			var head = new Box(Orientation.Vertical, 0);
			head.AddCssClass(StringTable.GetString549 ());
			var lblSub = new Label { Text = Translator.GetString (StringTable.GetString550 ()), Xalign = 0 };
			lblSub.AddCssClass(StringTable.GetString551 ());
			lblTitle = new Label { Xalign = 0, Ellipsize = EllipsizeMode.End };
			lblTitle.AddCssClass(StringTable.GetString552 ());
			head.Append(lblSub);
			head.Append(lblTitle);
			panel.Append(head);

			linesBox = new Box(Orientation.Vertical, 0);
			// Only the line list scrolls, vertically, so a long bill never pushes the totals off
			// the panel.
			linesScroll = new ScrolledWindow { Child = linesBox, Vexpand = true };
			linesScroll.SetPolicy(PolicyType.Never, PolicyType.Automatic);
			panel.Append(linesScroll);

			var totals = new Box(Orientation.Vertical, 0);
			totals.AddCssClass(StringTable.GetString553 ());
			// The value labels come back through out parameters so Render can later write the
			// amounts into them.
			subtotalRow = MakeTotalRow(Translator.GetString (StringTable.GetString554 ()), out lblSubtotal, StringTable.GetString555 ());
			discountRow = MakeTotalRow(Translator.GetString (StringTable.GetString227 ()), out lblDiscount, StringTable.GetString555 ());
			vatRow = MakeTotalRow(Translator.GetString (StringTable.GetString556 ()), out lblVat, StringTable.GetString555 ());
			var totalRow = MakeTotalRow(Translator.GetString (StringTable.GetString557 ()), out lblTotal, StringTable.GetString558 ());
			totals.Append(subtotalRow);
			totals.Append(discountRow);
			totals.Append(vatRow);
			totals.Append(totalRow);
			panel.Append(totals);

			// A Revealer starts hidden, so the bill stays off screen until Render reveals it for a
			// mode that has a bill.
			billRevealer = new Revealer { Child = panel, TransitionType = RevealerTransitionType.SlideRight, TransitionDuration = 350 };
			root.Append(billRevealer);

			// ---------------- Right area: stage + footer ----------------
			var rightCol = new Box(Orientation.Vertical, 0) { Hexpand = true };

			// Stage: the advertising slideshow with the welcome / message band and the payment overlay
			ads = new Gtk.Stack { TransitionType = StackTransitionType.Crossfade, TransitionDuration = 900, Hexpand = true, Vexpand = true };
			adA = new Picture { ContentFit = ContentFit.Cover, CanShrink = true };
			adB = new Picture { ContentFit = ContentFit.Cover, CanShrink = true };
			adsFallback = new Box(Orientation.Vertical, unit) { Valign = Align.Center, Halign = Align.Center };
			fallbackLogo = new Picture { ContentFit = ContentFit.Contain, CanShrink = true, HeightRequest = unit * 8, WidthRequest = this.screenWidth / 3 };
			fallbackCompany = new Label { Wrap = true, Justify = Justification.Center };
			fallbackCompany.AddCssClass(StringTable.GetString559 ());
			adsFallback.Append(fallbackLogo);
			adsFallback.Append(fallbackCompany);
			adsFallback.AddCssClass(StringTable.GetString560 ());
			ads.AddNamed(adA, StringTable.GetString561 ());
			ads.AddNamed(adB, StringTable.GetString562 ());
			ads.AddNamed(adsFallback, StringTable.GetString563 ());
			// The slideshow is the base layer of the overlay; the welcome band and the payment
			// card are stacked above it.
			var stage = new Overlay { Child = ads, Vexpand = true };
			var welcome = new Box(Orientation.Vertical, unit / 3);
			welcome.AddCssClass(StringTable.GetString564 ());
			lblWelcome = new Label { Xalign = 0, Wrap = true };
			lblWelcome.AddCssClass(StringTable.GetString565 ());
			lblWelcomeCompany = new Label { Xalign = 0, Wrap = true };
			lblWelcomeCompany.AddCssClass(StringTable.GetString566 ());
			welcome.Append(lblWelcome);
			welcome.Append(lblWelcomeCompany);

			messageBox = new Box(Orientation.Horizontal, unit);
			messageBox.AddCssClass(StringTable.GetString564 ());
			messageBox.AddCssClass(StringTable.GetString567 ());
			messageIcon = new Picture { ContentFit = ContentFit.Contain, CanShrink = false, Valign = Align.Center, WidthRequest = unit * 4, HeightRequest = unit * 4 };
			var messageText = new Box(Orientation.Vertical, unit / 3) { Hexpand = true, Valign = Align.Center };
			lblMessageTitle = new Label { Xalign = 0, Wrap = true, Ellipsize = EllipsizeMode.End, Lines = 2 };
			lblMessageTitle.AddCssClass(StringTable.GetString565 ());
			lblMessageSubtitle = new Label { Xalign = 0, Wrap = true };
			lblMessageSubtitle.AddCssClass(StringTable.GetString566 ());
			messageText.Append(lblMessageTitle);
			messageText.Append(lblMessageSubtitle);
			messageBox.Append(messageIcon);
			messageBox.Append(messageText);
			// Vhomogeneous is false, so the band's height follows whichever child is visible: the
			// welcome text or the message.
			band = new Gtk.Stack { TransitionType = StackTransitionType.Crossfade, TransitionDuration = 300, Hhomogeneous = true, Vhomogeneous = false };
			band.AddNamed(welcome, StringTable.GetString568 ());
			band.AddNamed(messageBox, StringTable.GetString569 ());
			// Aligned to the bottom edge of the stage, the band slides up from the bottom when
			// revealed.
			welcomeRevealer = new Revealer { Child = band, TransitionType = RevealerTransitionType.SlideUp, TransitionDuration = 400, Valign = Align.End, Hexpand = true };
			stage.AddOverlay(welcomeRevealer);

			// Holds the payment card and the thanks card; Render selects one by name before
			// revealing cardRevealer.
			card = new Gtk.Stack { TransitionType = StackTransitionType.Crossfade, TransitionDuration = 300, Vhomogeneous = false, Hhomogeneous = false };
			var payCard = new Box(Orientation.Vertical, unit / 2) { Halign = Align.Center };
			lblPayCaption = new Label { Text = Translator.GetString (StringTable.GetString570 ()) };
			lblPayCaption.AddCssClass(StringTable.GetString571 ());
			lblPayTotal = new Label();
			lblPayTotal.AddCssClass(StringTable.GetString572 ());
			qr = new Picture { ContentFit = ContentFit.Contain, CanShrink = false, Halign = Align.Center };
			qr.AddCssClass(StringTable.GetString573 ());
			lblQrCaption = new Label { Wrap = true, Justify = Justification.Center, MaxWidthChars = 36 };
			lblQrCaption.AddCssClass(StringTable.GetString574 ());
			payCard.Append(lblPayCaption);
			payCard.Append(lblPayTotal);
			payCard.Append(qr);
			payCard.Append(lblQrCaption);
			card.AddNamed(payCard, StringTable.GetString575 ());
			var thanksCard = new Box(Orientation.Vertical, unit / 2) { Halign = Align.Center };
			lblThanks = new Label { Wrap = true, Justify = Justification.Center, MaxWidthChars = 24 };
			lblThanks.AddCssClass(StringTable.GetString576 ());
			lblReceived = new Label();
			lblReceived.AddCssClass(StringTable.GetString577 ());
			lblChange = new Label();
			lblChange.AddCssClass(StringTable.GetString572 ());
			thanksCard.Append(lblThanks);
			thanksCard.Append(lblReceived);
			thanksCard.Append(lblChange);
			card.AddNamed(thanksCard, StringTable.GetString578 ());
			var centre = new Box(Orientation.Vertical, 0) { Halign = Align.Center, Valign = Align.Center };
			centre.AddCssClass(StringTable.GetString579 ());
			centre.Append(card);
			cardRevealer = new Revealer { Child = centre, TransitionType = RevealerTransitionType.Crossfade, TransitionDuration = 300, Halign = Align.Center, Valign = Align.Center };
			stage.AddOverlay(cardRevealer);
			rightCol.Append(stage);

			// Footer: logo + social media
			footer = new Box(Orientation.Horizontal, unit) { HeightRequest = (int)(this.screenHeight * 0.1) };
			footer.AddCssClass(StringTable.GetString580 ());
			footerLogo = new Picture { ContentFit = ContentFit.Contain, CanShrink = true, HeightRequest = (int)(this.screenHeight * 0.06), WidthRequest = this.screenWidth / 6, Valign = Align.Center };
			footerLogo.AddCssClass(StringTable.GetString581 ());
			social = new Box(Orientation.Horizontal, unit * 2) { Hexpand = true, Halign = Align.End, Valign = Align.Center };
			footer.Append(footerLogo);
			footer.Append(social);
			rightCol.Append(footer);

			root.Append(rightCol);
			this.Child = root;

			// Must come after every widget exists, because ApplySettings writes to all of them and
			// starts the slideshow.
			ApplySettings(settings);
			// Pick up new files dropped into the images folder while the display is open
			rescanTimer = GLib.Timeout.Add(60000, Rescan);
		}

		/// <summary>
		/// Builds one caption and value row: the caption expands to push the value to the right
		/// edge, and the value label is returned through value for later updates.
		/// </summary>
		Box MakeTotalRow(string text, out Label value, string style)
		{
			var row = new Box(Orientation.Horizontal, unit / 2);
			row.AddCssClass(style);
			var caption = new Label { Text = text, Xalign = 0, Hexpand = true };
			value = new Label { Xalign = 1 };
			row.Append(caption);
			row.Append(value);
			return row;
		}

		// ------------------------- configuration -------------------------

		/// <summary>Re-reads the settings (theme, logo, images, text) and redraws.</summary>
		public void ApplySettings(CustomerScreenConfig settings)
		{
			// Stored first, because the helpers called below read this.settings rather than the
			// parameter.
			this.settings = settings;
			ApplyStyle(settings.CustomerScreenDark);
			// A missing company leaves the name empty, which hides the company line of the welcome
			// band.
			var companyName = BusinessDomain.CurrentCompany?.Name ?? string.Empty;
			lblWelcome.Text = FirstOf(settings.CustomerScreenWelcome, Translator.GetString (StringTable.GetString529 ()));
			lblWelcomeCompany.Text = companyName;
			lblWelcomeCompany.Visible = companyName.Length > 0;
			fallbackCompany.Text = companyName;
			lblThanks.Text = FirstOf(settings.CustomerScreenThanks, Translator.GetString (StringTable.GetString530 ()));
			var logo = LoadConfiguredLogo();
			fallbackLogo.Paintable = logo;
			footerLogo.Paintable = logo;
			footerLogo.Visible = logo != null;
			footer.Visible = settings.CustomerScreenShowFooter;
			// Existing social items are removed first so repeated calls do not pile up duplicates.
			while (social.FirstChild != null)
				social.Remove(social.FirstChild);
			AddSocial(StringTable.GetString582 (), settings.CustomerScreenFacebook);
			AddSocial(StringTable.GetString583 (), settings.CustomerScreenInstagram);
			AddSocial(StringTable.GetString584 (), settings.CustomerScreenWhatsApp);
			int qrSize;
			// LoadQrPaintable may shrink qrSize to the exact pixel size of a generated code, so
			// the request is set from that value afterwards.
			qr.Paintable = LoadQrPaintable(out qrSize);
			qr.WidthRequest = qr.HeightRequest = qrSize;
			qr.Visible = qr.Paintable != null;
			lblQrCaption.Text = settings.CustomerScreenQrCaption ?? string.Empty;
			// The caption is shown only when there is both a QR picture and caption text.
			lblQrCaption.Visible = qr.Visible && lblQrCaption.Text.Length > 0;
			// How long a payment stays shown is published to CustomerScreen, with a floor of 2
			// seconds.
			CustomerScreen.PaidSeconds = Math.Max(2, settings.CustomerScreenThanksSeconds);
			// Theme-coloured icons for the timed messages
			toneIcons.Clear();
			// One icon is stored per tone value; a failed load stores null, and Render then hides
			// the message icon.
			foreach (CustomerScreenTone tone in Enum.GetValues(typeof(CustomerScreenTone)))
				toneIcons[tone] = LoadIcon(StringTable.GetString585 () + tone.ToString().ToLowerInvariant(), unit * 4, IconColor(tone));

			// The old timer is removed before a new one starts, otherwise two timers would advance
			// the slides. Setting imageIndex back to -1 restarts the slideshow from the first
			// image.
			if (slideTimer != 0) { GLib.Source.Remove(slideTimer); slideTimer = 0; }
			imageIndex = -1;
			RescanImages();
			// Shows a slide at once instead of waiting a full interval. The interval below is at
			// least 3 seconds: a setting of 8 gives 8000 ms.
			ShowNextSlide();
			slideTimer = GLib.Timeout.Add((uint)(Math.Max(3, settings.CustomerScreenSlideSeconds) * 1000), ShowNextSlide);

			// Text-only settings changes (welcome, thanks) do not touch the bill, so force a redraw
			var current = shown; shown = CustomerScreenState.Off; Render(current);
		}

		/// <summary>
		/// Null or whitespace-only values give the fallback; anything else is trimmed, so "  Hello
		/// " becomes "Hello".
		/// </summary>
		static string FirstOf(string value, string fallback)
		{
			return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
		}

		/// <summary>
		/// A configured logo file that exists is scaled to fit the same box the fallback logo
		/// requests. Otherwise the bundled logo is loaded, and any exception is logged and gives
		/// null, which hides the footer logo.
		/// </summary>
		IPaintable LoadConfiguredLogo()
		{
			try
			{
				string path = settings.CustomerScreenLogo;
				if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
					return ScaledPaintable(path, screenWidth / 3, unit * 8, false);
				return FormHelper.LoadImage(StringTable.GetString230 (), -1, -1)?.Paintable;
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex);
				return null;
			}
		}

		/// <summary>
		/// A blank handle adds nothing, so networks without a handle show no icon.
		/// </summary>
		void AddSocial(string icon, string handle)
		{
			if (string.IsNullOrWhiteSpace(handle)) return;
			var item = new Box(Orientation.Horizontal, unit / 2) { Valign = Align.Center };
			var image = new Picture { Paintable = LoadIcon(icon, unit * 2), CanShrink = false, Valign = Align.Center };
			var label = new Label { Text = handle.Trim() };
			label.AddCssClass(StringTable.GetString586 ());
			item.Append(image);
			item.Append(label);
			social.Append(item);
		}

		/// <summary>A bundled vector glyph with its path recoloured (tone icons follow the theme).</summary>
		IPaintable LoadIcon(string name, int size, string color = null)
		{
			try
			{
				// The resource name is built from a fixed prefix, the icon name and a fixed
				// suffix; a missing resource gives null rather than an error.
				using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.GetString587 () + name + StringTable.GetString588 ()))
				{
					if (stream == null) return null;
					using (var reader = new StreamReader(stream))
					{
						// The order of the two Replace calls matters. In the light theme the
						// second call writes back the first call's search text, so those parts
						// keep that text instead of taking the tone colour.
						var svg = reader.ReadToEnd()
							.Replace(StringTable.GetString589 (), color ?? (settings.CustomerScreenDark ? StringTable.GetString591 () : StringTable.GetString590 ()))
							.Replace(StringTable.GetString592 (), settings.CustomerScreenDark ? StringTable.GetString593 () : StringTable.GetString589 ());
						// The icon is rendered in device pixels: a 48-pixel icon at scale 2 is
						// rasterised at 96 by 96.
						var dimension = size * ScreenInfo.DeviceScale;
						using (var pixbuf = new Pixbuf(System.Text.Encoding.UTF8.GetBytes(svg), dimension, dimension))
							return new Texture(pixbuf);
					}
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex);
				return null;
			}
		}

		/// <summary>The configured QR picture, or one built from the configured text.</summary>
		IPaintable LoadQrPaintable(out int size)
		{
			// Default size is 30% of the height, for example 324 pixels on a 1080-pixel screen.
			size = (int)(screenHeight * 0.30);
			try
			{
				string imagePath = settings.CustomerScreenQrImage;
				// A configured QR image file takes priority over generating a code from text; with
				// neither set, there is no QR.
				if (!string.IsNullOrWhiteSpace(imagePath) && File.Exists(imagePath))
					return ScaledPaintable(imagePath, size, size, false);

				string text = settings.CustomerScreenQrText;
				if (string.IsNullOrWhiteSpace(text)) return null;

				var generator = new BarCodeGenerator(new BarCodeSettings { Type = BarCodeType.QrCode, Data = text.Trim() });
				// quiet is the width of the quiet zone in modules, added on every side below.
				var matrix = generator.MatrixModules(out int quiet);
				// A 25-module matrix with a quiet zone of 4 gives 25 + 2 * 4 = 33 modules per
				// side.
				int modulesSize = matrix.GetLength(0) + 2 * quiet;
				// Whole pixels per module keep the edges sharp: 324 * 1 / 33 gives 9, and the
				// minimum is 2.
				int modulePixels = Math.Max(2, size * ScreenInfo.DeviceScale / modulesSize);
				// 33 * 9 gives a 297-pixel square, which can be smaller than the requested size.
				int pixelSize = modulesSize * modulePixels;
				var pixels = new byte[pixelSize * pixelSize * 3];
				// Three bytes per pixel with no alpha, all set to 255 first so the background and
				// quiet zone are white.
				for (int i = 0; i < pixels.Length; i++) pixels[i] = 255;
				// Each dark module zeroes its block row by row. The byte offset is (y * pixelSize
				// + x) * 3, shifted by the quiet zone.
				for (int row = 0; row < matrix.GetLength(0); row++)
					for (int col = 0; col < matrix.GetLength(1); col++)
						if (matrix[row, col])
							for (int y = (row + quiet) * modulePixels; y < (row + quiet + 1) * modulePixels; y++)
								Array.Clear(pixels, (y * pixelSize + (col + quiet) * modulePixels) * 3, modulePixels * 3);
				using (var pixbuf = new Pixbuf(pixels, Colorspace.Rgb, false, 8, pixelSize, pixelSize, pixelSize * 3))
				{
					// size is reported back in logical pixels, so the widget requests exactly the
					// generated square: 297 at scale 1.
					size = pixelSize / ScreenInfo.DeviceScale;
					return new Texture(pixbuf);
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex);
				return null;
			}
		}

		/// <summary>A picture scaled (down only) to fit, or to cover, the given size, read in its own format.</summary>
		static Texture ScaledPaintable(string path, int width, int height, bool cover)
		{
			int pictureWidth, pictureHeight;
			// GetFileInfo reads only the image header; an unreadable file or a zero dimension
			// gives null, and the caller skips that image.
			if (Pixbuf.GetFileInfo(path, out pictureWidth, out pictureHeight) == null || pictureWidth <= 0 || pictureHeight <= 0)
				return null;
			int deviceScale = ScreenInfo.DeviceScale;
			// Cover takes the larger factor so both sides fill the box, while contain takes the
			// smaller. For a 3840×2160 picture in a 1920×972 box, cover gives max(0.5, 0.45) =
			// 0.5, so the picture becomes 1920×1080.
			double factor = cover
				? Math.Max(width * (double)deviceScale / pictureWidth, height * (double)deviceScale / pictureHeight)
				: Math.Min(width * (double)deviceScale / pictureWidth, height * (double)deviceScale / pictureHeight);
			// Pictures are only ever scaled down; a factor above 1 is capped.
			factor = Math.Min(factor, 1.0);
			// Decodes straight at the target size, with the aspect ratio kept; each side is at
			// least 1 pixel.
			using (var pixbuf = new Pixbuf(path, Math.Max(1, (int)(pictureWidth * factor)), Math.Max(1, (int)(pictureHeight * factor)), true))
				return new Texture(pixbuf);
		}

		/// <summary>
		/// Resource overload: it always uses the cover factor, capped at 1, and returns the decoded
		/// picture unscaled when the factor is within 0.001 of 1.
		/// </summary>
		static Texture ScaledPaintable(string resourceName, int width, int height)
		{
			using (var stream = FormHelper.OpenProductResource(resourceName))
			{
				if (stream == null) return null;
				using (var buffer = new MemoryStream())
				{
					// The resource stream is copied into memory so the picture can be built from a
					// byte array.
					stream.CopyTo(buffer);
					using (var pixbuf = new Pixbuf(buffer.ToArray()))
					{
						int deviceScale = ScreenInfo.DeviceScale;
						double factor = Math.Min(1.0, Math.Max(width * (double)deviceScale / pixbuf.Width, height * (double)deviceScale / pixbuf.Height));
						if (factor >= 0.999)
							return new Texture(pixbuf);
						using (var scaled = pixbuf.ScaleSimple(Math.Max(1, (int)(pixbuf.Width * factor)), Math.Max(1, (int)(pixbuf.Height * factor)), InterpType.Bilinear))
							return new Texture(scaled);
					}
				}
			}
		}

		/// <summary>
		/// Builds the slide list from the folder. Files are filtered by extension, names with a
		/// fixed prefix are skipped, and the rest are sorted case-insensitively so the order stays
		/// the same across rescans. Errors are logged and treated as an empty folder.
		/// </summary>
		void RescanImages()
		{
			var folder = settings.CustomerScreenImagesFolder;
			List<string> found;
			try
			{
				found = string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder)
					? new List<string>()
					: Directory.EnumerateFiles(folder).Where(f => imageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()) && !Path.GetFileName(f).StartsWith(StringTable.GetString704 (), StringComparison.Ordinal)).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex);
				found = new List<string>();
			}
			// Bundled resources are used only when the folder yields nothing; they are tagged with
			// ResourcePrefix so they can be told apart from paths.
			if (found.Count == 0)
				found = FormHelper.GetProductResources(StringTable.GetString594 ())
					.Where(name => imageExtensions.Contains(Path.GetExtension(name).ToLowerInvariant()))
					.Select(name => ResourcePrefix + name)
					.ToList();
			// Checked before the list is replaced: a move from no images to some images starts the
			// slideshow at once. imageIndex is not reset here, so the next advance continues from
			// the old position, modulo the new count.
			bool first = images.Count == 0;
			images = found;
			if (images.Count == 0)
			{
				ads.VisibleChildName = StringTable.GetString563 ();
				return;
			}
			if (first) ShowNextSlide();
		}

		/// <summary>
		/// Returning true keeps the 60-second timeout repeating.
		/// </summary>
		bool Rescan()
		{
			RescanImages();
			return true;
		}

		/// <summary>
		/// Always returns true, so it also serves as the repeating slideshow timeout callback.
		/// </summary>
		bool ShowNextSlide()
		{
			if (images.Count == 0)
			{
				ads.VisibleChildName = StringTable.GetString563 ();
				return true;
			}
			// With a single image already on screen, reloading it would only crossfade to the same
			// picture, so nothing is done.
			if (images.Count == 1 && imageIndex == 0 && ads.VisibleChildName != StringTable.GetString563 ())
				return true;
			// Slides cover the area above the footer: 1080 * 0.9 gives 972 when the footer is
			// visible.
			int maxHeight = (int)(this.screenHeight * (footer.Visible ? 0.9 : 1.0));
			// Each image is tried at most once per call, wrapping around from the current
			// position; unreadable ones are skipped.
			for (int attempt = 0; attempt < images.Count; attempt++)
			{
				imageIndex = (imageIndex + 1) % images.Count;
				Texture texture;
				try
				{
					texture = images[imageIndex].StartsWith(ResourcePrefix, StringComparison.Ordinal)
						? ScaledPaintable(images[imageIndex].Substring(ResourcePrefix.Length), this.screenWidth, maxHeight)
						: ScaledPaintable(images[imageIndex], this.screenWidth, maxHeight, true);
				}
				catch (Exception ex)
				{
					ErrorHandling.LogException(ex, ErrorSeverity.Warning);
					texture = null;
				}
				if (texture == null) continue; // Corrupt or empty file: try the next one.
				// Crossfade the just-finished slide out while the new one (prepared on the inactive pane) fades in.
				var pane = onA ? adB : adA;
				(pane.Paintable as IDisposable)?.Dispose();
				pane.Paintable = texture;
				// Flipping onA first means the stack then switches to the pane that was just
				// filled, and the crossfade runs from the old pane to it.
				onA = !onA;
				ads.VisibleChildName = onA ? StringTable.GetString561 () : StringTable.GetString562 ();
				return true;
			}
			// Every image failed to load, so the logo fallback is shown.
			ads.VisibleChildName = StringTable.GetString563 ();
			return true;
		}

		// ------------------------- state rendering -------------------------

		/// <summary>Renders a state snapshot. Must be called on the GTK thread.</summary>
		public void Render(CustomerScreenState state)
		{
			// Changes are detected by reference only, so callers must pass a new snapshot object
			// for anything to redraw.
			if (state == null || ReferenceEquals(state, shown)) return; // Nothing changed
			// Lines are also compared by reference: a new list object rebuilds the rows, while
			// changes made inside the same list are not redrawn.
			bool linesChanged = !ReferenceEquals(state.Lines, shown.Lines);

			shown = state;

			// The bill shows while billing or paying, and also during thanks or a message if there
			// are still lines on it.
			bool billVisible = state.Mode == CustomerScreenMode.Bill
				|| state.Mode == CustomerScreenMode.Paid
				|| ((state.Mode == CustomerScreenMode.Thanked || state.Mode == CustomerScreenMode.Message) && state.Lines.Count > 0);
			billRevealer.RevealChild = billVisible;
			lblTitle.Text = state.Title ?? string.Empty;
			lblTitle.Visible = lblTitle.Text.Length > 0;

			if (linesChanged) RenderLines(state);
			lblSubtotal.Text = Amount(state.Subtotal);
			lblDiscount.Text = StringTable.GetString339 () + Amount(state.Discount);
			lblVat.Text = Amount(state.Vat);
			lblTotal.Text = Amount(state.Total);
			// Amounts below 0.004 count as zero. The subtotal row is shown only with a discount,
			// because otherwise it would equal the total.
			discountRow.Visible = state.Discount > 0.004;
			subtotalRow.Visible = discountRow.Visible;
			vatRow.Visible = state.Vat > 0.004;

			// Message mode without a Message object falls through to the else branch, which hides
			// the band.
			if (state.Mode == CustomerScreenMode.Message && state.Message != null)
			{
				var message = state.Message;
				lblMessageTitle.Text = message.Title ?? string.Empty;
				lblMessageSubtitle.Text = message.Subtitle ?? string.Empty;
				lblMessageSubtitle.Visible = lblMessageSubtitle.Text.Length > 0;
				// Every tone class is removed before the current one is added, so exactly one tone
				// style applies.
				foreach (CustomerScreenTone tone in Enum.GetValues(typeof(CustomerScreenTone)))
					messageBox.RemoveCssClass(StringTable.GetString596 () + tone.ToString().ToLowerInvariant());
				messageBox.AddCssClass(StringTable.GetString596 () + message.Tone.ToString().ToLowerInvariant());
				messageIcon.Paintable = toneIcons.TryGetValue(message.Tone, out var icon) ? icon : null;
				messageIcon.Visible = messageIcon.Paintable != null;
				band.VisibleChildName = StringTable.GetString569 ();
				welcomeRevealer.RevealChild = true;
			}
			else
			{
				// The band child is switched only when revealing, so a message that is being
				// hidden keeps its content while it slides away.
				welcomeRevealer.RevealChild = state.Mode == CustomerScreenMode.Welcome;
				if (welcomeRevealer.RevealChild) band.VisibleChildName = StringTable.GetString568 ();
			}
			// Paid shows the payment card and Thanked shows the thanks card; every other mode
			// hides the card.
			switch (state.Mode)
			{
				case CustomerScreenMode.Paid:
					lblPayTotal.Text = Amount(state.Total);
					card.VisibleChildName = StringTable.GetString575 ();
					cardRevealer.RevealChild = true;
					break;
				case CustomerScreenMode.Thanked:
					lblReceived.Text = Translator.GetString (StringTable.GetString597 ()) + StringTable.GetString136 () + Amount(state.Received);
					lblChange.Text = Translator.GetString (StringTable.GetString273 ()) + StringTable.GetString136 () + Amount(state.Change);
					// Received and change rows are hidden when they round to zero, for example an
					// exact card payment.
					lblReceived.Visible = state.Received > 0.004;
					lblChange.Visible = state.Change > 0.004;
					card.VisibleChildName = StringTable.GetString578 ();
					cardRevealer.RevealChild = true;
					break;
				default:
					cardRevealer.RevealChild = false;
					break;
			}
		}

		/// <summary>
		/// Rebuilds every row from scratch; the row at ChangedLine gets an extra style and is
		/// scrolled into view.
		/// </summary>
		void RenderLines(CustomerScreenState state)
		{
			while (linesBox.FirstChild != null) linesBox.Remove(linesBox.FirstChild);
			Widget changed = null;
			for (int i = 0; i < state.Lines.Count; i++)
			{
				var line = state.Lines[i];
				var row = new Grid { ColumnSpacing = (uint)(unit / 2) };
				row.AddCssClass(StringTable.GetString598 ());
				if (i == state.ChangedLine)
				{
					row.AddCssClass(StringTable.GetString599 ());
					changed = row;
				}
				var name = new Label { Text = line.Name, Xalign = 0, Hexpand = true, Wrap = true, WrapMode = Pango.WrapMode.WordChar };
				name.AddCssClass(StringTable.GetString600 ());
				var total = new Label { Text = Amount(line.Total), Xalign = 1, Valign = Align.Start };
				total.AddCssClass(StringTable.GetString601 ());
				// The detail line joins the quantity and the unit price, and adds the line
				// discount only when it is above 0.004.
				string detail = FormatQuantity(line.Quantity) + StringTable.GetString29 () + Amount(line.Price);
				if (line.Discount > 0.004)
					detail += StringTable.GetString602 () + Percent.ToString(line.Discount);
				var detailLabel = new Label { Text = detail, Xalign = 0 };
				detailLabel.AddCssClass(StringTable.GetString603 ());
				// The name and total share the first grid row; the detail spans both columns
				// below, and a note, if any, spans a third row.
				row.Attach(name, 0, 0, 1, 1);
				row.Attach(total, 1, 0, 1, 1);
				row.Attach(detailLabel, 0, 1, 2, 1);
				if (!string.IsNullOrWhiteSpace(line.Note))
				{
					var noteLabel = new Label { Text = line.Note.Trim(), Xalign = 0, Wrap = true };
					noteLabel.AddCssClass(StringTable.GetString603 ());
					row.Attach(noteLabel, 0, 2, 2, 1);
				}
				linesBox.Append(row);
			}
			// Scrolling waits for an idle callback because the new row has no allocation until
			// layout has run.
			if (changed != null)
				GLib.Idle.Add(() =>
				{
					var vertical = linesScroll.Vadjustment;
					// Skipped if the row is no longer in the list, which happens when another
					// render rebuilt it before the idle callback ran.
					if (changed.Parent == linesBox && vertical != null)
					{
						double top = changed.Allocation.Y, height = changed.Allocation.Height;
						// A row above the view scrolls to its top. A row below the view scrolls so
						// its bottom meets the view's bottom, clamped to Upper minus PageSize: top
						// 500 and height 60 in a 400-pixel page gives a value of 160.
						if (top < vertical.Value) vertical.Value = top;
						else if (top + height > vertical.Value + vertical.PageSize)
							vertical.Value = Math.Min(vertical.Upper - vertical.PageSize, top + height - vertical.PageSize);
					}
					// Returning false makes the idle callback run only once.
					return false;
				});
		}

		static string Amount(double value)
		{
			// Amounts use the configured currency precision, so the bill and the payment card
			// format alike.
			return Currency.ToString(value, BusinessDomain.AppConfiguration.CurrencyPrecision, null);
		}

		/// <summary>
		/// Values within 0.0005 of a whole number print as that rounded number, so 2.0003 prints as
		/// 2; other values use the quantity format.
		/// </summary>
		static string FormatQuantity(double value)
		{
			if (Math.Abs(value - Math.Round(value)) < 0.0005)
				return Math.Round(value).ToString(StringTable.GetString104 ());
			return Quantity.ToString(value);
		}

		/// <summary>
		/// Picks the icon colour for each tone and theme; tones other than Success, Warning and
		/// Danger use the default pair.
		/// </summary>
		string IconColor(CustomerScreenTone tone)
		{
			bool dark = settings.CustomerScreenDark;
			switch (tone)
			{
				case CustomerScreenTone.Success: return dark ? StringTable.GetString605 () : StringTable.GetString604 ();
				case CustomerScreenTone.Warning: return dark ? StringTable.GetString607 () : StringTable.GetString606 ();
				case CustomerScreenTone.Danger: return dark ? StringTable.GetString609 () : StringTable.GetString608 ();
				default: return dark ? StringTable.GetString611 () : StringTable.GetString610 ();
			}
		}

		/// <summary>
		/// Builds the stylesheet from theme colours and sizes scaled from unit, using whole-number
		/// division: with unit 20, u * 3 / 2 gives 30 and u * 2 / 3 gives 13.
		/// </summary>
		void ApplyStyle(bool dark)
		{
			string back = dark ? StringTable.GetString612 () : StringTable.GetString591 ();
			string accent = dark ? StringTable.GetString613 () : StringTable.GetString589 ();
			string muted = dark ? StringTable.GetString615 () : StringTable.GetString614 ();
			string ink = dark ? StringTable.GetString591 () : StringTable.GetString590 ();
			string panel = dark ? StringTable.GetString617 () : StringTable.GetString616 ();
			string line = dark ? StringTable.GetString619 () : StringTable.GetString618 ();
			string tile = dark ? StringTable.GetString593 () : StringTable.GetString589 ();
			string brand = StringTable.GetString620 ();
			string kpi = dark ? StringTable.GetString622 () : StringTable.GetString621 ();
			int u = unit;
			string css =
StringTable.GetString623 () + back + StringTable.GetString624 () + ink + StringTable.GetString625 () + ink + StringTable.GetString626 () + accent + StringTable.GetString627 () + line + StringTable.GetString628 () + brand
+ StringTable.GetString629 () + u + StringTable.GetString630 () + (u * 3 / 2) + StringTable.GetString631 () + (u * 3 / 2) + StringTable.GetString632 () + u + StringTable.GetString633 () + accent + StringTable.GetString634 () + (u * 2 / 3) + StringTable.GetString630 () + (u * 3 / 2) + StringTable.GetString635 () + line + StringTable.GetString636 () + kpi
+ StringTable.GetString637 () + (u * 6 / 5) + StringTable.GetString638 () + (u * 6 / 5) + StringTable.GetString639 () + (u * 9 / 10) + StringTable.GetString640 () + panel + StringTable.GetString641 () + muted + StringTable.GetString629 () + u + StringTable.GetString630 () + (u * 3 / 2) + StringTable.GetString642 () + brand + StringTable.GetString643 () + u + StringTable.GetString640 () + panel
+ StringTable.GetString644 () + (u * 2) + StringTable.GetString645 () + (u / 3) + StringTable.GetString646 () + (u * 2) + StringTable.GetString647 () + (u * 3) + StringTable.GetString630 () + (u * 2) + StringTable.GetString630 () + (u * 3 / 2) + StringTable.GetString630 () + (u * 2) + StringTable.GetString648 () + (u * 3) + StringTable.GetString649 () + (u * 6 / 5) + StringTable.GetString650 () + (u * 2)
+ StringTable.GetString651 () + (dark ? StringTable.GetString653 () : StringTable.GetString652 ()) + StringTable.GetString654 () + (dark ? StringTable.GetString653 () : StringTable.GetString652 ()) + StringTable.GetString655 () + (dark ? StringTable.GetString653 () : StringTable.GetString652 ()) + StringTable.GetString656 () + (dark ? StringTable.GetString653 () : StringTable.GetString652 ())
+ StringTable.GetString657 () + accent + StringTable.GetString658 () + u + StringTable.GetString659 () + (u * 2) + StringTable.GetString630 () + (u * 3) + StringTable.GetString660 () + (u / 2) + StringTable.GetString630 () + (u * 2) + StringTable.GetString661 () + (u * 6 / 5) + StringTable.GetString640 () + panel + StringTable.GetString662 () + (u * 4) + StringTable.GetString663 () + brand
+ StringTable.GetString664 () + (u * 5 / 2) + StringTable.GetString665 () + (u * 3 / 2) + StringTable.GetString640 () + panel + StringTable.GetString666 () + u + StringTable.GetString640 () + panel + StringTable.GetString667 () + (u / 2) + StringTable.GetString668 () + tile + StringTable.GetString669 () + line + StringTable.GetString670 () + (u * 2)
+ StringTable.GetString671 () + (dark ? StringTable.GetString589 () : StringTable.GetString672 ()) + StringTable.GetString658 () + (u / 2) + StringTable.GetString659 () + (u / 4) + StringTable.GetString630 () + (u / 2) + StringTable.GetString673 () + (u * 6 / 5) + StringTable.GetString674 ()
			;
			var display = Gdk.Display.Default;
			// The previous provider is removed first so that calling ApplySettings again replaces
			// the theme instead of stacking it. Priority 600 is GTK's application level.
			if (provider != null) StyleContext.RemoveProviderForDisplay(display, provider);
			provider = new CssProvider();
			provider.LoadFromData(css);
			StyleContext.AddProviderForDisplay(display, provider, 600);
		}

		/// <summary>Stops the slideshow and rescan timers.</summary>
		public void StopTimers()
		{
			if (slideTimer != 0) GLib.Source.Remove(slideTimer);
			if (rescanTimer != 0) GLib.Source.Remove(rescanTimer);
			// The ids are reset to 0, so a second call removes nothing.
			slideTimer = rescanTimer = 0;
		}

		/// <summary>Closes and releases the display.</summary>
		public void CloseScreen()
		{
			// Timers are removed before Destroy so no slideshow or rescan callback runs against a
			// destroyed window.
			StopTimers();
			this.Destroy();
		}
	}
}
