// Stand-in for the Curvy package: src only names its FluffyUnderware.Curvy.Examples namespace in a using line.
namespace FluffyUnderware.Curvy.Examples
{
	internal static class Namespace
	{
	}
}
