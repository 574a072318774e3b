// Stand-in for the Unity engine's UI: UnityEngine.UI graphics and buttons, UnityEngine.Events
// callbacks, and the UnityEngine.EventSystems raycast over the active UI objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera);
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>A persistent call, as a prefab stores it: a method of a component on a target object.</summary>
	public sealed class PersistentCall
	{
		public GameObject target;
		public string component, method;
	}

	public abstract class UnityEventBase
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();
		internal UnityEventBase CloneMapped(Dictionary<Object, Object> map)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (PersistentCall p in persistentCalls)
			{
				Object target;
				copy.persistentCalls.Add(new PersistentCall { target = map.TryGetValue(p.target, out target) ? (GameObject)target : p.target, component = p.component, method = p.method });
			}
			return copy;
		}
		protected void InvokePersistent()
		{
			foreach (PersistentCall p in persistentCalls.ToArray())
			{
				if (p.target == null) continue;
				Component c = p.target.GetComponent(p.component);
				if (c == null) continue;
				MethodInfo m = c.GetType().GetMethod(p.method, Type.EmptyTypes);
				if (m == null) throw new MissingMethodException(p.component, p.method);
				try { m.Invoke(c, null); }
				catch (TargetInvocationException e) { StandInPlayer.ReportException(e.InnerException); }
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] readonly List<UnityAction> m_listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_listeners.Add(call); }
		public void Invoke()
		{
			InvokePersistent();
			foreach (UnityAction a in m_listeners.ToArray())
			{
				try { a(); }
				catch (Exception e) { StandInPlayer.ReportException(e); }
			}
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour { }

	public class Image : Graphic
	{
		public Sprite sprite;
		public Sprite overrideSprite;
		public float fillAmount = 1f;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Selectable : Behaviour
	{
		/// <summary>
		/// This is the Image on the same object, whereas Unity's Selectable.image is the target
		/// graphic cast to Image, which may sit on another object.
		/// </summary>
		public Image image { get { return GetComponent<Image>(); } }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
		/// <summary>
		/// The event system argument is ignored here, while in Unity the event data keeps it.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	/// <summary>Raycasts hit the active UI objects that draw something or take clicks (a Graphic or a
	/// Button) and whose rectangle holds the point, the topmost first; a component implementing
	/// ICanvasRaycastFilter that refuses the point lets it through.</summary>
	public class EventSystem : Behaviour
	{
		public static EventSystem current
		{
			get
			{
				foreach (GameObject go in World.Objects)
					if (go.activeInHierarchy) { EventSystem es = go.GetComponent<EventSystem>(); if (es != null && es.enabled) return es; }
				return null;
			}
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (GameObject go in Hits(eventData.position)) raycastResults.Add(new RaycastResult { gameObject = go });
		}

		internal static List<GameObject> Hits(Vector2 point)
		{
			List<GameObject> drawn = new List<GameObject>();
			foreach (GameObject go in World.Objects)
				if (go.transform.m_parent == null && go.activeInHierarchy) Drawn(go.transform, drawn);
			List<GameObject> hits = new List<GameObject>();
			for (int i = drawn.Count - 1; i >= 0; i--)
			{
				GameObject go = drawn[i];
				RectTransform rt = go.transform as RectTransform;
				if (!rt.ScreenRect().Contains(point)) continue;
				bool refused = false;
				foreach (Component c in go.m_components)
					if (c is ICanvasRaycastFilter && !((ICanvasRaycastFilter)c).IsRaycastLocationValid(point, Camera.main)) refused = true;
				if (!refused) hits.Add(go);
			}
			return hits;
		}
		static void Drawn(Transform t, List<GameObject> list)
		{
			if (!t.gameObject.activeInHierarchy) return;
			GameObject go = t.gameObject;
			if (go.transform is RectTransform)
			{
				UI.Graphic g = go.GetComponent<UI.Graphic>();
				// An object with a Selectable but no enabled Graphic counts as a hit here too,
				// whereas Unity's GraphicRaycaster only hits Graphic components.
				if ((g != null && g.enabled) || go.GetComponent<UI.Selectable>() != null) list.Add(go);
			}
			foreach (Transform c in t.m_children) Drawn(c, list);
		}
	}
}
