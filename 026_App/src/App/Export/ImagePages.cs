/*
 * Adds image editing and related item settings to the item and partner editors, a startup guard, a
 * menu command and a keyboard shortcut, each registered through an Extension attribute path. On
 * the item editor, a thumbnail button in the main widget jumps to the image page and opens its
 * file chooser. That page keeps a full-size working pixbuf, derives the preview from it, and
 * writes a large copy and a thumbnail when saved. Edits only set flags and change the working
 * copy; nothing reaches storage until SaveSettings runs. The partner page follows the same
 * pattern, but holds only the scaled Gtk image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Text;
using ValtaTro.Addins;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Component.Documenting;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Widgets;

namespace App.Export;

/// <summary>
/// Shows the item's image as a clickable thumbnail on the main item widget. LoadSettings reuses the
/// image already held by an ItemImagePage in the pages list, so both widgets show the same record.
/// It queries storage only for a saved item (Id above zero); a new item gets a 100x100 placeholder.
/// </summary>
[Extension("/Warehouse/Presentation/EditNewItemMainWidget")]
public class NewItemMainWidgetExtension : Warehouse.Presentation.Widgets.EditNewItemMainWidget
{
    private ItemImage itemImage;
    private Image img;

    public override void LoadSettings(Warehouse.Business.Entities.Item item, Notebook nbkMain,
        List<Warehouse.Presentation.Widgets.EditNewItemPage> pages)
    {
        // Any failure while building the button is swallowed, so ShowAll still runs and the editor
        // opens without the thumbnail.
        try
        {
            ItemImagePage itemImagePage = pages.OfType<ItemImagePage>().FirstOrDefault();
            itemImage = itemImagePage is not null
                ? itemImagePage.itemImage
                : item.Id > 0
                    ? Warehouse.Business.Entities.ItemImage.Get(item.Id, 0, true)
                    : null;

            img = itemImage == null
                ? FormHelper.LoadImage(StringTable.GetString0(), 100, 100)
                : CairoExtensions.LoadGtkImage(itemImage.Data);

            var button = new Button { Child = img };
            button.Clicked += (sender, e) =>
            {
                // Page 0 is never examined. The exact type comparison means a subclass of
                // ItemImagePage would not match. The handler switches to the first matching page,
                // opens its chooser with this widget as sender, and stops.
                for (var i = 1; i < nbkMain.NPages; i++)
                {
                    if (nbkMain.GetNthPage(i).GetType() != typeof(ItemImagePage))
                        continue;
                    nbkMain.CurrentPage = i;
                    (nbkMain.GetNthPage(i) as ItemImagePage)?.ChooseImageFile(this, EventArgs.Empty);
                    return;
                }
            };
            Add(button);
        }
        catch
        {
        }

        ShowAll();
    }
}

[Extension("/Warehouse/Presentation/EditNewItemPage")]
public class ItemImagePage : EditNewItemPage
{
    /// <summary>
    /// Records a pending delete request that SaveSettings applies. Choosing a file or filling with
    /// a colour clears it.
    /// </summary>
    private bool deteleItemImage;
    /// <summary>
    /// Set by rotate, choose and fill. SaveSettings writes images only while this is set, then
    /// resets it.
    /// </summary>
    private bool imageChanged;
    private long ItemId = -1;
    /// <summary>
    /// Public so that NewItemMainWidgetExtension can reuse the loaded record instead of querying
    /// again.
    /// </summary>
    public Warehouse.Business.Entities.ItemImage itemImage;
    public Image img;
    /// <summary>
    /// Full-resolution working image. The preview and both stored copies are derived from it; null
    /// means no image.
    /// </summary>
    private Gdk.Pixbuf source;
    /// <summary>
    /// Committed by SaveSettings only when it is non-null and has at least one ingredient and one
    /// production detail.
    /// </summary>
    private Warehouse.Business.Operations.ComplexRecipe complexRecipe;

    [Gtk.Builder.Object] protected Box algRoot;
    [Gtk.Builder.Object] protected Button btnImage;
    [Gtk.Builder.Object] protected Button btnImage2;
    [Gtk.Builder.Object] protected Button btnChooseColor;
    [Gtk.Builder.Object] protected Button btnRotate;
    [Gtk.Builder.Object] protected Button btnDelete;
    [Gtk.Builder.Object] protected Label lblPrimary;
    [Gtk.Builder.Object] protected CheckButton chkItemUseState;
    [Gtk.Builder.Object] protected CheckButton chkNonInventory;
    [Gtk.Builder.Object] protected CheckButton chkNoAutoproduction;
    [Gtk.Builder.Object] protected CheckButton chkToRawMaterial;
    [Gtk.Builder.Object] protected CheckButton chkVariablePrice;
    /// <summary>
    /// Bounding box for the on-screen preview built by RenderImage.
    /// </summary>
    private const int PreviewWidth = 200;
    private const int PreviewHeight = 150;

    /// <summary>
    /// Static, so one license consumer is shared by every instance of the page.
    /// </summary>
    private static BackOfficeLicenseConsumer license = new BackOfficeLicenseConsumer();
    public Box mainWidget = new(Orientation.Vertical, 3);
    public Label pageLabel = new(Warehouse.Business.Translator.GetString(StringTable.GetString1()));

    public ItemImagePage()
    {
        CreateGUI();
    }

    public override Widget PageLabel => pageLabel;
    public override int Priority => 10;

    /// <summary>
    /// Decodes the stored bytes through a MemoryStream. Null or empty data skips decoding. A decode
    /// failure is logged and leaves source null, so RenderImage shows the placeholder.
    /// </summary>
    public override void LoadSettings(Warehouse.Business.Entities.Item item)
    {
        ItemId = item.Id;
        itemImage = item.Id > 0
            ? Warehouse.Business.Entities.ItemImage.Get(item.Id, 0, true)
            : null;
        source = null;
        if (itemImage?.Data is { Length: > 0 })
            try
            {
                using var stream = new System.IO.MemoryStream(itemImage.Data);
                source = new Gdk.Pixbuf(stream);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex, ErrorSeverity.Error);
            }

        RenderImage();
        // Each checkbox is on only when all bits of its flag are set in item.Type. chkItemUseState
        // mirrors Order == -1.
        chkNoAutoproduction.Active = (item.Type & Warehouse.Data.ItemType.NoAutoproduction) == Warehouse.Data.ItemType.NoAutoproduction;
        chkNonInventory.Active = (item.Type & Warehouse.Data.ItemType.NonInventory) == Warehouse.Data.ItemType.NonInventory;
        chkToRawMaterial.Active = (item.Type & Warehouse.Data.ItemType.RawMaterial) == Warehouse.Data.ItemType.RawMaterial;
        chkVariablePrice.Active = (item.Type & Warehouse.Data.ItemType.VariablePrice) == Warehouse.Data.ItemType.VariablePrice;
        chkItemUseState.Active = item.Order == -1;
    }

    public override bool ApplySettings(Warehouse.Business.Entities.Item item)
    {
        // Type is reset to 0 first, so any flag other than the four below is dropped. For example,
        // with NonInventory and VariablePrice checked, Type becomes NonInventory|VariablePrice and
        // hasExtendSettings is true.
        item.Order = chkItemUseState.Active ? -1 : 0;
        var hasExtendSettings = false;
        item.Type = 0;

        if (chkNoAutoproduction.Active)
        {
            item.Type |= Warehouse.Data.ItemType.NoAutoproduction;
            hasExtendSettings = true;
        }

        if (chkNonInventory.Active)
        {
            item.Type |= Warehouse.Data.ItemType.NonInventory;
            hasExtendSettings = true;
        }

        if (chkToRawMaterial.Active)
        {
            item.Type |= Warehouse.Data.ItemType.RawMaterial;
            hasExtendSettings = true;
        }

        if (chkVariablePrice.Active)
        {
            item.Type |= Warehouse.Data.ItemType.VariablePrice;
            hasExtendSettings = true;
        }

        // With an expired license, any extended flag makes apply return false after a warning.
        // Order and Type on item have already been assigned by that point.
        if (license.Status == Warehouse.Business.Licensing.LicenseConsumerStatus.Expired && hasExtendSettings)
        {
            MessageError.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.GetString21()),
                ErrorSeverity.Warning, null, MessageButtons.OK);
            return false;
        }

        return true;
    }

    public override bool SaveSettings(Warehouse.Business.Entities.Item item)
    {
        ItemId = item.Id;
        // Writes only when there is a working image and it changed. The existing image rows for
        // the item are deleted before the new ones are written.
        if (source as object != null && imageChanged)
        {
            if (itemImage != null)
                Warehouse.Business.BusinessDomain.DataAccessProvider.DeleteItemIdImage(ItemId);

            // Only images larger than 800x600 in either dimension are scaled down. A 1000x500
            // image goes through ScaleFitSmooth; a 640x480 one is saved unchanged. Index 1
            // receives this copy, and index 0 receives a thumbnail bounded by 131x100.
            var saveSource = source.Width > 800 || source.Height > 600
                ? source.ScaleFitSmooth(new SizeD(800, 600), Gdk.InterpType.Hyper)
                : source;
            saveSource.SaveForItem(ItemId, 1);
            saveSource.ScaleFitSmooth(new SizeD(131.0, 100.0), Gdk.InterpType.Hyper)
                .SaveForItem(ItemId, 0);
            // After the thumbnail is committed, the record is fetched again so itemImage describes
            // what was just stored.
            Warehouse.Business.Entities.ItemImage.Get(ItemId, 0, true)?.CommitChanges();
            itemImage = Warehouse.Business.Entities.ItemImage.Get(ItemId, 0, true);
            imageChanged = false;
        }

        // DeleteImage nulls source, so the save branch above is skipped after a delete. Choosing
        // or filling a new image clears this flag again.
        if (deteleItemImage && itemImage != null)
            Warehouse.Business.BusinessDomain.DataAccessProvider.DeleteItemImage(ItemId);

        if (complexRecipe != null && complexRecipe.Ingredients.Count > 0 && complexRecipe.DetailsProd.Count > 0)
        {
            complexRecipe.Commit();
        }

        return true;
    }

    /// <summary>
    /// LoadLocalGlade must run first, because it fills the Gtk.Builder.Object fields that the
    /// following lines use. Both btnImage and btnImage2 open the same chooser.
    /// </summary>
    private void CreateGUI()
    {
        ComponentHelper.LoadLocalGlade(this, StringTable.GetString2(), StringTable.GetString3());
        lblPrimary.Text = Warehouse.Business.Translator.GetString(StringTable.GetString4());
        btnDelete.SetChildImage(FormHelper.LoadImage(StringTable.GetString5(), 24, 24));
        btnDelete.Clicked += DeleteImage;
        btnRotate.SetChildImage(FormHelper.LoadImage(StringTable.GetString6(), 24, 24));
        btnRotate.Clicked += RotateImage;
        btnImage.Clicked += ChooseImageFile;
        btnImage2.SetChildLabelText(Warehouse.Business.Translator.GetString(StringTable.GetString7()));
        btnImage2.Clicked += ChooseImageFile;
        btnChooseColor.Clicked += FillWithColor;
        btnChooseColor.SetChildLabelText(Warehouse.Business.Translator.GetString(StringTable.GetString8()));
        chkItemUseState.SetChildLabelText(Warehouse.Business.Translator.GetString(StringTable.GetString9()));
        chkNoAutoproduction.SetChildLabelText(Warehouse.Business.Translator.GetString(StringTable.GetString10()));
        chkToRawMaterial.SetChildLabelText(Warehouse.Business.Translator.GetString(StringTable.GetString11()));
        chkNonInventory.SetChildLabelText(Warehouse.Business.Translator.GetString(StringTable.GetString12()));
        chkVariablePrice.SetChildLabelText(Warehouse.Business.Translator.GetString(StringTable.GetString13()));
        Add(algRoot);
        ShowAll();
    }

    /// <summary>
    /// Returns true only for a Warning that the user answers with Yes. Any other severity shows the
    /// dialog and returns false.
    /// </summary>
    private bool ShowErrorMessage(string message, Warehouse.Business.ErrorSeverity serverity,
        int p, StateHolder data)
    {
        using (var dlg = new MessageError(message, serverity, null))
        {
            if (serverity == Warehouse.Business.ErrorSeverity.Warning)
            {
                dlg.Buttons = Warehouse.Business.MessageButtons.Yes |
                              Warehouse.Business.MessageButtons.No;
                if (dlg.Run() != ResponseType.Yes)
                    return false;
            }
            else
            {
                dlg.Run();
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Each click rotates the working image a further 90 degrees clockwise and marks it changed.
    /// With no image it does nothing.
    /// </summary>
    private void RotateImage(object sender, EventArgs e)
    {
        if (source as object == null) return;
        source = source.RotateSimple(Gdk.PixbufRotation.Clockwise);
        imageChanged = true;
        RenderImage();
    }

    public void DeleteImage(object sender, EventArgs e)
    {
        // The deletion is only recorded by the flag below and takes effect on save.
        deteleItemImage = true;
        // With source null, the next RenderImage shows the placeholder. Until then the old child
        // is only hidden.
        img = null;
        source = null;
        btnImage.Child.Hide();
    }

    /// <summary>
    /// Applies two file masks. If no existing path comes back, for example when the dialog is
    /// cancelled, nothing changes.
    /// </summary>
    public void ChooseImageFile(object sender, EventArgs e)
    {
        var filter = new Warehouse.Presentation.OS.FileChooserFilter
        {
            Name = StringTable.GetString15() +
                   string.Join(StringTable.GetString16(), StringTable.GetString17(), StringTable.GetString18()) +
                   StringTable.GetString19(),
            FileMasks = [StringTable.GetString18(), StringTable.GetString17()]
        };
        PresentationDomain.OSIntegration.ChooseFileForOpen(Warehouse.Business.Translator.GetString(StringTable.GetString7()),
            StringTable.GetString20(), out var path, filter);
        if (!File.Exists(path)) return;
        var loadedPixbuf = new Gdk.Pixbuf(path);
        // Falls back to the raw pixbuf when ApplyEmbeddedOrientation returns null.
        source = loadedPixbuf.ApplyEmbeddedOrientation() ?? loadedPixbuf;
        RenderImage();
        deteleItemImage = false;
        imageChanged = true;
    }

    /// <summary>
    /// Destroys the previous preview widget before building a new one.
    /// </summary>
    private void RenderImage()
    {
        img?.Destroy();
        if (source == null)
            img = FormHelper.LoadImage(StringTable.GetString0(), 100, 100);
        else
        {
            // The scale is capped at 1, so small images are never enlarged. An 800x600 image gives
            // min(0.25, 0.25), which yields 200x150. A 100x50 image gives min(2, 3), capped to 1,
            // which keeps it at 100x50.
            var scale = Math.Min(1,
                Math.Min((double)PreviewWidth / source.Width, (double)PreviewHeight / source.Height));
            // Math.Max keeps each side at least 1 pixel. For 1000x2, scale is 0.2 and the height
            // of 0.4 would otherwise round to 0.
            img = ComponentHelper.CreateSizedImage(source,
                Math.Max(1, (int)Math.Round(source.Width * scale)),
                Math.Max(1, (int)Math.Round(source.Height * scale)));
        }

        btnImage.SetChildImage(img);
        btnImage.ShowAll();
    }

    /// <summary>
    /// A confirmed colour replaces the working image with a 132x50 swatch that has a corner radius
    /// of 8. Cancelling leaves everything unchanged.
    /// </summary>
    private void FillWithColor(object sender, EventArgs e)
    {
        var dlg = new Warehouse.Presentation.Dialogs.ChooseColor();

        if (dlg.Run() != ResponseType.Ok)
            return;
        source = CreateRoundedRectangle(0, 0, 132, 50, 8, dlg.CairoColor);
        RenderImage();
        deteleItemImage = false;
        imageChanged = true;
    }

    /// <summary>
    /// Draws the shape on an ARGB32 surface the size of width and height. The area outside the
    /// rounded outline keeps the surface's transparent start.
    /// </summary>
    private Gdk.Pixbuf CreateRoundedRectangle(double x0, double y0, // top left coordinates
        double width, double height, double radius,
        Cairo.Color color)
    {
        using var surface = new Cairo.ImageSurface(Cairo.Format.Argb32, (int)width, (int)height);
        using var context = new Cairo.Context(surface);
        context.Save();
        // Clamps the radius to half of the shorter side. With 132x50, a radius of 8 stays 8 and a
        // radius of 30 becomes 25.
        if (radius > height / 2 || radius > width / 2)
        {
            radius = Minimum(height / 2, width / 2);
        }

        // creating shape for content
        context.MoveTo(x0, y0 + radius);
        // Traces the outline clockwise from the left edge: top-left arc, top edge, top-right arc,
        // right edge, bottom-right arc, bottom edge, bottom-left arc.
        context.Arc(x0 + radius, y0 + radius, radius, Math.PI, -(Math.PI / 2));
        context.LineTo(x0 + width - radius, y0);
        context.Arc(x0 + width - radius, y0 + radius, radius, -(Math.PI / 2), 0);
        context.LineTo(x0 + width, y0 + height - radius);
        context.Arc(x0 + width - radius, y0 + height - radius, radius, 0, Math.PI / 2);
        context.LineTo(x0 + radius, y0 + height);
        context.Arc(x0 + radius, y0 + height - radius, radius, Math.PI / 2, Math.PI);
        context.ClosePath();
        // Cairo's saved state does not include the path, so Restore keeps the outline that the
        // fill below uses.
        context.Restore();
        context.SetSourceRGBA(color.R, color.G, color.B, color.A);
        context.FillPreserve();
        context.GetTarget().Dispose();
        context.Dispose();
        // The pixbuf is taken from the surface after the drawing context has been disposed.
        var pxb = surface.ToPixbuf();
        surface.Dispose();
        return pxb;
    }

    /// <summary>
    /// Returns the smallest value, keeping the first on ties. An empty array throws, because arr[0]
    /// is read.
    /// </summary>
    private static double Minimum(params double[] arr)
    {
        var firstIndex = 0;

        for (var i = 1; i < arr.Length; i++)
        {
            if (arr[i] < arr[firstIndex])
            {
                firstIndex = i;
            }
        }

        return arr[firstIndex];
    }
}

/// <summary>
/// Partner image page. It keeps no separate full-size source; the Gtk image itself, already scaled
/// to fit 320x240, is what gets saved.
/// </summary>
[Extension("/Warehouse/Presentation/EditNewPartnerPage")]
public class PartnerImagePage : Warehouse.Presentation.Widgets.EditNewPartnerPage
{
    private bool deteleItemImage;
    private bool imageChanged;
    public Image img;
    public Warehouse.Business.Entities.PartnerImage partnerimage;
    private long partnerId = -1;

    [Gtk.Builder.Object] protected Box algRoot;
    [Gtk.Builder.Object] protected Button btnImage;
    [Gtk.Builder.Object] protected Button btnDelete;
    [Gtk.Builder.Object] protected Label lblPrimary;

    public Box mainWidget = new(Orientation.Vertical, 3);
    public Label pageLabel = new(Warehouse.Business.Translator.GetString(StringTable.GetString22()));

    public PartnerImagePage()
    {
        CreateGUI();
    }

    public override Widget PageLabel => pageLabel;
    public override int Priority => 10;

    public override void LoadSettings(Warehouse.Business.Entities.Partner partner)
    {
        partnerId = partner.Id;
        // img is assigned only when a stored image exists; otherwise the button keeps its initial
        // content.
        partnerimage = Warehouse.Business.Entities.PartnerImage.Get(partner.Id, 0, false);
        if (partnerimage != null)
        {
            img = CairoExtensions.LoadGtkImage(partnerimage.Data);
            btnImage.SetChildImage(img);
        }
    }

    public override bool SaveSettings(Warehouse.Business.Entities.Partner partner)
    {
        partnerId = partner.Id;
        // An expired license blocks the whole save with a warning and returns false.
        var license = new BackOfficeLicenseConsumer();
        if (license.Status == Warehouse.Business.Licensing.LicenseConsumerStatus.Expired)
        {
            MessageError.ShowDialog(string.Format(Warehouse.Business.Translator.GetString(StringTable.GetString27()),
                Warehouse.Data.DataHelper.ProductName), ErrorSeverity.Warning, null, MessageButtons.OK);
            return false;
        }

        if (img != null && imageChanged)
        {
            // Existing rows with ids partnerimage.Id and partnerimage.Id + 1 are deleted before
            // the new image is written at index 0.
            if (partnerimage != null)
            {
                Warehouse.Business.BusinessDomain.DataAccessProvider.DeletePartnerImages(partnerimage.Id);
                Warehouse.Business.BusinessDomain.DataAccessProvider.DeletePartnerImages(partnerimage.Id + 1);
            }

            img.Pixbuf = img.Pixbuf.ScaleFitSmooth(new SizeD(320, 240), Gdk.InterpType.Bilinear);
            img.SaveForPartner(partnerId, 0);
        }

        // Runs after the save branch. The delete handler nulls img, so the save branch above does
        // not run after a delete.
        if (deteleItemImage && partnerimage != null)
        {
            Warehouse.Business.BusinessDomain.DataAccessProvider.DeletePartnerImages(partnerimage.Id);
            Warehouse.Business.BusinessDomain.DataAccessProvider.DeletePartnerImages(partnerimage.Id + 1);
        }

        return true;
    }

    private void CreateGUI()
    {
        ComponentHelper.LoadLocalGlade(this, StringTable.GetString23(), StringTable.GetString3());
        lblPrimary.Text = Warehouse.Business.Translator.GetString(StringTable.GetString24());
        btnDelete.SetChildImage(FormHelper.LoadImage(StringTable.GetString5(), 24, 24));
        // Only records the request and hides the preview. Storage changes wait for SaveSettings.
        btnDelete.Clicked += (sender, e) =>
        {
            deteleItemImage = true;
            img = null;
            btnImage.Child.Hide();
        };
        btnImage.Clicked += (sender, e) =>
        {
            var filter = new Warehouse.Presentation.OS.FileChooserFilter
            {
                Name = string.Format(StringTable.GetString25(), StringTable.GetString26(),
                    string.Join(StringTable.GetString16(), StringTable.GetString17(), StringTable.GetString18())),
                FileMasks = [StringTable.GetString18(), StringTable.GetString17()]
            };
            PresentationDomain.OSIntegration.ChooseFileForOpen(
                Warehouse.Business.Translator.GetString(StringTable.GetString7()),
                Environment.SpecialFolder.MyPictures.ToString(), out var path, filter);
            if (!File.Exists(path)) return;
            // The previous preview is destroyed before a new one replaces it.
            if (img != null)
                img.Destroy();

            var loadedPixbuf = new Gdk.Pixbuf(path);
            // Scales to fit 320x240 at load time. SaveSettings scales again with the same bound
            // before writing.
            img = ComponentHelper.ImageFromPixbuf(
                loadedPixbuf.ScaleFitSmooth(new SizeD(320.0, 240.0), Gdk.InterpType.Bilinear));
            btnImage.SetChildImage(img);
            btnImage.ShowAll();
            deteleItemImage = false;
            imageChanged = true;
        };
        Add(algRoot);
        ShowAll();
    }
}

/// <summary>
/// Blocks non-inventory items in two operation types. Stock-taking and transfer details for such
/// items get a message and are cancelled; all other items and senders pass through.
/// </summary>
[Extension("/Warehouse/Presentation/StartUp")]
internal class StockOperationGuard : Warehouse.Presentation.IStartupLauncher
{
    /// <summary>
    /// Subscribes to a static event, so each call to Launch adds another handler.
    /// </summary>
    public void Launch(MessageHandler messageHandler)
    {
        Warehouse.Business.Operations.OperationDetail.BeforeItemEvaluate += OnBeforeItemEvaluate;
    }

    private void OnBeforeItemEvaluate(object sender, Warehouse.Business.Operations.BeforeItemEvaluateArgs e)
    {
        if ((e.Item.Type & Warehouse.Data.ItemType.NonInventory) != Warehouse.Data.ItemType.NonInventory)
            return;

        // Uses exact type matches, so subclasses of these detail types are not intercepted.
        if (sender.GetType() == typeof(Warehouse.Business.Operations.StockTakingOperationDetail))
            Warehouse.Presentation.Dialogs.Message.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.GetString28()),
                StringTable.GetString29(),
                Warehouse.Business.Translator.GetString(StringTable.GetString30()), StringTable.GetString29(),
                MessageButtons.OK);
        else if (sender.GetType() == typeof(Warehouse.Business.Operations.TransferDetail))
            Warehouse.Presentation.Dialogs.Message.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.GetString28()),
                StringTable.GetString29(),
                Warehouse.Business.Translator.GetString(StringTable.GetString31()), StringTable.GetString29(),
                MessageButtons.OK);
        else
            return;

        // Reached only after one of the two messages has been shown.
        e.Cancelled = true;
    }
}

[Extension("/Warehouse/Presentation/Menu")]
public partial class MenuLauncher : IMenuLauncher
{
    /// <summary>
    /// All state in this class is static and shared by every instance.
    /// </summary>
    public static string LAST_GLOBAL_PRODUCTION = StringTable.GetString49();
    private static bool didProduction = false;
    private static bool cancelProgress = false;
    private static Warehouse.Presentation.Dialogs.MessageProgress progress;
    private static List<DateTime> dates;

    /// <summary>
    /// A null main form is ignored. The menu item and its restriction node are created only when
    /// the menu lacks the entry, so repeated initialization adds no duplicates.
    /// </summary>
    public void Initialize(FrmMain mainForm)
    {
        if (mainForm == null)
            return;
        var icon_name = StringTable.GetString32();

        var productMenuItem = mainForm.MainMenu.FindMenuItem(StringTable.GetString33(), true);
        if (productMenuItem == null)
        {
            productMenuItem = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.GetString33(),
                GetMenuLabel);
            productMenuItem.SetImage(icon_name);
            productMenuItem.Activated += (sender, e) => RunGlobalProduction(mainForm);
            mainForm.MainMenu.InsertAfter(StringTable.GetString34(), productMenuItem, false);

            // The node starts restricted by default for Operator, and Operator is then explicitly
            // given AllowedAll for this entry.
            var node = new RestrictionNode(StringTable.GetString33(),
                GetMenuLabel).RestrictByDefaultFor(
                UserAccessLevel.Operator);
            node.SetRestriction(UserAccessLevel.Operator, StringTable.GetString33(), UserRestrictionState.AllowedAll);
            Warehouse.Business.BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString34(), node);
        }
    }

    /// <summary>
    /// Stops with a warning when the license has expired; otherwise calls A. The form argument is
    /// not read here.
    /// </summary>
    public static void RunGlobalProduction(FrmMain aa)
    {
        var license = new BackOfficeLicenseConsumer();
        if (license.Status == Warehouse.Business.Licensing.LicenseConsumerStatus.Expired)
        {
            MessageError.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.GetString35()),
                Warehouse.Business.ErrorSeverity.Warning, null, MessageButtons.OK);
            return;
        }

        A();
    }

    /// <summary>
    /// Sets progress to 100 and disposes the static progress dialog, so progress must hold a fresh
    /// dialog before this runs again. didProduction selects which result message appears.
    /// </summary>
    private static void ShowProductionResult()
    {
        progress.Progress = 100;
        progress.Hide();
        progress.Dispose();

        if (didProduction)
            Warehouse.Presentation.Dialogs.Message.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.GetString28()),
                StringTable.GetString29(),
                Warehouse.Business.Translator.GetString(StringTable.GetString45(), StringTable.GetString37()),
                StringTable.GetString29(), MessageButtons.OK);
        else
            Warehouse.Presentation.Dialogs.Message.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.GetString28()),
                StringTable.GetString29(),
                Warehouse.Business.Translator.GetString(StringTable.GetString46(), StringTable.GetString37()),
                StringTable.GetString29(), MessageButtons.OK);
    }

    /// <summary>
    /// Translated at call time. The same label feeds both the menu item and its restriction node.
    /// </summary>
    internal static string GetMenuLabel()
    {
        return Warehouse.Business.Translator.GetString(StringTable.GetString36());
    }
}

/// <summary>
/// Default shortcut is Ctrl+G. Path uses the same string as the menu entry that MenuLauncher
/// creates, which ties the shortcut to that entry.
/// </summary>
[Extension("/Warehouse/Component/KeyShortcuts")]
internal class KeyShortcutDefinition : Warehouse.Component.ICustomKeyShortcut
{
    public Gdk.Key DefaultKey => Gdk.Key.g;
    public Gdk.ModifierType DefaultModifier => Gdk.ModifierType.ControlMask;
    public string Label => Warehouse.Business.Translator.GetString(StringTable.GetString48(), StringTable.GetString37());
    public int Ordinal => 0;
    public string Parent => StringTable.GetString50();
    public string Path => StringTable.GetString33();
    public string Type => StringTable.GetString51();
}
