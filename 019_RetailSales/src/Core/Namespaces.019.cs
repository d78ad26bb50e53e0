// Namespaces 019's files import and use nothing from: each holds one internal marker so that the namespace is in
// the assembly and those using directives resolve.
namespace Warehouse.OperationsPeldevio.Core { internal static class NamespaceMarker { } }
namespace Warehouse.OperationsPeldevio.Core.PluginPeldevio { internal static class NamespaceMarker { } }
namespace Warehouse.Data.Xsd { internal static class NamespaceMarker { } }
namespace Warehouse.Data.Reflection { internal static class NamespaceMarker { } }
namespace Warehouse.FrontOffice.Common { internal static class NamespaceMarker { } }
namespace Warehouse.FrontOffice.Common.WSClientPeldevio { internal static class NamespaceMarker { } }
namespace Warehouse.FrontOffice.Common.Hardware { internal static class NamespaceMarker { } }
namespace Warehouse.Business.Operations.Receipt { internal static class NamespaceMarker { } }
namespace Warehouse.Presentation.Operations { internal static class NamespaceMarker { } }
namespace Warehouse.Presentation.Mvc { internal static class NamespaceMarker { } }
namespace Warehouse.Component.MVC { internal static class NamespaceMarker { } }
namespace Warehouse.Component.Helper { internal static class NamespaceMarker { } }
namespace Warehouse.Presentation.FormControl { internal static class NamespaceMarker { } }
namespace Warehouse.Component.Dialog.Question { internal static class NamespaceMarker { } }
namespace GtkSharp { internal static class NamespaceMarker { } }
namespace Warehouse.Presentation.Receipts { internal static class NamespaceMarker { } }
