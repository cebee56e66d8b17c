// Stand-in for the Unity engine's components and assets that the scripts use (UnityEngine: Sprite,
// Bounds, Material, Renderer, SpriteRenderer, MeshRenderer, TextMesh, Camera, Rigidbody2D, Collider2D,
// CircleCollider2D). Unity is not rebuilt here and nothing is drawn: a sprite is a blank placeholder
// of a given size.
using System;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Bounds bounds;

		public Sprite (string name, float size)
		{
			this.name = name;
			bounds.size = new Vector3 (size, size, 0);
		}
	}

	public struct Bounds
	{
		public Vector3 size;
	}

	[Serializable]
	public class Material
	{
		public Color color = Color.white;
	}

	/// <summary>
	/// Each renderer has its own material, copied with the renderer.
	/// </summary>
	public class Renderer : Component
	{
		public Material material = new Material ();
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public Bounds bounds {
			get { return new Bounds { size = Vector3.Scale (sprite.bounds.size, transform.lossyScale) }; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Camera : Behaviour
	{
	}

	public class Rigidbody2D : Component
	{
		public float mass = 1;
	}

	public class Collider2D : Behaviour
	{
		private static int last_id;
		internal readonly int id = ++last_id;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}
}
