// Stand-in for the ShatterToolkit package: src only names its namespace in a using line.
namespace ShatterToolkit
{
	internal static class Namespace
	{
	}
}
