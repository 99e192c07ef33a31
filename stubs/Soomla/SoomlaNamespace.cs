// Stand-in for the namespace Soomla of the store SDK, which the game only names in a `using` line.
namespace Soomla
{
	internal static class NamespaceAnchor {}
}
