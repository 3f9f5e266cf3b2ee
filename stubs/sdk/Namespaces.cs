// The publisher SDK's namespaces that the game imports but takes no type from (see README.md); a using of a
// namespace needs it to exist, so each holds one empty marker class.
namespace Stores { internal static class NamespaceMarker { } }
namespace TorsaNix.Network { internal static class NamespaceMarker { } }
namespace RentaBex.CorePlugin.Web { internal static class NamespaceMarker { } }
namespace RentaBex.CrossPromoUI.Plugin.Domain { internal static class NamespaceMarker { } }
