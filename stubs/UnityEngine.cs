// A plain stand-in for the Unity engine, which can't be had here: only the members that the game, its host
// and the plug-in replacements call, run frame by frame as Unity runs them. No physics, rendering, sound
// device or network peer: it prints what it would play, open, load or send.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;

		public virtual string name { get; set; }

		public static implicit operator bool(Object p_object)
		{
			return p_object != null && !p_object.m_destroyed;
		}

		// Copies a GameObject into the scene; references to the original's own GameObject or components point at the copy's.
		public static Object Instantiate(Object p_original, Vector3 p_position, Quaternion p_rotation)
		{
			// Only a GameObject can be copied in this stub; Unity also accepts a component, copies
			// its GameObject and returns the copied component.
			GameObject original = (GameObject)p_original;
			GameObject copy = new GameObject(original.name + "(Clone)");
			Dictionary<object, object> map = new Dictionary<object, object> { { original, copy }, { original.transform, copy.transform } };
			foreach (Component c in original.m_components.Skip(1))
			{
				map[c] = copy.AddComponent(c.GetType());
			}
			foreach (KeyValuePair<object, object> pair in map)
			{
				for (Type t = pair.Key.GetType(); t != typeof(Component) && t != typeof(GameObject); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = f.GetValue(pair.Key);
						f.SetValue(pair.Value, value != null && map.ContainsKey(value) ? map[value] : value);
					}
				}
			}
			// The rotation argument is ignored here, whereas Unity gives the copy that rotation.
			copy.transform.position = p_position;
			copy.Wake();
			return copy;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return GameObject.s_scene.Where(g => g.activeSelf).SelectMany(g => g.m_components.Prepend<Object>(g)).OfType<T>().ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static void Destroy(Object p_object)
		{
			// The object goes at once in this stub; Unity puts off destruction until after the
			// current Update loop.
			p_object.m_destroyed = true;
			Component component = p_object as Component;
			if (component != null)
			{
				component.m_gameObject.m_components.Remove(component);
				return;
			}
			GameObject.s_scene.Remove((GameObject)p_object);
			((GameObject)p_object).m_components.ForEach(c => c.m_destroyed = true);
		}

		public static void DontDestroyOnLoad(Object p_object)
		{
			((GameObject)p_object).m_kept = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> s_scene = new List<GameObject>();
		internal List<Component> m_components = new List<Component>();
		internal bool m_kept;
		private bool m_active = true;

		// A prefab (the stand-in's own flag) stays out of the scene: Find and frames don't see it, its copies are in it.
		public GameObject(string p_name, bool p_prefab = false)
		{
			name = p_name;
			AddComponent<Transform>();
			if (!p_prefab)
			{
				s_scene.Add(this);
			}
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public bool activeSelf { get { return m_active; } }

		public static GameObject Find(string p_name)
		{
			return s_scene.FirstOrDefault(g => g.m_active && g.name == p_name);
		}

		public void SetActive(bool p_active)
		{
			m_active = p_active;
			Wake();
		}

		internal void Wake()
		{
			if (!m_active || !s_scene.Contains(this))
			{
				return;
			}
			foreach (Component c in m_components.Where(c => !c.m_awoken).ToArray())
			{
				c.m_awoken = true;
				c.Send("Awake");
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return m_components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type p_type)
		{
			// Awake waits for Wake or the next frame in this stub; Unity calls it from within
			// AddComponent on an active GameObject.
			Component component = (Component)Activator.CreateInstance(p_type);
			component.m_gameObject = this;
			m_components.Add(component);
			return component;
		}

		public void SendMessage(string p_method, params object[] p_value)
		{
			foreach (Component c in m_components.ToArray())
			{
				c.Send(p_method, p_value);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;
		internal bool m_started;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>() where T : Component
		{
			return m_gameObject.GetComponent<T>();
		}

		// Calls the method of that name and count of arguments, private ones too; what it throws is logged, as Unity does.
		internal void Send(string p_method, params object[] p_args)
		{
			MethodInfo method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == p_method && m.GetParameters().Length == p_args.Length);
			try
			{
				method?.Invoke(this, p_args);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
			}
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here, so switching it calls no OnEnable or OnDisable as Unity does.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal static List<Tuple<MonoBehaviour, string, float>> s_invokes = new List<Tuple<MonoBehaviour, string, float>>();

		public void Invoke(string p_method, float p_delay)
		{
			s_invokes.Add(Tuple.Create(this, p_method, Time.time + p_delay));
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Transform parent;

		public int childCount { get { return GameObject.s_scene.Count(g => g.transform.parent == this); } }
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float p_x, float p_y)
		{
			x = p_x;
			y = p_y;
		}

		public static Vector2 one { get { return new Vector2(1, 1); } }

		public static Vector2 operator *(Vector2 p_v, float p_d)
		{
			return new Vector2(p_v.x * p_d, p_v.y * p_d);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float p_x, float p_y, float p_z)
		{
			x = p_x;
			y = p_y;
			z = p_z;
		}

		public static Vector3 zero { get { return new Vector3(); } }

		public static Vector3 operator +(Vector3 p_a, Vector3 p_b)
		{
			return new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
		}

		public static Vector3 operator *(Vector3 p_v, float p_d)
		{
			return new Vector3(p_v.x * p_d, p_v.y * p_d, p_v.z * p_d);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", x, y, z);
		}
	}

	public struct Quaternion
	{
		/// <summary>
		/// This stub's identity has all four components zero; Unity's identity has w equal to one.
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float p_x, float p_y, float p_width, float p_height)
		{
			x = p_x;
			y = p_y;
			width = p_width;
			height = p_height;
		}

		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float p_r, float p_g, float p_b, float p_a)
		{
			r = p_r;
			g = p_g;
			b = p_b;
			a = p_a;
		}
	}

	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size;
	}

	public class Rigidbody : Component
	{
		private bool m_kinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;

		// A kinematic body is out of the physics engine's hands: it stops.
		public bool isKinematic
		{
			get { return m_kinematic; }
			set { m_kinematic = value; velocity = angularVelocity = value ? Vector3.zero : velocity; }
		}

		/// <summary>
		/// Does nothing here; Unity wakes a sleeping body.
		/// </summary>
		public void WakeUp()
		{
		}
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		/// <summary>
		/// Gives the first camera found; Unity gives the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
	}

	public class Texture2D : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool isPlaying;

		/// <summary>
		/// The delay is ignored and isPlaying never turns false again in this stub; Unity waits out
		/// the delay before playing.
		/// </summary>
		public void Play(ulong p_delay)
		{
			isPlaying = true;
			PlayOneShot(clip);
		}

		public void PlayOneShot(AudioClip p_clip)
		{
			Console.WriteLine("play " + p_clip.name);
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Kept in memory only; Unity saves these values between runs.
		/// </summary>
		private static Dictionary<string, object> s_values = new Dictionary<string, object>();

		public static int GetInt(string p_key, int p_default = 0)
		{
			object value;
			return s_values.TryGetValue(p_key, out value) && value is int ? (int)value : p_default;
		}

		public static string GetString(string p_key)
		{
			object value;
			return s_values.TryGetValue(p_key, out value) ? value as string ?? "" : "";
		}

		public static void SetInt(string p_key, int p_value)
		{
			s_values[p_key] = p_value;
		}

		public static void SetString(string p_key, string p_value)
		{
			s_values[p_key] = p_value;
		}
	}

	public enum RuntimePlatform
	{
		WindowsEditor,
		IPhonePlayer,
		Android
	}

	public static class Application
	{
		private static string s_level;
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string loadedLevelName;
		public static bool hasQuit;

		public static void LoadLevel(string p_name)
		{
			s_level = p_name;
		}

		public static void OpenURL(string p_url)
		{
			Console.WriteLine("open " + p_url);
		}

		public static void Quit()
		{
			hasQuit = true;
			Console.WriteLine("quit");
		}

		// The stand-in's own call: runs one frame; true when a level was loaded at its end, for the host to build.
		public static bool RunFrame()
		{
			GameObject[] scene = GameObject.s_scene.ToArray();
			foreach (GameObject g in scene)
			{
				g.Wake();
			}
			foreach (Component c in Live(scene).Where(c => !c.m_started))
			{
				c.m_started = true;
				c.Send("Start");
			}
			foreach (Component c in Live(scene).Where(c => c.m_started))
			{
				c.Send("Update");
			}
			foreach (Tuple<MonoBehaviour, string, float> i in MonoBehaviour.s_invokes.Where(i => i.Item3 <= Time.time).ToList())
			{
				MonoBehaviour.s_invokes.Remove(i);
				if (i.Item1)
				{
					i.Item1.Send(i.Item2);
				}
			}
			Input.keyDown = KeyCode.None;
			Input.touches = Input.touches.Where(t => t.phase < TouchPhase.Ended).Select(t => new Touch { position = t.position, phase = TouchPhase.Stationary }).ToArray();
			Time.realtimeSinceStartup += 1 / 60f;
			Time.deltaTime = Time.timeScale / 60;
			Time.time += Time.deltaTime;
			if (s_level == null)
			{
				return false;
			}
			GameObject.s_scene.Where(g => !g.m_kept).ToList().ForEach(Object.Destroy);
			loadedLevelName = s_level;
			s_level = null;
			Console.WriteLine("level " + loadedLevelName);
			return true;
		}

		private static IEnumerable<Component> Live(GameObject[] p_scene)
		{
			foreach (GameObject g in p_scene)
			{
				foreach (Component c in g.m_components.ToArray())
				{
					if (g.activeSelf && c && !(c is Behaviour && !((Behaviour)c).enabled))
					{
						yield return c;
					}
				}
			}
		}
	}

	public enum KeyCode
	{
		None,
		Escape
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// touches and keyDown are set by the host from what is typed; a frame ages them.
	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static KeyCode keyDown;

		public static bool GetKeyDown(KeyCode p_key)
		{
			return keyDown == p_key;
		}

		public static void ResetInputAxes()
		{
			keyDown = KeyCode.None;
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float realtimeSinceStartup;
		public static float timeScale = 1;

		public static float fixedTime { get { return time; } }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Debug
	{
		public static void Log(object p_message)
		{
			Console.WriteLine(p_message);
		}
	}

	// isServer and isClient are set by the host for the connection made before the scene.
	public static class Network
	{
		public static bool isServer;
		public static bool isClient;

		public static Object Instantiate(Object p_prefab, Vector3 p_position, Quaternion p_rotation, int p_group)
		{
			// The group is ignored and no copy is made on other devices, unlike Unity, which
			// instantiates the prefab on every connected peer.
			return Object.Instantiate(p_prefab, p_position, p_rotation);
		}

		public static void Disconnect()
		{
			isServer = isClient = false;
			Console.WriteLine("disconnect");
		}
	}

	public enum RPCMode
	{
		Server,
		Others,
		All
	}

	public class RPC : Attribute
	{
	}

	public class NetworkView : Behaviour
	{
		public bool isMine = true;

		// Prints the call sent to the other device; RPCMode.All also calls it here.
		public void RPC(string p_method, RPCMode p_mode, params object[] p_args)
		{
			Console.WriteLine("RPC " + p_method + " " + p_mode);
			if (p_mode == RPCMode.All)
			{
				gameObject.SendMessage(p_method, p_args);
			}
		}
	}

	public class BitStream
	{
		public bool isWriting;

		/// <summary>
		/// Leaves the value untouched; Unity writes it to or reads it from the stream.
		/// </summary>
		public void Serialize(ref int p_value)
		{
		}
	}

	public struct NetworkMessageInfo
	{
	}
}
