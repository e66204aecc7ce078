// Stand-in for 3DTools (WPF 3D helpers). Part 009 names its namespace _3DTools and calls none of its types, so the
// stand-in holds the namespace only.
namespace _3DTools
{
	internal static class NamespaceMarker
	{
	}
}
