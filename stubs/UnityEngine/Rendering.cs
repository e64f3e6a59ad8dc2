// Stand-in for the Unity engine (UnityEngine.dll): cameras, renderers, colliders and particles keep the state the game
// sets and reads; nothing is drawn or simulated.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center { get; set; }
		public Vector3 extents { get; set; }
		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
	}

	public class Renderer : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		[SerializeField] internal Material m_Material;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// Reading material with none set creates and keeps a new Material on the "Diffuse" shader,
		/// and it stays separate from sharedMaterials; in Unity the two are linked, material being
		/// an instanced copy of the first shared material.
		/// </summary>
		public Material material { get { return m_Material ?? (m_Material = new Material(Shader.Find("Diffuse"))); } set { m_Material = value; } }
		public Material[] sharedMaterials { get; set; } = new Material[0];
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Bounds bounds { get; set; }
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
	}
	public class LineRenderer : Renderer { }
	public class TrailRenderer : Renderer { }
	public class MeshFilter : Component { }

	public class Collider : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] internal Vector3 m_Center, m_Size = Vector3.one;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
	}

	public sealed class AudioListener : Behaviour { }

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	// A camera with an orthographic identity projection: screen point = world point offset to the screen centre.
	public sealed class Camera : Behaviour
	{
		public Color backgroundColor { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public float depth { get; set; }

		public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); } }
		public static Camera mainCamera { get { return main; } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			return new Vector3(local.x + Screen.width / 2f, local.y + Screen.height / 2f, local.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = WorldToScreenPoint(position);
			return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = transform.TransformPoint(new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, 0f));
			return new Ray(origin, transform.forward);
		}
	}

	public sealed class ParticleSystem : Component
	{
		[SerializeField] internal bool m_Playing;
		public bool loop { get; set; }
		public bool enableEmission { get; set; } = true;
		/// <summary>
		/// Always 0 in this stub, whereas Unity gives the number of particles currently alive.
		/// </summary>
		public int particleCount { get { return 0; } }
		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		/// <summary>
		/// Here only a playing system with loop set counts as alive; Unity's IsAlive is also true
		/// for a non-looping system while it emits or still has live particles.
		/// </summary>
		public bool IsAlive() { return m_Playing && loop; }
	}

	public sealed class ParticleEmitter : Component
	{
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
		public bool emit { get; set; }
		/// <summary>
		/// Always 0 in this stub, unlike Unity's legacy emitter, which counts its live particles.
		/// </summary>
		public int particleCount { get { return 0; } }
	}
}
