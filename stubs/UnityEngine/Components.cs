// Stand-in for the Unity engine (UnityEngine): rendering, physics, audio, animation and particle
// components. They hold their data and simulate nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static Dictionary<string, Shader> shaders = new Dictionary<string, Shader> ();

		public static Shader Find (string name)
		{
			Shader s;
			if (!shaders.TryGetValue (name, out s))
				shaders [name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;

		internal Material Copy ()
		{
			return new Material { name = name, shader = shader, color = color };
		}
	}

	public class Renderer : Behaviour
	{
		internal Material sharedMaterial;

		public Material material {
			get { return sharedMaterial ?? (sharedMaterial = new Material ()); }
			set { sharedMaterial = value; }
		}
	}

	public class PhysicMaterial : Object
	{
		public float staticFriction;

		public PhysicMaterial (string name)
		{
			this.name = name;
		}
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;
	}

	public class SphereCollider : Collider
	{
		public PhysicMaterial material;
	}

	public enum ForceMode { Force, VelocityChange }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public RigidbodyConstraints constraints;
		public bool isKinematic, freezeRotation;

		public void AddForce (Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.VelocityChange)
				velocity += force;
			else
				velocity += force * (Time.deltaTime / mass);
		}

		public void AddForce (float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddForce (new Vector3 (x, y, z), mode);
		}
	}

	public struct JointLimits
	{
		public float min, max;
	}

	public class HingeJoint : Component
	{
		public JointLimits limits;
	}

	public class Collision
	{
		public GameObject gameObject;

		public Collision (GameObject other)
		{
			gameObject = other;
		}

		public Transform transform { get { return gameObject.transform; } }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool playOnAwake = true;
		float startAt = float.MaxValue;

		public bool isPlaying { get { return Time.time >= startAt; } }

		public void Play ()
		{
			startAt = Time.time;
		}

		public void PlayDelayed (float delay)
		{
			startAt = Time.time + delay;
		}
	}

	public class Animation : Behaviour
	{
		public bool Play (string animation)
		{
			return true;
		}
	}

	public class ParticleSystem : Component
	{
		public void Play ()
		{
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Transform transform;
	}

	public static class Physics
	{
		public static bool Raycast (Ray ray)
		{
			return false;
		}

		public static bool Raycast (Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit ();
			return false;
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { return (Camera)FindObjectOfType (typeof(Camera)); } }

		public Vector3 ScreenToWorldPoint (Vector3 position)
		{
			return position;
		}

		public Ray ScreenPointToRay (Vector3 position)
		{
			return new Ray (position, Vector3.forward);
		}
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Object
	{
		public int width, height;

		public Texture2D (int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		public void ReadPixels (Rect source, int destX, int destY)
		{
		}

		public void Apply ()
		{
		}
	}

	public class WaitForEndOfFrame
	{
	}
}
