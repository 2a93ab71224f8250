// Stand-in for Unity's UI and event system: Text, Image, Button, Slider, InputField, Shadow, UnityEvent with
// persistent (scene-set) and runtime listeners, the pointer handler interfaces, and the SceneManagement namespace.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		// Persistent calls are the ones the scene sets: a target, a public method and its fixed arguments.
		internal List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();
		internal List<Delegate> runtime = new List<Delegate>();

		public void AddPersistentListener(Object target, string method, params object[] args) { persistent.Add((target, method, args)); }
		public int GetPersistentEventCount() { return persistent.Count; }
		public void RemoveAllListeners() { runtime.Clear(); }

		protected void Fire(params object[] arg)
		{
			foreach (var p in persistent.ToArray())
			{
				if (p.target == null) continue;
				var m = p.target.GetType().GetMethods().First(x => x.Name == p.method && x.GetParameters().Length == p.args.Length);
				FrameLoop.Guard(() => m.Invoke(p.target, p.args));
			}
			foreach (var d in runtime.ToArray()) FrameLoop.Guard(() => d.DynamicInvoke(arg));
		}

		internal UnityEventBase CopyFor(Dictionary<object, object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (var p in persistent)
				copy.persistent.Add(((Object)(map.TryGetValue(p.target, out var t) ? t : p.target), p.method,
					p.args.Select(a => a is Object o && map.TryGetValue(o, out var m) ? m : a).ToArray()));
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { runtime.Add(call); }
		public void Invoke() { Fire(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { runtime.Add(call); }
		public void Invoke(T0 arg0) { Fire(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour { public Color color = Color.white; }
	public class Text : Graphic { public string text = ""; }
	public class Image : Graphic { public Sprite sprite; }

	public class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Behaviour
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float _value, _max = 1f;
		/// <summary>
		/// A plain field here, so changing it does not clamp value again, unlike Unity's Slider,
		/// which re-clamps when either bound changes.
		/// </summary>
		public float minValue;
		public float maxValue { get { return _max; } set { _max = value; this.value = _value; } }
		public float value
		{
			get { return _value; }
			set
			{
				float v = Math.Max(minValue, Math.Min(_max, value));
				if (v == _value) return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Behaviour
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		string _text = "";
		public string text
		{
			get { return _text; }
			set { value = value ?? ""; if (value == _text) return; _text = value; onValueChanged.Invoke(value); }
		}
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}

	public class Shadow : Behaviour { public bool useGraphicAlpha { get; set; } = true; }
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
	// BattleController imports this namespace and calls nothing in it.
	public static class SceneManager { }
}
