// The namespace Dreadmire, imported by NetworkManager.cs, which takes no type from it; a using needs it to exist.
namespace Dreadmire { internal static class NamespaceMarker { } }
