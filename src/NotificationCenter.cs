using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Named notifications between scripts. The name is the method called on each observer, at once:
/// a method with no parameter, or one taking the posted data. Destroyed observers are skipped and
/// dropped; each observer hears a post once.
/// </summary>
public class NotificationCenter {
	private static NotificationCenter mDefaultCenter;

	private Dictionary<string, List<Component>> mObservers = new Dictionary<string, List<Component>>();

	public static NotificationCenter defaultCenter {
		get {
			if (mDefaultCenter == null) {
				mDefaultCenter = new NotificationCenter();
			}
			return mDefaultCenter;
		}
	}

	public void AddObserver (Component observer, string name) {
		List<Component> list;
		if (!mObservers.TryGetValue(name, out list)) {
			list = new List<Component>();
			mObservers[name] = list;
		}
		if (!list.Contains(observer)) {
			list.Add(observer);
		}
	}

	/// <summary>
	/// Removes the observer from every name.
	/// </summary>
	public void RemoveObserver (Component observer) {
		foreach (List<Component> list in mObservers.Values) {
			list.Remove(observer);
		}
	}

	public void PostNotification (Component sender, string name) {
		PostNotification(sender, name, null);
	}

	public void PostNotification (Component sender, string name, Hashtable data) {
		List<Component> list;
		if (!mObservers.TryGetValue(name, out list)) {
			return;
		}
		// Observers may add or remove observers while they are called, so a copy is walked.
		List<Component> observers = new List<Component>(list);
		list.RemoveAll(o => o == null);
		foreach (Component observer in observers) {
			if (observer == null) {
				continue;
			}
			Invoke(observer, name, data);
		}
	}

	private static void Invoke (Component observer, string name, Hashtable data) {
		BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (System.Type type = observer.GetType(); type != null; type = type.BaseType) {
			foreach (MethodInfo method in type.GetMethods(flags)) {
				if (method.Name != name) {
					continue;
				}
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 0) {
					method.Invoke(observer, null);
					return;
				}
				if (parameters.Length == 1) {
					method.Invoke(observer, new object[] { data });
					return;
				}
			}
		}
	}
}
