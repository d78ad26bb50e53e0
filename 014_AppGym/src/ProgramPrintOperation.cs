/*
 * Turns one member's training programs into a paged PDF and opens it once saved. ExportProgram
 * loads the programs, asks for a file name and whether to include pictures, then builds an
 * instance whose constructor queues every line of text as a TextBlock. GTK then drives the print
 * callbacks in order: OnBeginPrint measures each block with Pango and assigns it a page and a Y
 * position, and OnDrawPage draws the blocks of one page plus a footer. Measuring and drawing share
 * HandlePangoDraw, so layout and output agree. Exercise pictures are loaded once per exercise,
 * cached for the whole run and freed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Strings;
using Gdk;
using Gtk;
using Pango;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;

namespace App.Gym
{
    /// <summary>
    /// PDF export of a member's training programs: program, routines and, for
    /// every exercise, an optional picture, the name, adjustments, rest and the
    /// sets. Rendered through GTK's print pipeline with Pango layouts and written
    /// with the export action, then opened once it is on disk.
    /// </summary>
    public sealed class ProgramPrintOperation : Gtk.PrintOperation
    {
        /// <summary>
        /// Method-group wrapper so the translator can be handed to GymRoutines.Describe as a
        /// delegate.
        /// </summary>
        static string Translate(string x)
        {
            return Warehouse.Business.Translator.GetString(x);
        }

        /// <summary>
        /// Side of the square picture cell in points; picture blocks are never shorter than this.
        /// </summary>
        const double PictureSize = 54;
        const double PictureGap = 10;

        /// <summary>
        /// Applied on the left, right and top of every page; the bottom reserves Margin plus
        /// FooterHeight.
        /// </summary>
        const double Margin = 40;
        const double FooterHeight = 18;

        /// <summary>
        /// One unit of flow: a block is measured as a whole and never split across pages. Height is
        /// measured, while Page and Y are assigned during pagination.
        /// </summary>
        sealed class TextBlock
        {
            public string Markup;
            public double Size = 10;
            public double Indent;
            public double SpaceBefore;
            /// <summary>
            /// A Rule block is a 1-point separator line with no markup; its Height is set when it
            /// is created, not measured.
            /// </summary>
            public bool Rule;
            /// <summary>
            /// Ties this block to the next one when pagination decides whether it still fits on the
            /// page.
            /// </summary>
            public bool KeepWithNext;
            public double Height;
            public int Page;
            public double Y;
            public Gdk.Pixbuf Picture;
        }

        /// <summary>
        /// Order here is reading order; pagination walks it front to back.
        /// </summary>
        readonly List<TextBlock> blocks = new List<TextBlock>();
        /// <summary>
        /// Keyed by exercise id. Null results are cached too, so a missing picture is looked up
        /// only once.
        /// </summary>
        readonly Dictionary<long, Gdk.Pixbuf> pictures = new Dictionary<long, Gdk.Pixbuf>();

        readonly bool withPictures;
        /// <summary>
        /// Built lazily on first picture lookup and kept for the whole operation.
        /// </summary>
        Dictionary<string, long> machineWithPhoto;

        readonly string footer;

        /// <summary>
        /// Static, so the last used folder is remembered between exports for the lifetime of the
        /// process.
        /// </summary>
        static string lastFolder;

        /// <summary>
        /// Overwritten in OnBeginPrint before any page is drawn; the footer's page total reads it.
        /// </summary>
        int pages = 1;

        ProgramPrintOperation(Partner member, IList<GymProgram> programs, bool withPictures)
        {
            this.withPictures = withPictures;

            // Points, so context.Width and context.Height use the same unit as the layout
            // constants.
            Unit = Gtk.Unit.Points;
            Gtk.PageSetup setup = new Gtk.PageSetup { PaperSize = new Gtk.PaperSize(StringTable.Ei()), Orientation = Gtk.PageOrientation.Portrait };
            DefaultPageSetup = setup;
            if (PrintSettings == null)
            {
                PrintSettings = new Gtk.PrintSettings();
            }
            // Mirrors the default page setup into the print settings so the export uses the same
            // paper and orientation.
            PrintSettings.PaperSize = setup.PaperSize;
            PrintSettings.Orientation = setup.Orientation;

            footer = GymReminders.GymName + StringTable.GetString29() + member.Name + StringTable.GetString29() + MemberDisplay.FormatDate(DateTime.Today);

            // Blocks are queued here, before Run, so OnBeginPrint has content to measure.
            Build(member, programs);
        }

        static string Esc(string x)
        {
            // Null becomes empty, and user text is escaped so characters such as '<' or '&' cannot
            // break the surrounding Pango markup.
            return GLib.Markup.EscapeText(x ?? string.Empty);
        }

        /// <summary>
        /// Queues a block; the Pango markup is rendered once a printing context
        /// exists (the same layout measures and draws).
        /// </summary>
        TextBlock Add(string markup, double size = PictureGap, double indent = 0, double spaceBefore = 0, bool keepWithNext = false)
        {
            // Only queued here; height, page and position stay unset until OnBeginPrint.
            var block = new TextBlock { Markup = markup, Size = size, Indent = indent, SpaceBefore = spaceBefore, KeepWithNext = keepWithNext };
            blocks.Add(block);
            return block;
        }

        /// <summary>
        /// Emits three header blocks and then, for each program, a rule, its name, a summary and an
        /// optional note, followed by its routines. The rule, name, summary and note are all
        /// keep-with-next, so a program heading moves to a new page together with its first routine
        /// line.
        /// </summary>
        void Build(Partner member, IList<GymProgram> programs)
        {
            var db = BusinessDomain.DataAccessProvider;

            Add(StringTable.EJ() + Esc(GymReminders.GymName) + StringTable.Ej(), PictureGap, 0, 0, false);
            Add(StringTable.EK() + Esc(member.Name) + StringTable.Ek(), 20, 0, 2, false);
            var partnerLabel = MemberDisplay.GetPartnerLabel(member);
            Add(StringTable.EJ() + Esc(Warehouse.Business.Translator.GetString(StringTable.GetString173())) + StringTable.GetString29() + Esc(partnerLabel) + StringTable.GetString29() + Esc(MemberDisplay.FormatDate(DateTime.Today)) + StringTable.Ej(), PictureGap, 0, 2, false);

            foreach (GymProgram program in programs)
            {
                List<GymRoutine> routines = GymRoutines.WithinProgram(program);
                // Ids may repeat across routines; GetMany returns a dictionary keyed by id that
                // the routine rendering reads.
                IEnumerable<long> ids = routines.SelectMany(x => x.Exercises).Select(x => x.ExerciseId);
                var items = GymExercises.GetMany(db, ids);

                blocks.Add(new TextBlock { Rule = true, SpaceBefore = 16, Height = 1, KeepWithNext = true });
                Add(StringTable.EK() + Esc(program.Name) + StringTable.Ek(), 15, 0, 6, true);

                // The summary always has the weeks and days text; a start date and an archived
                // marker are appended only when they apply, then joined into one line.
                var summary = new List<string> { string.Format(Warehouse.Business.Translator.GetString(StringTable.EL()), program.Weeks, program.DaysPerWeek) };
                if (program.StartDate.HasValue)
                {
                    summary.Add(string.Format(Warehouse.Business.Translator.GetString(StringTable.El()), MemberDisplay.FormatDate(program.StartDate.Value)));
                }
                if (program.Status == GymProgramStatus.Archived)
                {
                    summary.Add(Warehouse.Business.Translator.GetString(StringTable.EM()));
                }
                Add(StringTable.EJ() + Esc(string.Join(StringTable.GetString29(), summary)) + StringTable.Ej(), PictureGap, 0, 2, true);
                if (!string.IsNullOrWhiteSpace(program.Note))
                {
                    Add(StringTable.Em() + Esc(program.Note.Trim()) + StringTable.EN(), PictureGap, 0, 4, true);
                }

                if (routines.Count == 0)
                {
                    // A program without routines gets a placeholder line and skips routine
                    // rendering.
                    Add(StringTable.EJ() + Esc(Warehouse.Business.Translator.GetString(StringTable.En())) + StringTable.Ej(), PictureGap, 0, 8, false);
                    continue;
                }

                foreach (GymRoutine routine in routines)
                {
                    HandlePdfExport(routine, items);
                }
            }

            // When the list is empty, only the header and this notice are printed.
            if (programs.Count == 0)
            {
                Add(StringTable.EJ() + Esc(Warehouse.Business.Translator.GetString(StringTable.EO())) + StringTable.Ej(), 11, 0, 16, false);
            }
        }

        /// <summary>
        /// Renders one routine: a heading made of week, day, an optional title and planned date, an
        /// optional note, then its exercises. Numbering starts at 1 for each routine and continues
        /// across supersets, so three single exercises followed by a pair are numbered 1 to 5.
        /// </summary>
        void HandlePdfExport(GymRoutine routine, Dictionary<long, GymExerciseItem> items)
        {
            string name = GymRoutines.TitleName(routine.Title);
            string label = string.Format(Warehouse.Business.Translator.GetString(StringTable.Eo()), routine.Week) + StringTable.GetString29() + string.Format(Warehouse.Business.Translator.GetString(StringTable.EP()), routine.Day);
            // The resolved title name wins; otherwise a non-blank raw title is used trimmed, and
            // without either the label is week and day only.
            if (name.Length > 0)
            {
                label = label + StringTable.Ep() + name;
            }
            else if (!string.IsNullOrWhiteSpace(routine.Title))
            {
                label = label + StringTable.Ep() + routine.Title.Trim();
            }
            if (routine.PlannedDate.HasValue)
            {
                label = label + StringTable.EQ() + MemberDisplay.FormatDate(routine.PlannedDate.Value) + StringTable.Eq();
            }
            Add(StringTable.EK() + Esc(label) + StringTable.Ek(), 12, 0, 12, true);
            if (!string.IsNullOrWhiteSpace(routine.Note))
            {
                Add(StringTable.Em() + Esc(routine.Note.Trim()) + StringTable.EN(), PictureGap, 0, 2, true);
            }

            // A routine without exercises prints a placeholder line and stops here.
            if (routine.Exercises.Count == 0)
            {
                Add(StringTable.EJ() + Esc(Warehouse.Business.Translator.GetString(StringTable.ER())) + StringTable.Ej(), PictureGap, 12, 2, false);
                return;
            }

            int number = 0;
            foreach (List<GymRoutineExercise> run in GymRoutines.Runs(routine.Exercises))
            {
                // Runs of more than one exercise are shown as a superset: a heading above them,
                // and a deeper indent (24 instead of 12) for each member.
                bool isSuperset = run.Count > 1;
                if (isSuperset)
                {
                    Add(StringTable.Er() + Esc(Warehouse.Business.Translator.GetString(StringTable.ES())) + StringTable.Es(), 9, 12, 6, true);
                }

                foreach (GymRoutineExercise exercise in run)
                {
                    number++;
                    GymExerciseItem item;
                    // An id with no matching exercise prints a placeholder name and leaves item
                    // null, so no picture is looked up for it.
                    string named = items.TryGetValue(exercise.ExerciseId, out item) ? item.Name : Warehouse.Business.Translator.GetString(StringTable.ET());

                    string markup = StringTable.EK() + number.ToString() + StringTable.Et() + Esc(named) + StringTable.Ek();
                    var adjustment = new List<string>();
                    if (!string.IsNullOrWhiteSpace(exercise.Setup))
                    {
                        adjustment.Add(exercise.Setup.Trim());
                    }
                    if (exercise.RestSec > 0)
                    {
                        adjustment.Add(string.Format(Warehouse.Business.Translator.GetString(StringTable.EU()), GymRoutines.Duration(exercise.RestSec)));
                    }
                    if (adjustment.Count > 0)
                    {
                        markup = markup + StringTable.Eu() + Esc(string.Join(StringTable.GetString29(), adjustment)) + StringTable.Ej();
                    }

                    double indent = isSuperset ? 24 : 12;
                    // Resolved only when pictures were requested, and only through the cache.
                    Gdk.Pixbuf picture = withPictures ? ResolvePicture(item) : null;
                    // With a picture, the name, every set and the note are joined into a single
                    // block beside the picture. Because blocks are never split, the picture and
                    // its sets always land on the same page.
                    if (picture != null)
                    {
                        // Picture beside the name, with the sets right under it.
                        var lines = new List<string> { markup };
                        // Marks is indexed alongside Sets, one label per set; each label is padded
                        // to two characters so the set details line up.
                        List<string> marks = GymRoutines.Marks(exercise.Sets);
                        for (int set = 0; set < exercise.Sets.Count; set++)
                        {
                            string detail = GymRoutines.Describe(exercise.Sets[set], exercise.Unit, Translate);
                            // A set with no description prints the fallback string instead of an
                            // empty line.
                            lines.Add(StringTable.EV() + Esc(marks[set].PadRight(2)) + StringTable.Ev() + Esc(detail.Length > 0 ? detail : StringTable.GetString20()));
                        }
                        if (!string.IsNullOrWhiteSpace(exercise.Note))
                        {
                            lines.Add(StringTable.Em() + Esc(exercise.Note.Trim()) + StringTable.EN());
                        }
                        Add(string.Join(StringTable.EW(), lines), 10.5, indent, isSuperset ? 4 : 8).Picture = picture;
                        continue;
                    }

                    // Without a picture, each line is its own block. The name is kept with the
                    // next block only when sets exist, so it never sits alone at the bottom of a
                    // page above its first set.
                    Add(markup, 10.5, indent, isSuperset ? 2 : 6, exercise.Sets.Count > 0);
                    List<string> marks2 = GymRoutines.Marks(exercise.Sets);
                    for (int set = 0; set < exercise.Sets.Count; set++)
                    {
                        string detail = GymRoutines.Describe(exercise.Sets[set], exercise.Unit, Translate);
                        Add(StringTable.EV() + Esc(marks2[set].PadRight(2)) + StringTable.Ev() + Esc(detail.Length > 0 ? detail : StringTable.GetString20()), PictureGap, indent + 14, 1);
                    }
                    if (!string.IsNullOrWhiteSpace(exercise.Note))
                    {
                        Add(StringTable.Em() + Esc(exercise.Note.Trim()) + StringTable.EN(), 9.5, indent + 14, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the exercise's picture, or null when the item is null or nothing is found. The
        /// exercise's own photo is tried first, then a photo of equipment with matching type key,
        /// through the two callbacks passed to LoadExercisePixbuf.
        /// </summary>
        Gdk.Pixbuf ResolvePicture(GymExerciseItem item)
        {
            if (item == null)
            {
                return null;
            }

            Gdk.Pixbuf cached;
            if (pictures.TryGetValue(item.Id, out cached))
            {
                return cached;
            }

            var db = BusinessDomain.DataAccessProvider;
            if (machineWithPhoto == null)
            {
                machineWithPhoto = new Dictionary<string, long>();
                // Only equipment with a photo and a non-empty type key is indexed; when several
                // share a type key, the first one listed wins.
                foreach (GymEquipmentItem equipment in GymEquipment.GetAll(db, false).Where(x => x.HasPhoto && !string.IsNullOrEmpty(x.TypeKey)))
                {
                    if (!machineWithPhoto.ContainsKey(equipment.TypeKey))
                    {
                        machineWithPhoto[equipment.TypeKey] = equipment.Id;
                    }
                }
            }

            Gdk.Pixbuf pixbuf = ExerciseImages.LoadExercisePixbuf(item, x => GymExercises.GetPhoto(db, x), x =>
            {
                long equipmentId;
                return machineWithPhoto.TryGetValue(x, out equipmentId) ? GymEquipment.GetPhoto(db, equipmentId) : null;
            }, 162);
            // Stored even when null, so a missing picture is not searched for again.
            pictures[item.Id] = pixbuf;
            return pixbuf;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Gdk.Pixbuf picture in pictures.Values)
                {
                    // Null entries can be cached for exercises without pictures, hence the
                    // null-conditional.
                    picture?.Dispose();
                }
                pictures.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Prepares the shared layout for one block: font size in Pango units, width narrowed by
        /// the indent and, for picture blocks, by the picture column plus its gap. Both measuring
        /// and drawing call it, which is what keeps measured heights and drawn text in step.
        /// </summary>
        static void HandlePangoDraw(Pango.Layout layout, TextBlock block, double width)
        {
            FontDescription font = FontDescription.FromString(StringTable.Ew());
            font.Size = (int)(block.Size * Pango.Scale.PangoScale);
            layout.FontDescription = font;
            double left = block.Indent + (block.Picture != null ? PictureSize + PictureGap : 0);
            layout.Width = (int)((width - left) * Pango.Scale.PangoScale);
            layout.Wrap = Pango.WrapMode.WordChar;
            layout.SetMarkup(block.Markup ?? string.Empty);
        }

        protected override void OnBeginPrint(Gtk.PrintContext context)
        {
            // Usable text width between the side margins; usable is the lowest Y a block may reach
            // before the footer area.
            double width = context.Width - 2 * Margin;
            double usable = context.Height - Margin - FooterHeight;

            // 1. Measure every block on one shared layout (same width, same font
            //    as the drawing below, so heights match).
            using (Pango.Layout layout = context.CreatePangoLayout())
            {
                foreach (TextBlock block in blocks)
                {
                    if (block.Rule)
                    {
                        continue;
                    }
                    HandlePangoDraw(layout, block, width);
                    int pixelWidth;
                    int pixelHeight;
                    layout.GetPixelSize(out pixelWidth, out pixelHeight);
                    // Picture blocks are at least PictureSize tall even when their text is
                    // shorter.
                    block.Height = block.Picture != null ? Math.Max(pixelHeight, PictureSize) : pixelHeight;
                }
            }

            // 2. Flow. No block is ever split across two pages; one that does not
            //    fit starts a fresh page instead. The space above a block is
            //    dropped when it opens a page, and a block that carries a heading
            //    pulls it on too, so a page never ends on a bare heading with its
            //    first exercise on the next one.
            int page = 0;
            double cursor = Margin;
            for (int index = 0; index < blocks.Count; index++)
            {
                TextBlock block = blocks[index];
                // need is the space this block requires before it is placed; with KeepWithNext it
                // also includes the following chain up to and including the first block that does
                // not keep with its next.
                double need = block.SpaceBefore + block.Height;
                if (block.KeepWithNext)
                {
                    for (int next = index + 1; next < blocks.Count; next++)
                    {
                        need += blocks[next].SpaceBefore + blocks[next].Height;
                        if (!blocks[next].KeepWithNext)
                        {
                            break;
                        }
                    }
                }

                // The cursor sits at Margin only at the top of a page, so this detects a fresh
                // page; the 0.5 tolerance absorbs rounding.
                bool emptyPage = cursor <= Margin + 0.5;
                // need is capped at one full page body (usable - Margin), so a chain taller than a
                // page breaks once and is then placed from the top instead of pushing pages
                // forever. For example, with a 800-point page, usable is 742 and the cap is 702; a
                // 900-point chain triggers a break only when the cursor is below 40. A fresh page
                // never breaks.
                if (!emptyPage && cursor + Math.Min(need, usable - Margin) > usable)
                {
                    page++;
                    cursor = Margin;
                    emptyPage = true;
                }

                block.Page = page;
                // Space before a block is dropped at the top of a page.
                block.Y = cursor + (emptyPage ? 0 : block.SpaceBefore);
                cursor = block.Y + block.Height;
            }

            pages = page + 1;
            // NPages must be set here, before GTK starts calling OnDrawPage.
            NPages = pages;
        }

        protected override void OnDrawPage(Gtk.PrintContext context, int pageNr)
        {
            using (Cairo.Context cr = context.CairoContext)
            using (Pango.Layout layout = context.CreatePangoLayout())
            {
                double width = context.Width - 2 * Margin;

                // Draws only the blocks assigned to this page, at the Y computed during
                // pagination.
                foreach (TextBlock block in blocks.Where(x => x.Page == pageNr))
                {
                    if (block.Rule)
                    {
                        cr.SetSourceRGB(0.85, 0.88, 0.92);
                        cr.Rectangle(Margin, block.Y, width, 1);
                        cr.Fill();
                        continue;
                    }

                    double left = Margin + block.Indent;
                    if (block.Picture != null)
                    {
                        // Fit the picture into a square cell, centred.
                        double scale = Math.Min(PictureSize / block.Picture.Width, PictureSize / block.Picture.Height);
                        double drawnWidth = block.Picture.Width * scale;
                        double drawnHeight = block.Picture.Height * scale;
                        double drawn = left + (PictureSize - drawnWidth) / 2;
                        double dressed = block.Y + (PictureSize - drawnHeight) / 2;

                        // Save and Restore confine the translation and scale to the picture, so
                        // the frame and the text below are drawn unscaled.
                        cr.Save();
                        cr.Translate(drawn, dressed);
                        cr.Scale(scale, scale);
                        Gdk.CairoHelper.SetSourcePixbuf(cr, block.Picture, 0, 0);
                        cr.Paint();
                        cr.Restore();

                        cr.SetSourceRGB(0.85, 0.88, 0.92);
                        cr.LineWidth = 0.75;
                        cr.Rectangle(left, block.Y, PictureSize, PictureSize);
                        cr.Stroke();

                        // The text starts PictureSize + PictureGap = 64 points to the right of the
                        // picture cell, matching the narrower width that HandlePangoDraw used for
                        // measuring.
                        left += PictureSize + PictureGap;
                    }

                    cr.SetSourceRGB(0.1, 0.12, 0.15);
                    HandlePangoDraw(layout, block, width);
                    cr.MoveTo(left, block.Y);
                    Pango.CairoHelper.ShowLayout(cr, layout);
                }

                // Built per page so it can show the page number (pageNr is zero-based, hence + 1)
                // and the total taken from pages.
                TextBlock footerBlock = new TextBlock { Markup = StringTable.EX() + Esc(footer) + StringTable.GetString29() + Esc(string.Format(Warehouse.Business.Translator.GetString(StringTable.Ex()), pageNr + 1, pages)) + StringTable.Ej(), Size = 8 };
                HandlePangoDraw(layout, footerBlock, width);
                // The footer's top edge is placed at the page height minus Margin, inside the band
                // kept free by usable.
                cr.MoveTo(Margin, context.Height - Margin);
                Pango.CairoHelper.ShowLayout(cr, layout);
            }
        }

        /// <summary>
        /// Builds the PDF for one member - every program, or the given one - after
        /// asking where to save it, then opens it. False when nothing was chosen or
        /// the export failed.
        /// </summary>
        public static bool ExportProgram(Partner member, GymProgram only = null, bool? withPictures = null)
        {
            if (member == null)
            {
                return false;
            }

            IList<GymProgram> programs;
            try
            {
                var db = BusinessDomain.DataAccessProvider;
                if (only == null)
                {
                    // Each listed program is reloaded in full; nulls are dropped. OrderBy on a
                    // bool puts active programs first, and its stable sort keeps the original
                    // order within each group.
                    programs = GymRoutines.GetPrograms(db, member.Id).Select(x => GymRoutines.GetProgram(db, x.Id, true)).Where(x => x != null).OrderBy(x => x.Status != GymProgramStatus.Active).ToList();
                }
                else
                {
                    // Reloaded in full; if that returns null, the passed object is printed as it
                    // is.
                    programs = new List<GymProgram> { GymRoutines.GetProgram(db, only.Id, true) ?? only };
                }
            }
            catch (Exception error)
            {
                // A load failure is reported to the user and the export ends.
                MessageError.ShowDialog(error.Message, ErrorSeverity.Error, error);
                return false;
            }

            if (programs.Count == 0)
            {
                MessageError.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.EO()), ErrorSeverity.Warning);
                return false;
            }

            var pdf = new FileChooserFilter { Name = Warehouse.Business.Translator.GetString(StringTable.EY()), FileMasks = new[] { StringTable.Ey() } };
            string suggested = Clean(Warehouse.Business.Translator.GetString(StringTable.GetString173()) + StringTable.EZ() + member.Name + (only != null ? StringTable.EZ() + only.Name : string.Empty)) + StringTable.Ez();
            // Starts in the last used folder, or the Desktop on the first export. A cancelled
            // dialog or a blank name ends the export without any message.
            if (!PresentationDomain.OSIntegration.ChooseFileForSave(Warehouse.Business.Translator.GetString(StringTable.eA()), lastFolder ?? Environment.GetFolderPath(Environment.SpecialFolder.Desktop), suggested, out string filename, pdf) || string.IsNullOrWhiteSpace(filename))
            {
                return false;
            }
            // Appends the extension unless the name already ends with it in any letter case.
            if (!filename.EndsWith(StringTable.Ez(), StringComparison.OrdinalIgnoreCase))
            {
                filename += StringTable.Ez();
            }
            lastFolder = Path.GetDirectoryName(filename);

            try
            {
                if (withPictures == null)
                {
                    // Any answer but "Yes" keeps the text-only version.
                    Gtk.ResponseType answer = Message.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.eA()), string.Empty, Warehouse.Business.Translator.GetString(StringTable.ea()), StringTable.GetString6(), MessageButtons.YesNo);
                    // Asked only when the caller did not decide.
                    withPictures = answer == Gtk.ResponseType.Yes;
                }

                using (var operation = new ProgramPrintOperation(member, programs, withPictures.Value))
                {
                    operation.ExportFilename = filename;
                    // Export writes the file without a print dialog. A missing file is also
                    // treated as failure, even when Run did not report an error.
                    if (operation.Run(PrintOperationAction.Export, ComponentHelper.TopWindow) == PrintOperationResult.Error || !File.Exists(filename))
                    {
                        MessageError.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.eB()), ErrorSeverity.Error);
                        return false;
                    }
                }
            }
            catch (Exception error)
            {
                MessageError.ShowDialog(error.Message, ErrorSeverity.Error, error);
                return false;
            }

            // Reached only after a successful export.
            Open(filename);
            return true;
        }

        /// <summary>
        /// Replaces every invalid file name character, plus '/', '\\' and ':' on every platform,
        /// with '-', then trims; for example "Plan: A/B" becomes "Plan- A-B".
        /// </summary>
        static string Clean(string name)
        {
            foreach (char ch in Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':' }))
            {
                name = name.Replace(ch, '-');
            }
            return name.Trim();
        }

        /// <summary>
        /// Hands the finished PDF to the platform's handler.
        /// </summary>
        static void Open(string filename)
        {
            // Failures to launch a viewer are only logged; the export has already succeeded.
            try
            {
                System.Diagnostics.ProcessStartInfo process;
                switch (PlatformHelper.Platform)
                {
                    case PlatformTypes.Windows:
                        // Windows opens the file through the shell's association for its type.
                        process = new System.Diagnostics.ProcessStartInfo(filename) { UseShellExecute = true };
                        break;

                    case PlatformTypes.MacOs:
                        // On macOS and on other platforms, a command from StringTable is started
                        // with the file as its only argument.
                        process = new System.Diagnostics.ProcessStartInfo(StringTable.eb());
                        process.ArgumentList.Add(filename);
                        break;

                    default:
                        process = new System.Diagnostics.ProcessStartInfo(StringTable.ec());
                        process.ArgumentList.Add(filename);
                        break;
                }
                System.Diagnostics.Process.Start(process);
            }
            catch (Exception error)
            {
                ErrorHandling.LogException(error, ErrorSeverity.Error);
            }
        }
    }
}
