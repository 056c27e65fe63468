// Stand-in for the Unity 4 engine's rendering and audio components and assets (Camera, Renderer, Material,
// Texture2D, Font, GUIText, AudioClip, AudioSource). Nothing is drawn or heard: cameras keep their settings
// and viewport maths, materials their colour, and playing a clip prints its name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
		public bool isOrthoGraphic;
		public float orthographicSize = 5;
		public float aspect;

		public float pixelWidth { get { return rect.width * Screen.width; } }

		public float pixelHeight { get { return rect.height * Screen.height; } }

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
				{
					if (c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cameras = new List<Camera>();
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
				{
					if (c.enabled)
					{
						cameras.Add(c);
					}
				}
				return cameras.ToArray();
			}
		}

		/// <summary>An orthographic view of orthographicSize half-height, centred on the camera's position.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 offset = position - transform.position;
			float halfWidth = orthographicSize * pixelWidth / pixelHeight;
			return new Vector3(rect.x * Screen.width + (0.5f + offset.x / (2 * halfWidth)) * pixelWidth,
				rect.y * Screen.height + (0.5f + offset.y / (2 * orthographicSize)) * pixelHeight, offset.z);
		}
	}

	public class Renderer : Component
	{
		public Material[] materials = { new Material() };

		public Material material
		{
			get { return materials[0]; }
			set { materials[0] = value; }
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
		}
	}

	public class Texture2D : Object
	{
		readonly Color[] pixels;
		readonly int width;

		public Texture2D(int width, int height)
		{
			this.width = width;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }

		public void Apply() { }
	}

	public class Font : Object { }

	public sealed class GUIText : Behaviour
	{
		public string text;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public Vector2 pixelOffset;
	}

	/// <summary>A named placeholder for a sound.</summary>
	public sealed class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;
		public bool loop;
		public float volume = 1;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			Engine.Print("music: " + clip.name);
		}

		public void Pause()
		{
			isPlaying = false;
			Engine.Print("music paused: " + clip.name);
		}
	}
}
