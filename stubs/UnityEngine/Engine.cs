// Stand-in for the Unity 4 player loop: what the engine does between the scripts' calls. The host drives it
// (Restart for a fresh start, Step for one frame); scripts never call it. Also here: coroutines and their
// yield instructions, Instantiate's copy, Destroy at frame end, and the console the engine prints to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static List<Action> posted = new List<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static Dictionary<FieldInfo, object> pristineStatics;
		static int frameCount;

		/// <summary>Everything the engine printed since the last Restart (logs, sounds, stand-in output).</summary>
		public static readonly List<string> Lines = new List<string>();

		/// <summary>Exceptions thrown by scripts; Unity logs them and goes on with the next script.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Whether printed lines also go to the console.</summary>
		public static bool Echo;

		public static void Print(string line)
		{
			Lines.Add(line);
			if (Echo)
			{
				Console.WriteLine(line);
			}
		}

		/// <summary>Runs the action at the start of the next frame, as a message from native code arrives.</summary>
		public static void Post(Action action) { posted.Add(action); }

		/// <summary>
		/// A fresh start of the app: every object is gone, time starts at zero, PlayerPrefs are read again from
		/// their file, and the scripts' static fields hold their initial values again.
		/// </summary>
		public static void Restart()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			posted.Clear();
			Lines.Clear();
			Exceptions.Clear();
			frameCount = 0;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			GUI.Reset();
			PlayerPrefs.Reload();
			Resources.assets.Clear();
			ResetStatics();
		}

		/// <summary>One frame of deltaTime seconds, in Unity's order.</summary>
		public static void Step(float deltaTime)
		{
			frameCount++;
			Time.Advance(deltaTime);

			List<Action> messages = posted;
			posted = new List<Action>();
			foreach (Action message in messages)
			{
				Guard(message);
			}

			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (Runs(b) && !b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			ForEachStarted("Update");
			RunCoroutines(false);
			ForEachStarted("LateUpdate");
			GUI.BeginFrame();
			ForEachStarted("OnGUI");
			GUI.EndFrame();
			RunCoroutines(true);
			DestroyQueued();
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		static void ForEachStarted(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && Runs(b))
				{
					Call(b, message);
				}
			}
		}

		static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
			}
		}

		static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Print("Exception: " + e);
		}

		/// <summary>Calls a script method of that name, of any visibility, with no argument or the one given.</summary>
		internal static bool Call(MonoBehaviour b, string name, object value = null)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null)
			{
				return false;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			Guard(() => m.Invoke(b, args));
			return true;
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo found;
			if (!methods.TryGetValue(key, out found))
			{
				for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				}
				methods[key] = found;
			}
			return found;
		}

		/// <summary>
		/// Brings the scripts of this object and its children up to date with their active and enabled state:
		/// Awake the first time the object is active, then OnEnable or OnDisable as it changes.
		/// </summary>
		internal static void Refresh(GameObject go)
		{
			if (!go.live || go.destroyed)
			{
				return;
			}
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed)
				{
					continue;
				}
				if (active && !b.awoken)
				{
					b.awoken = true;
					Call(b, "Awake");
				}
				bool shouldBeEnabled = active && b.enabled && !b.destroyed;
				if (shouldBeEnabled != b.onEnableCalled)
				{
					b.onEnableCalled = shouldBeEnabled;
					Call(b, shouldBeEnabled ? "OnEnable" : "OnDisable");
				}
			}
			for (int i = 0; i < go.transform.childCount; i++)
			{
				Refresh(go.transform.GetChild(i).gameObject);
			}
		}

		internal static void Destroy(Object obj)
		{
			if ((object)obj != null && !destroyQueue.Contains(obj))
			{
				destroyQueue.Add(obj);
			}
		}

		static void DestroyQueued()
		{
			while (destroyQueue.Count > 0)
			{
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (obj.destroyed)
				{
					continue;
				}
				GameObject go = obj as GameObject;
				if (go != null)
				{
					go.transform.SetParent(null);
					DestroyTree(go);
				}
				else if (obj is Component)
				{
					Component c = (Component)obj;
					DestroyComponent(c);
					c.gameObject.components.Remove(c);
				}
				else
				{
					obj.destroyed = true;
				}
			}
		}

		static void DestroyTree(GameObject go)
		{
			for (int i = 0; i < go.transform.childCount; i++)
			{
				DestroyTree(go.transform.GetChild(i).gameObject);
			}
			foreach (Component c in go.components.ToArray())
			{
				DestroyComponent(c);
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				if (b.onEnableCalled)
				{
					b.onEnableCalled = false;
					Call(b, "OnDisable");
				}
				if (b.awoken)
				{
					Call(b, "OnDestroy");
				}
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		internal static Object[] FindObjectsOfType(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject go in objects)
			{
				if (go.activeInHierarchy)
				{
					found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
				}
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				result.SetValue(found[i], i);
			}
			return (Object[])result;
		}

		// ---------------- Instantiate ----------------

		/// <summary>
		/// Copies the object's whole tree with its components' serialized fields (public or [SerializeField]).
		/// References into the copied tree point at the copies; each copied Material is a new one. The copy is
		/// placed at the root and woken if active, as Unity does.
		/// </summary>
		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = source.transform.position;
			foreach (Object o in map.Values)
			{
				GameObject go = o as GameObject;
				if (go != null)
				{
					go.live = true;
					objects.Add(go);
				}
			}
			Refresh(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.SetActiveSilently(source.activeSelf);
			go.layer = source.layer;
			go.tag = source.tag;
			go.transform.SetParent(parent);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					map[c] = go.Attach(c.GetType());
				}
			}
			for (int i = 0; i < source.transform.childCount; i++)
			{
				CloneTree(source.transform.GetChild(i).gameObject, go.transform, map);
			}
			return go;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
					if (serialized && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						object value;
						if (TryCopy(f.GetValue(source), map, out value))
						{
							f.SetValue(target, value);
						}
					}
				}
			}
		}

		static bool TryCopy(object value, Dictionary<Object, Object> map, out object copy)
		{
			copy = value;
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return true;
			}
			if (value is Material)
			{
				copy = new Material((Material)value);
				return true;
			}
			if (value is Object)
			{
				Object mapped;
				if (map.TryGetValue((Object)value, out mapped))
				{
					copy = mapped;
				}
				return true;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element;
					TryCopy(array.GetValue(i), map, out element);
					newArray.SetValue(element, i);
				}
				copy = newArray;
				return true;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object element;
					TryCopy(item, map, out element);
					list.Add(element);
				}
				copy = list;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false))
			{
				copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return true;
			}
			return false;
		}

		// ---------------- Coroutines ----------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			if (Advance(co))
			{
				coroutines.Add(co);
			}
			return co;
		}

		static bool Advance(Coroutine co)
		{
			bool running = false;
			Guard(() => running = co.routine.MoveNext());
			co.frame = frameCount;
			co.wait = running ? co.routine.Current : null;
			WaitForSeconds seconds = co.wait as WaitForSeconds;
			if (seconds != null)
			{
				co.resumeTime = Time.time + seconds.seconds;
			}
			return running;
		}

		/// <summary>
		/// Resumes the coroutines whose wait is over: null next frame, WaitForSeconds in game time,
		/// WaitForEndOfFrame after OnGUI, and a WWW on the next frame once its download has finished (local
		/// servers answer within a frame, which keeps runs repeatable). They stop with their object.
		/// </summary>
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					coroutines.Remove(co);
					continue;
				}
				bool ready;
				if (co.wait is WaitForEndOfFrame)
				{
					ready = endOfFrame;
				}
				else if (endOfFrame || co.frame == frameCount)
				{
					ready = false;
				}
				else if (co.wait is WaitForSeconds)
				{
					ready = Time.time >= co.resumeTime;
				}
				else
				{
					WWW www = co.wait as WWW;
					ready = www == null || www.WaitUntilDone();
				}
				if (ready && !Advance(co))
				{
					coroutines.Remove(co);
				}
			}
		}

		// ---------------- Static fields ----------------

		/// <summary>
		/// Puts back the static fields of the script assemblies (those that define MonoBehaviours) as they were
		/// before the first start, as a new process would have them.
		/// </summary>
		static void ResetStatics()
		{
			bool first = pristineStatics == null;
			if (first)
			{
				pristineStatics = new Dictionary<FieldInfo, object>();
				foreach (FieldInfo f in ScriptStatics())
				{
					pristineStatics[f] = Fresh(f.GetValue(null));
				}
			}
			foreach (KeyValuePair<FieldInfo, object> pair in pristineStatics)
			{
				pair.Key.SetValue(null, Fresh(pair.Value));
			}
		}

		/// <summary>A new array or collection with the same contents, so the kept first values stay untouched.</summary>
		static object Fresh(object value)
		{
			if (value is Array)
			{
				return ((Array)value).Clone();
			}
			return value is ICollection ? Activator.CreateInstance(value.GetType(), value) : value;
		}

		static IEnumerable<FieldInfo> ScriptStatics()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException)
				{
					continue;
				}
				if (assembly == typeof(Engine).Assembly || !types.Any(t => t.IsSubclassOf(typeof(MonoBehaviour))))
				{
					continue;
				}
				foreach (Type type in types)
				{
					if (type.ContainsGenericParameters || type.Name.StartsWith("<"))
					{
						continue;
					}
					System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
					foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsLiteral && !f.IsInitOnly)
						{
							yield return f;
						}
					}
				}
			}
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal float resumeTime;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
