// Namespaces 013's files (and 015's, 018's) import and use nothing from: each holds one internal marker so
// that the namespace is in the assembly and those using directives resolve.
namespace Warehouse.Business.Exceptions { internal static class NamespaceMarker { } }
namespace Warehouse.Component.Controller { internal static class NamespaceMarker { } }
namespace Warehouse.Component.Forms { internal static class NamespaceMarker { } }
namespace Warehouse.Component.Widgets { internal static class NamespaceMarker { } }
namespace Warehouse.Presentation.Service { internal static class NamespaceMarker { } }
namespace Warehouse.Presentation.Documents { internal static class NamespaceMarker { } }
namespace Warehouse.Presentation.MiddleForms { internal static class NamespaceMarker { } }
namespace Warehouse.Report { internal static class NamespaceMarker { } }
namespace ValtaTro.Widgets { internal static class NamespaceMarker { } }
