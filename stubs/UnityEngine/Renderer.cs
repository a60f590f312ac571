// Stand-in for the Unity engine: renderers, materials, lights and the animator. Nothing is drawn;
// each keeps the values set on it, and a particle renderer keeps the particles it last drew.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Matrix4x4> _matrices = new Dictionary<string, Matrix4x4>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

		public Material(Shader shader) { }
		public Material(Material source)
		{
			_matrices = new Dictionary<string, Matrix4x4>(source._matrices);
			_floats = new Dictionary<string, float>(source._floats);
		}

		public void SetMatrix(string name, Matrix4x4 matrix) { _matrices[name] = matrix; }
		public Matrix4x4 GetMatrix(string name) { Matrix4x4 m; return _matrices.TryGetValue(name, out m) ? m : Matrix4x4.identity; }
		public void SetFloat(string name, float value) { _floats[name] = value; }
	}

	public class Renderer : Component
	{
		Material _instance;

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }

		/// <summary>The renderer's own copy of its shared material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (_instance == null)
				{
					_instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
					sharedMaterial = _instance;
				}
				return _instance;
			}
			set { _instance = value; sharedMaterial = value; }
		}

		internal virtual void Draw() { }
	}

	public class ParticleSystemRenderer : Renderer
	{
		/// <summary>The particles as they were when this renderer last drew them.</summary>
		public ParticleSystem.Particle[] drawnParticles { get; private set; } = new ParticleSystem.Particle[0];

		internal override void Draw()
		{
			ParticleSystem ps = GetComponent<ParticleSystem>();
			if (ps == null) return;
			var particles = new ParticleSystem.Particle[ps.particleCount];
			ps.GetParticles(particles);
			drawnParticles = particles;
		}
	}

	public class Light : Behaviour
	{
		public int cullingMask { get; set; } = -1;
	}

	public class Animator : Behaviour
	{
		/// <summary>The state last started with Play.</summary>
		public string playingState { get; private set; }

		public void Play(string stateName) { playingState = stateName; }
	}
}
