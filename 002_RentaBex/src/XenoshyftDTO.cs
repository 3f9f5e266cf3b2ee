// The namespace XenoshyftDTO, imported by Card.cs, which takes no type from it; a using needs it to exist.
namespace XenoshyftDTO { internal static class NamespaceMarker { } }
