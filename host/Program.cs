using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Ire.Host
{
	/// <summary>
	/// The start. Options: --server URL (or IRE_SERVER), --data-folder DIR (or IRE_DATA_FOLDER) for the
	/// player's saved data, --server-state FILE (or IRE_SERVER_STATE) for where the game server keeps its accounts
	/// (the chat service keeps its channels beside them), --google-player ID (or IRE_GOOGLE_PLAYER) for the Google Play
	/// player the device signs in as (none: not signed in). Reads commands from standard input, one a line:
	///   call Component.Method [args...] | click NAME [n] | drag NAME value | type NAME text[\n for Enter] | look | wait seconds | quit
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string server = Option(args, "--server", "IRE_SERVER");
			string folder = Option(args, "--data-folder", "IRE_DATA_FOLDER");
			if (server == null)
			{
				Console.Error.WriteLine("usage: Host --server http://127.0.0.1:PORT/ [--data-folder DIR] < commands");
				return 2;
			}
			var console = new Commands(Console.Out);
			Engine.SceneLoaded += name => Console.WriteLine("== scene " + name);
			Engine.PageOpened += page => Console.WriteLine("== page " + page);
			GooglePlayConnection.Player = Option(args, "--google-player", "IRE_GOOGLE_PLAYER");
			Scenes.Start(server, folder, null, Option(args, "--server-state", "IRE_SERVER_STATE"));
			console.Settle();
			string line;
			while ((line = Console.ReadLine()) != null && !Engine.QuitRequested)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				Console.WriteLine("> " + line);
				if (line == "quit")
					break;
				try
				{
					console.Run(line);
				}
				catch (Exception e)
				{
					Console.WriteLine("! " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message); Console.Error.WriteLine(e.InnerException ?? e);
				}
				console.Settle();
			}
			return 0;
		}

		static string Option(string[] args, string name, string env)
		{
			int i = Array.IndexOf(args, name);
			if (i >= 0 && i + 1 < args.Length)
				return args[i + 1];
			return Environment.GetEnvironmentVariable(env);
		}
	}

	/// <summary>A person's input and what they see: the commands of the start, usable from tests too.</summary>
	public class Commands
	{
		readonly System.IO.TextWriter output;
		readonly HashSet<Popup> shownPopups = new HashSet<Popup>();

		public Commands(System.IO.TextWriter output)
		{
			this.output = output;
		}

		public void Run(string line)
		{
			string[] words = Words(line);
			switch (words[0])
			{
			case "look":
				Look();
				break;
			case "wait":
				Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "call":
				Call(words[1], words.Skip(2).ToArray());
				break;
			case "click":
				Click(words[1], words.Length > 2 ? int.Parse(words[2], CultureInfo.InvariantCulture) : 1);
				break;
			case "drag":
				Drag(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
				break;
			case "stick":
				Stick(words[1], float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
				break;
			case "type":
				TypeText(words[1], words.Length > 2 ? words[2] : "");
				break;
			default:
				output.WriteLine("! unknown command: " + words[0]);
				break;
			}
		}

		/// <summary>Runs frames for the given seconds, printing popups as they open.</summary>
		public void Wait(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / Engine.FrameTime);
			for (int i = 0; i < frames && !Engine.QuitRequested; i++)
			{
				Engine.Tick();
				ShowPopups();
			}
		}

		/// <summary>Runs a second of frames, as a person waits for the screen to answer.</summary>
		public void Settle()
		{
			Wait(1f);
		}

		/// <summary>Calls a public method on the live component, as the button bound to it would.</summary>
		public object Call(string target, params string[] args)
		{
			int dot = target.LastIndexOf('.');
			string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
			Component component = Engine.AllObjects.SelectMany(go => go.GetComponents<Component>())
				.FirstOrDefault(c => c != null && c.GetType().Name == typeName && c.gameObject.activeInHierarchy)
				?? Engine.AllObjects.SelectMany(go => go.GetComponents<Component>()).FirstOrDefault(c => c != null && c.GetType().Name == typeName);
			if (component == null)
				throw new Exception("no live " + typeName);
			MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.Name == methodName)
				.OrderBy(m => Math.Abs(m.GetParameters().Count(p => !IsBlank(p.ParameterType)) - args.Length))
				.FirstOrDefault();
			if (method == null)
				throw new Exception(typeName + " has no public " + methodName);
			ParameterInfo[] parameters = method.GetParameters();
			object[] values = new object[parameters.Length];
			int next = 0;
			for (int i = 0; i < parameters.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				if (IsBlank(type))
					values[i] = Blank(type, component);
				else if (next < args.Length)
					values[i] = Convert(args[next++], type, component);
				else if (parameters[i].HasDefaultValue)
					values[i] = parameters[i].DefaultValue;
			}
			object result = method.Invoke(component, values);
			if (result is System.Collections.IEnumerator routine && component is MonoBehaviour mb)
				mb.StartCoroutine(routine);
			return result;
		}

		/// <summary>Taps the n-th (from 1) visible control of that name, as a person does: mouse down, up and click.</summary>
		public void Click(string name, int n = 1)
		{
			dfControl control = VisibleControls().Where(c => c.name == name).Skip(n - 1).FirstOrDefault();
			if (control == null)
				throw new Exception("no visible " + name + (n > 1 ? " #" + n : ""));
			if (!control.DoClick())
				throw new Exception(name + " can't be tapped now");
		}

		/// <summary>Drags the thumb of the visible slider of that name to the value, as a person does.</summary>
		public void Drag(string name, float value)
		{
			dfSlider slider = VisibleControls().OfType<dfSlider>().FirstOrDefault(c => c.name == name);
			if (slider == null)
				throw new Exception("no visible slider " + name);
			slider.Value = value;
		}

		/// <summary>Pushes the visible stick of that name as a thumb does: pressed, then moved by (x right, y up) of its
		/// reach; "0 0" lets it go.</summary>
		public void Stick(string name, float x, float y)
		{
			dfControl control = VisibleControls().FirstOrDefault(c => c.name == name);
			JoystickController stick = control == null ? null : control.GetComponent<JoystickController>();
			if (stick == null)
				throw new Exception("no visible stick " + name);
			if (x == 0f && y == 0f)
			{
				control.OnMouseUp(new dfMouseEventArgs(control));
				return;
			}
			control.OnMouseDown(new dfMouseEventArgs(control));
			var moved = new dfMouseEventArgs(control);
			moved.Position += new Vector2(x, -y) * stick.radius;
			control.OnMouseMove(moved);
		}

		/// <summary>Types the text into the visible text box of that name, as a person does: a tap, then the text in place of what it held,
		/// and Enter (the box's submit) when the text ends in \n; "keyboard" types it on the on-screen keyboard the game opens next.</summary>
		public void TypeText(string name, string text)
		{
			if (name == "keyboard")
			{
				TouchScreenKeyboard.Typed = text;	// what the on-screen keyboard the game opens next takes
				return;
			}
			dfTextbox box = VisibleControls().OfType<dfTextbox>().FirstOrDefault(c => c.name == name);
			if (box == null || !box.DoClick())
				throw new Exception("no visible text box " + name);
			bool enter = text.EndsWith("\\n");
			box.Text = enter ? text.Substring(0, text.Length - 2) : text;
			if (enter)
				box.OnSubmit();
		}

		static bool IsBlank(Type type)
		{
			return typeof(dfControlEventArgs).IsAssignableFrom(type) || type == typeof(EventArgs);
		}

		static object Blank(Type type, Component component)
		{
			var control = component.GetComponent<dfControl>();
			var ctor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
			return ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsInstanceOfType(control) ? control : Default(p.ParameterType)).ToArray());
		}

		static object Default(Type type)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		static object Convert(string text, Type type, Component component)
		{
			if (type == typeof(string))
				return text;
			if (type.IsEnum)
				return Enum.Parse(type, text, true);
			if (typeof(Component).IsAssignableFrom(type))
				return Engine.AllObjects.Where(go => go.name == text).SelectMany(go => go.GetComponents<Component>()).FirstOrDefault(c => type.IsInstanceOfType(c));
			if (type == typeof(GameObject))
				return Engine.AllObjects.FirstOrDefault(go => go.name == text);
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>Prints the loaded scenes' visible controls with their texts, and the open popups.</summary>
		public void Look()
		{
			foreach (string line in VisibleTexts())
				output.WriteLine("  " + line);
			if (PopupMgr.curPopup != null)
				output.WriteLine("  [popup " + PopupMgr.curPopup.PopupType + "]");
		}

		/// <summary>
		/// The visible controls that show a text, as "name: text", or are input controls, as "name (type)";
		/// those a person can tap end in " [tap]", and a name shown more than once gets " #n" for `click name n`.
		/// </summary>
		public static List<string> VisibleTexts()
		{
			var lines = new List<string>();
			var seen = new Dictionary<string, int>();
			foreach (dfControl control in VisibleControls())
			{
				string name = control.name;
				int count;
				seen[name] = count = seen.TryGetValue(name, out count) ? count + 1 : 1;
				string text = TextOf(control);
				bool tap = Tappable(control);
				string line;
				if (!string.IsNullOrEmpty(text))
					line = ": " + text;
				else if (tap || control is dfTextbox || control is dfCheckbox || control is dfTabstrip || control is dfSlider || control is dfProgressBar || Partly(control))
					line = " (" + control.GetType().Name + State(control) + ")";
				else
					continue;
				lines.Add(name + (count > 1 ? " #" + count : "") + line + (tap ? " [tap]" : ""));
			}
			return lines;
		}

		static IEnumerable<dfControl> VisibleControls()
		{
			return Engine.AllObjects.Select(go => go.GetComponent<dfControl>()).Where(c => c != null && Visible(c));
		}

		static readonly FieldInfo clickEvent = typeof(dfControl).GetField("Click", BindingFlags.NonPublic | BindingFlags.Instance);

		// A control a tap does something on: a button, a slot with its ButtonDataBinding, or one whose Click a script or binding listens to.
		static bool Tappable(dfControl control)
		{
			if (!control.IsEnabled || !control.IsInteractive)
				return false;
			return control is dfButton || control is dfCheckbox || control.GetComponent<ButtonDataBinding>() != null || clickEvent.GetValue(control) != null;
		}

		static bool Visible(dfControl control)
		{
			for (Transform t = control.transform; t != null; t = t.parent)
			{
				var c = t.GetComponent<dfControl>();
				if (!t.gameObject.activeSelf || (c != null && !c.IsVisible))
					return false;
			}
			return true;
		}

		// A sprite partly filled, as a cooldown's cover is.
		static bool Partly(dfControl control)
		{
			return control is dfSprite sprite && sprite.FillAmount < 1f;
		}

		// What a slider or a checkbox is set to, and how full a gauge (an HP bar) or a partly filled sprite is.
		static string State(dfControl control)
		{
			if (control is dfSlider slider) return " " + slider.Value.ToString(CultureInfo.InvariantCulture);
			if (control is dfProgressBar bar) return " " + bar.Value.ToString("0.##", CultureInfo.InvariantCulture);
			if (Partly(control)) return " " + ((dfSprite)control).FillAmount.ToString("0.00", CultureInfo.InvariantCulture);
			if (control is dfCheckbox box) return box.IsChecked ? " on" : " off";
			return "";
		}

		static string TextOf(dfControl control)
		{
			if (control is dfLabel label) return label.Text;
			if (control is dfButton button) return button.Text;
			if (control is dfTextbox box) return box.Text;
			return null;
		}

		void ShowPopups()
		{
			foreach (Popup popup in UnityEngine.Object.FindObjectsOfType<Popup>())
			{
				if (!shownPopups.Add(popup))
					continue;
				string texts = string.Join(" | ", popup.GetComponentsInChildren<dfLabel>().Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)));
				output.WriteLine("== popup " + (popup.PopupData != null ? popup.PopupType.ToString() : popup.GetType().Name) + (texts.Length > 0 ? ": " + texts : ""));
			}
		}

		static string[] Words(string line)
		{
			var words = new List<string>();
			var word = new System.Text.StringBuilder();
			bool quoted = false;
			foreach (char c in line)
			{
				if (c == '"') { quoted = !quoted; continue; }
				if (char.IsWhiteSpace(c) && !quoted)
				{
					if (word.Length > 0) { words.Add(word.ToString()); word.Clear(); }
					continue;
				}
				word.Append(c);
			}
			if (word.Length > 0)
				words.Add(word.ToString());
			return words.ToArray();
		}
	}
}
