// Stand-in for the Unity engine: cameras with their culling masks and matrices, render textures
// as plain objects, and the part of a frame's rendering that calls scripts (OnWillRenderObject on
// the objects a camera sees, OnRenderObject, then the camera's OnRenderImage effects in a chain).
// No pixels are drawn; a renderer keeps what it was given when drawn.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }

		/// <summary>The camera rendering now; null outside rendering.</summary>
		public static Camera current { get; private set; }

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main { get { return Live().FirstOrDefault(c => c.tag == "MainCamera"); } }

		// Camera space looks down -z, as in Unity.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				return Matrix4x4.Scale(new Vector3(1, 1, -1)) *
					Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(transform.rotation), Vector3.one) *
					Matrix4x4.TRS(-transform.position, Quaternion.identity, Vector3.one);
			}
		}

		public Matrix4x4 cameraToWorldMatrix
		{
			get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1, 1, -1)); }
		}

		static IEnumerable<Camera> Live()
		{
			return Engine.LiveBehaviours().OfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth);
		}

		/// <summary>Each enabled camera in depth order: scripts on the objects it sees are told
		/// before their renderers draw, every script after, then its image effects run.</summary>
		internal static void RenderFrame()
		{
			foreach (Camera cam in Live().ToArray())
			{
				current = cam;
				foreach (GameObject go in Engine.Objects.ToArray())
				{
					Renderer r = go.activeInHierarchy ? go.GetComponent<Renderer>() : null;
					if (r == null || !r.enabled || (cam.cullingMask & (1 << go.layer)) == 0) continue;
					foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Engine.SendMessage(mb, "OnWillRenderObject");
					r.Draw();
				}
				foreach (MonoBehaviour mb in Engine.LiveBehaviours().OfType<MonoBehaviour>()) if (mb.isActiveAndEnabled) Engine.SendMessage(mb, "OnRenderObject");
				RenderTexture source = new RenderTexture(Screen.width, Screen.height, 24);
				foreach (MonoBehaviour mb in cam.GetComponents<MonoBehaviour>())
				{
					MethodInfo m = mb.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (m == null || !mb.isActiveAndEnabled) continue;
					var destination = new RenderTexture(Screen.width, Screen.height, 24);
					m.Invoke(mb, new object[] { source, destination });
					source = destination;
				}
			}
			current = null;
		}
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	/// <summary>A render target without pixels.</summary>
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public static class Graphics
	{
		/// <summary>Copies source to destination through the material; no pixels are kept.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
