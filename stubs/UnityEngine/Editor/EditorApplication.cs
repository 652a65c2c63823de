// Stand-in for UnityEditor.EditorApplication (Unity 3.5/4.x API): a run is always in play mode.
namespace UnityEditor
{
	public static class EditorApplication
	{
		public static bool isPlaying { get; set; } = true;
	}
}
