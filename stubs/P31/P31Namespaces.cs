// Stand-in for the namespaces P31 and P31RestKit of the phone plug-ins' shared library, which the game only names in `using` lines.
namespace P31
{
	internal static class NamespaceAnchor {}
}

namespace P31RestKit
{
	internal static class NamespaceAnchor {}
}
