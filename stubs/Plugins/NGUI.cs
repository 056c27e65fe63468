// Stand-in for NGUI 3 (the UI kit): the widgets, interaction, layout and tween components and the
// NGUITools helpers the game's scripts call. Widgets hold their text, colour and alpha; nothing is drawn.
// The host's touch reaches a button or toggle through UICamera.Click, as NGUI's UICamera delivers it.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class NGUITools
{
	public static float soundVolume = 1f;

	/// <summary>Instantiates the prefab under the parent, at its origin, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		return component != null ? component : go.AddComponent<T>();
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T component = t.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		for (int i = 0; i < go.transform.childCount; i++)
		{
			SetLayer(go.transform.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>Plays the clip once; this stand-in prints its name.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		if (clip != null && volume * soundVolume > 0.01f)
		{
			Engine.Print("sound: " + clip.name);
		}
		return null;
	}
}

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	/// <summary>A call of the target's method, as an Inspector entry names it.</summary>
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	EventDelegate() { }

	public void Execute()
	{
		if (mCallback != null)
		{
			mCallback();
		}
		else if (mTarget != null)
		{
			mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(mTarget, null);
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			del.Execute();
		}
	}
}

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UIPanel : MonoBehaviour
{
	/// <summary>An unclipped panel is as wide as the screen.</summary>
	public float width { get { return Screen.width; } }
}

public class UIScrollView : MonoBehaviour { }

public class UIAnchor : MonoBehaviour { }

public class UIRoot : MonoBehaviour { }

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (enabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}

public class UIToggle : MonoBehaviour
{
	static List<UIToggle> list = new List<UIToggle>();

	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;

	/// <summary>In a group, a toggle is only turned off by another one turning on.</summary>
	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (group == 0 || value)
			{
				Set(value);
			}
		}
	}

	public static UIToggle GetActiveToggle(int group)
	{
		foreach (UIToggle toggle in list)
		{
			if (toggle.group == group && toggle.mIsActive)
			{
				return toggle;
			}
		}
		return null;
	}

	void Awake()
	{
		mIsActive = startsActive;
		list.Add(this);
	}

	void OnDestroy() { list.Remove(this); }

	void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}

	void Set(bool state)
	{
		if (mIsActive == state)
		{
			return;
		}
		if (state && group != 0)
		{
			foreach (UIToggle other in list.ToArray())
			{
				if (other != this && other.group == group)
				{
					other.Set(false);
				}
			}
		}
		mIsActive = state;
		UIToggle previous = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = previous;
	}
}

public class UICamera : MonoBehaviour
{
	static List<UICamera> list = new List<UICamera>();
	static GameObject pressed;

	public LayerMask eventReceiverMask = -1;

	/// <summary>The camera of the first enabled UICamera, the one that handles touches.</summary>
	public static Camera mainCamera
	{
		get
		{
			UICamera handler = eventHandler;
			return handler != null ? handler.camera : null;
		}
	}

	static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in list)
			{
				if (cam.enabled && cam.gameObject.activeInHierarchy)
				{
					return cam;
				}
			}
			return null;
		}
	}

	/// <summary>True while the touched object is handling the touch.</summary>
	public static bool IsPressed(GameObject go) { return pressed != null && pressed == go; }

	/// <summary>
	/// The host's touch on a UI object: delivered as OnClick unless no UICamera is enabled or its
	/// eventReceiverMask leaves out the object's layer. Returns whether it was delivered.
	/// </summary>
	public static bool Click(GameObject go)
	{
		UICamera handler = eventHandler;
		if (handler == null || (handler.eventReceiverMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
		{
			return false;
		}
		pressed = go;
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		pressed = null;
		return true;
	}

	void Awake() { list.Add(this); }

	void OnDestroy() { list.Remove(this); }
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	/// <summary>Lays the children out in a row, one cellWidth apart.</summary>
	public void Reposition()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).localPosition = new Vector3(i * cellWidth, 0, 0);
		}
	}
}

public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;
}

public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject { get; private set; }

	/// <summary>Starts centred on the first child, as the nearest one to the panel's centre.</summary>
	void OnEnable()
	{
		if (centeredObject == null && transform.childCount > 0)
		{
			CenterOn(transform.GetChild(0));
		}
	}

	public void CenterOn(Transform target) { centeredObject = target.gameObject; }
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;

	public void AddOnFinished(EventDelegate.Callback del) { onFinished.Add(new EventDelegate(del)); }

	protected abstract void OnUpdate(float factor);

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.AddMissingComponent<T>();
		tween.duration = duration;
		tween.mFactor = 0;
		tween.enabled = true;
		return tween;
	}

	void Update()
	{
		mFactor = duration > 0 ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
		OnUpdate(mFactor);
		if (mFactor >= 1f)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor) { GetComponent<UIWidget>().alpha = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = go.GetComponent<UIWidget>().alpha;
		tween.to = alpha;
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}
}
