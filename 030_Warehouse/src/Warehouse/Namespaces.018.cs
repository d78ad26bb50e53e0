// Namespaces 018's files import and use nothing from: each holds one internal marker so that the namespace is in
// the assembly and those using directives resolve.
namespace Warehouse.Presentation.TicketsMonitor { internal static class NamespaceMarker { } }
namespace Warehouse.Business.Stores { internal static class NamespaceMarker { } }
namespace Warehouse.Business.Sales { internal static class NamespaceMarker { } }
namespace Warehouse.Business.Monitor { internal static class NamespaceMarker { } }
namespace Warehouse.OperationsPeldevioData.Monitor { internal static class NamespaceMarker { } }
namespace Warehouse.FrontOffice.Common.Features { internal static class NamespaceMarker { } }
namespace Warehouse.Component.Controllers { internal static class NamespaceMarker { } }

namespace Warehouse.Business.Devices
{
	/// <summary>An add-in that collects what a finished operation sends on (the restaurant keeps a list of them).</summary>
	public interface ICollectOperationData
	{
	}
}
