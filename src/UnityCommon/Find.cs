namespace RaldeRa.UnityCommon
{
	public static class Find
	{
		/// <summary>The active object of type T in the loaded scenes, or null.</summary>
		public static T SceneObject<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}
	}
}

// Cheat commands live here.
namespace RaldeRa.Cheats
{
}
