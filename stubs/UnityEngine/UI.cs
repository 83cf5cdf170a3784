// Stand-in for Unity's UnityEngine.UI namespace, which the game imports but does not use.
namespace UnityEngine.UI
{
	internal static class Placeholder
	{
	}
}
