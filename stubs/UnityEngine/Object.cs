// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform, with a real hierarchy, lifecycle messages
// (through Engine) and Instantiate as a deep clone of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return o is null || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject copy = Cloner.Clone(source, map);
			Engine.Added(copy);
			return (T)map[original];
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			bool held = Engine.HoldMessages(true);
			T copy = Instantiate(original);
			Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
			t.position = position;
			t.rotation = rotation;
			Engine.HoldMessages(held);
			Engine.Added(t.gameObject);
			return copy;
		}

		/// <summary>Destroyed at the end of the frame, as in Unity.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) Engine.ScheduleDestroy(obj);
		}
	}

	/// <summary>Deep copy of a GameObject hierarchy; copied references into the original point at the copy.</summary>
	static class Cloner
	{
		public static GameObject Clone(GameObject source, Dictionary<object, object> map)
		{
			var copies = new List<Component>();
			GameObject root = CopyTree(source, null, map, copies);
			foreach (Component c in copies) Remap(c, map);
			return root;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> copies)
		{
			var go = new GameObject(source.name, source.transform.GetType(), true);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelfField = source.activeSelf;
			map[source] = go;
			foreach (Component c in source.components)
			{
				Component copy = c is Transform ? go.transform : (Component)c.MemberwiseCloneComponent();
				if (c is Transform t)
				{
					go.transform.localPositionField = t.localPositionField;
					go.transform.localRotationField = t.localRotationField;
					go.transform.localScaleField = t.localScaleField;
					if (t is RectTransform rt) ((RectTransform)go.transform).sizeDelta = rt.sizeDelta;
				}
				else
				{
					copy.gameObject = go;
					copy.ResetState();
					go.components.Add(copy);
				}
				map[c] = copy;
				copies.Add(copy);
			}
			if (parent != null)
			{
				go.transform.parentField = parent;
				parent.children.Add(go.transform);
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, go.transform, map, copies);
			return go;
		}

		static void Remap(Component c, Dictionary<object, object> map)
		{
			if (c is Transform) return;
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v == null) continue;
					object nv = RemapValue(v, map, f.FieldType);
					if (!ReferenceEquals(nv, v)) f.SetValue(c, nv);
				}
			}
		}

		static object RemapValue(object v, Dictionary<object, object> map, Type type)
		{
			if (v is Object)
				return map.TryGetValue(v, out object m) ? m : v;
			if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					object e = copy.GetValue(i);
					if (e != null && map.TryGetValue(e, out object m)) copy.SetValue(m, i);
				}
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(e != null && map.TryGetValue(e, out object m) ? m : e);
				return copy;
			}
			return v;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool prefabRoot;

		/// <summary>True for a prefab and its children: kept out of the scene, sent no messages.</summary>
		internal bool isPrefab
		{
			get
			{
				Transform t = transform;
				while (t.parentField != null) t = t.parentField;
				return t.gameObject.prefabRoot;
			}
		}

		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		/// <summary>A RectTransform among the types becomes the object's transform.</summary>
		public GameObject(string name, params Type[] components) : this(name, Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform), true)
		{
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		internal GameObject(string name, Type transformType, bool bare)
		{
			this.name = name;
			transform = (Transform)Activator.CreateInstance(transformType, true);
			transform.gameObject = this;
			this.components.Add(transform);
			Engine.Created(this);
		}

		public bool activeSelf { get { return activeSelfField; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isPrefab) return false;
				for (Transform t = transform; t != null; t = t.parentField)
					if (!t.gameObject.activeSelfField) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			activeSelfField = value;
			Engine.Refresh(this);
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T found && !c.destroyed) return found;
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			c.OnAdded();
			Engine.Refresh(this, c);
			return c;
		}

		/// <summary>Calls the named method on every component that declares it.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
				if (!c.destroyed) Engine.Send(c, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

		internal object MemberwiseCloneComponent() { return MemberwiseClone(); }

		/// <summary>Called when the component is added to its GameObject.</summary>
		internal virtual void OnAdded() { }

		/// <summary>Clears the runtime state a copy must not share with its original.</summary>
		internal virtual void ResetState() { destroyed = false; }
	}

	public class Behaviour : Component
	{
		bool enabledField = true;
		internal bool awoken, started, enabledCalled;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				Engine.Refresh(gameObject, this);
			}
		}

		public bool isActiveAndEnabled { get { return enabledField && gameObject.activeInHierarchy; } }

		internal override void ResetState()
		{
			base.ResetState();
			awoken = started = enabledCalled = false;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentField;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 localPositionField;
		internal Quaternion localRotationField = Quaternion.identity;
		internal Vector3 localScaleField = Vector3.one;

		public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
		public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
		public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

		public Vector3 position
		{
			get { return parentField == null ? localPositionField : parentField.TransformPoint(localPositionField); }
			set { localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
			set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localPositionField + localRotationField * Vector3.Scale(localScaleField, p);
			return parentField == null ? inParent : parentField.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = parentField == null ? p : parentField.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotationField) * (inParent - localPositionField);
			return new Vector3(Div(v.x, localScaleField.x), Div(v.y, localScaleField.y), Div(v.z, localScaleField.z));
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return parentField; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (parentField != null) parentField.children.Remove(this);
			parentField = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.Refresh(gameObject);
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>Direct child with this name, or null.</summary>
		public Transform FindChild(string childName)
		{
			foreach (Transform c in children)
				if (c.gameObject.name == childName && !c.destroyed) return c;
			return null;
		}

		public Transform Find(string childName) { return FindChild(childName); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	/// <summary>Anchored position is the local position in the parent's units; anchors are not modelled.</summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}
