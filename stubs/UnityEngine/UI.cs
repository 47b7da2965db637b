// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events), event system data
// (UnityEngine.EventSystems) and scene management namespaces: components that keep the values
// the scripts set, and events that call their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<Action> listeners = new List<Action>();

		public void AddListener(Action call) { listeners.Add(call); }
		public void RemoveListener(Action call) { listeners.Remove(call); }
		public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
	}

	public class UnityEvent<T>
	{
		readonly List<Action<T>> listeners = new List<Action<T>>();

		public void AddListener(Action<T> call) { listeners.Add(call); }
		public void RemoveListener(Action<T> call) { listeners.Remove(call); }
		public void Invoke(T arg) { foreach (Action<T> a in listeners.ToArray()) a(arg); }
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Empty: the scripts import the namespace but load no scenes.</summary>
	public static class SceneManager { }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Outline : Behaviour
	{
		public Color effectColor = Color.black;
	}

	public class Toggle : Behaviour
	{
		public class ToggleEvent : Events.UnityEvent<bool> { }

		bool on;
		public ToggleEvent onValueChanged = new ToggleEvent();

		/// <summary>A change calls the onValueChanged listeners.</summary>
		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Behaviour
	{
		public string text = "";
	}
}
