// Stand-in for the namespace Zenmetor.Localization of the localization plug-in, which the game only names in `using` lines.
namespace Zenmetor.Localization
{
	internal static class NamespaceAnchor {}
}
