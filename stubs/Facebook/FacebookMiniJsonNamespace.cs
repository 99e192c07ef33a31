// Stand-in for the namespace Facebook.MiniJSON of the Facebook SDK, which the game only names in a `using` line.
namespace Facebook.MiniJSON
{
	internal static class NamespaceAnchor {}
}
