using Warehouse.Business.Labels;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;

namespace LabelPrinting;

/// <summary>
/// The join to the main menu: the designer's item (named by the restriction key its buttons check) after
/// Tools > Devices..., where the label printers are set up; a click calls <see cref="Launch"/>. The symbol
/// library's pictures are handed to the label printers' image reader.
/// </summary>
public partial class LabelDesignerMenu
{
    public void Initialize(FrmMain mainForm)
    {
        MenuItemBase item = PresentationDomain.OSIntegration.CreateMenuItem(MenuName, GetMenuLabel);
        item.Activated += (o, e) => Launch();
        mainForm.MainMenu.InsertAfter("mnuEditDevices", item);
        LabelImageResolver.EmbeddedReaders.Add(LabelImageLoader.LoadBytes);
    }
}
