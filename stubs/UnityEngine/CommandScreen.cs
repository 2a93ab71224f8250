// Stand-in for the device's screen and touch input: typed commands, one a line (show, tap PATH,
// type PATH TEXT (a Slider takes a number), hold PATH SECONDS, wait SECONDS, quit). PATH is object names from
// a root joined by '/', name#N for the Nth sibling of that name.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class CommandScreen
	{
		public static GameObject Resolve(string path)
		{
			Transform t = null;
			foreach (var part in path.Split('/'))
			{
				string[] nn = part.Split('#');
				int n = nn.Length > 1 ? int.Parse(nn[1]) : 1;
				var level = t == null ? FrameLoop.roots.Where(r => !r.asset).Select(r => r.transform) : t.children;
				t = level.Where(c => c.name == nn[0]).Skip(n - 1).FirstOrDefault();
				if (t == null) return null;
			}
			return t.gameObject;
		}

		public static string PathOf(Transform t)
		{
			var siblings = t.parent == null ? FrameLoop.roots.Where(r => !r.asset).Select(r => r.transform).ToList() : t.parent.children;
			string name = t.name;
			var same = siblings.Where(s => s.name == name).ToList();
			if (same.Count > 1) name += "#" + (same.IndexOf(t) + 1);
			return t.parent == null ? name : PathOf(t.parent) + "/" + name;
		}

		// Every active object that shows something, one line each.
		public static string Show()
		{
			var sb = new StringBuilder();
			foreach (var go in GameObject.SceneObjects().Where(g => g.activeInHierarchy))
			{
				var parts = go.components.OfType<Behaviour>().Where(c => c.enabled || c is Button).Select(Describe).Where(s => s != null).ToList();
				if (parts.Count > 0) sb.AppendLine(PathOf(go.transform) + ": " + string.Join("; ", parts));
			}
			return sb.ToString();
		}

		static string Describe(Behaviour c)
		{
			switch (c)
			{
				case Text t: return t.text == "" ? null : "\"" + t.text.Replace("\n", "\\n") + "\"";
				case Image i: return "image " + (i.sprite != null ? i.sprite.path ?? i.sprite.name : "-") + (i.color.r == 1 && i.color.g == 1 && i.color.b == 1 && i.color.a == 1 ? "" : " " + i.color);
				case Slider s: return "slider " + s.value + "/" + s.maxValue;
				case InputField f: return "input \"" + f.text + "\"";
				case Button b: return b.enabled ? null : "button off";
				case AudioSource a: return a.isPlaying ? "playing " + a.clip.name : null;
				case Script_SpriteStudio_PartsRoot s: return s.hidden ? null : "animation " + s.AnimationNo + " x" + s.RateTimeAnimation;
			}
			return null;
		}

		public static string Press(string path, bool down)
		{
			var go = Resolve(path);
			if (go == null) return "no object " + path;
			if (!go.activeInHierarchy) return "not shown: " + path;
			// Only the named object's own components get the press here. Unity's event system
			// instead hands a press to the nearest object up the hierarchy that handles it.
			foreach (var h in go.components.ToArray())
			{
				if (down && h is IPointerDownHandler d) FrameLoop.Guard(() => d.OnPointerDown(new PointerEventData()));
				if (!down && h is IPointerUpHandler u) FrameLoop.Guard(() => u.OnPointerUp(new PointerEventData()));
			}
			return null;
		}

		// A press and release: the pointer handlers, then the click, which a Button takes only while enabled.
		public static string Tap(string path) { return Press(path, true) ?? Release(path); }

		public static string Release(string path)
		{
			var go = Resolve(path);
			string error = Press(path, false);
			if (error != null) return error;
			var button = go.GetComponent<Button>();
			var clicks = go.components.OfType<IPointerClickHandler>().ToArray();
			if (button == null && clicks.Length == 0) return "nothing to tap at " + path;
			if (button != null && !button.enabled) return "button off: " + path;
			button?.onClick.Invoke();
			foreach (var c in clicks) FrameLoop.Guard(() => c.OnPointerClick(new PointerEventData()));
			return null;
		}

		// Typed one character at a time, as a keyboard would; on a Slider, the number is where it is dragged to.
		public static string Type(string path, string text)
		{
			var go = Resolve(path);
			var slider = go == null ? null : go.GetComponent<Slider>();
			if (slider != null && go.activeInHierarchy && float.TryParse(text, out var v)) { slider.value = v; return null; }
			var field = go == null ? null : go.GetComponent<InputField>();
			if (field == null || !go.activeInHierarchy) return "no input field shown at " + path;
			field.text = "";
			foreach (char ch in text) field.text += ch;
			return null;
		}

		// Runs the game in real time, taking commands from input as they come.
		public static void Run(TextReader input, float fps = 30f)
		{
			var lines = new BlockingCollection<string>();
			new Thread(() => { string l; while ((l = input.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
			var clock = Stopwatch.StartNew();
			double last = 0, busyUntil = 0;
			string held = null;
			while (true)
			{
				double now = clock.Elapsed.TotalSeconds;
				FrameLoop.Step((float)(now - last));
				last = now;
				if (now >= busyUntil)
				{
					if (held != null) { Report(Release(held)); held = null; }
					if (lines.TryTake(out var line))
					{
						string[] w = line.Trim().Split(' ', 3);
						switch (w[0])
						{
							case "": break;
							case "quit": PlayerPrefs.Save(); return;
							case "show": Console.Write(Show()); break;
							case "tap": Report(Tap(w[1])); break;
							case "type": Report(Type(w[1], w.Length > 2 ? w[2] : "")); break;
							case "wait": busyUntil = now + double.Parse(w[1]); break;
							case "hold":
								string error = Press(w[1], true);
								Report(error);
								if (error == null) { held = w[1]; busyUntil = now + double.Parse(w[2]); }
								break;
							default: Console.WriteLine("unknown command: " + line); break;
						}
						continue;
					}
					if (lines.IsCompleted) { PlayerPrefs.Save(); return; }
				}
				Thread.Sleep(Math.Max(0, (int)((last + 1 / fps - clock.Elapsed.TotalSeconds) * 1000)));
			}
		}

		static void Report(string error) { if (error != null) Console.WriteLine(error); }
	}
}
