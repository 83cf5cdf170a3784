/*
 * Turns one typed line into simulated input on the Player: taps, drags, orientation, the escape
 * key, focus, a timed wait, direct calls to public methods of active screen components, label
 * text, and a text dump of the visible panels. Commands that span frames advance time through
 * Tick, which runs one Player frame and then sleeps 16 ms, so a frame takes at least 16 ms.
 * Objects are looked up only under the objects tagged UIRoot and InputTouchObject. The quit
 * command only sets Quit; the caller's loop checks it and stops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Bratara;

/// <summary>
/// The typed commands of the host: what a user's fingers and eyes do on the device.
/// </summary>
public static class Commands
{
	public static bool Quit { get; private set; }

	public static void Tick ()
	{
		Player.Frame ();
		System.Threading.Thread.Sleep (16);
	}

	public static string Execute (string _line)
	{
		// At most four words are split off, and the fourth keeps the rest of the line, spaces
		// included: "type Login Name John Smith" gives the text "John Smith".
		string[] words = _line.Trim ().Split (' ', 4, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return string.Empty;
		}

		switch (words[0])
		{
		case "tap":
			return Tap (words.Length > 1 ? words[1] : string.Empty);
		case "drag":
			return Drag (words);
		case "orient":
			// && binds tighter than ||, so usage is returned when the word is missing or when it
			// is neither landscape nor portrait.
			if (words.Length < 2 || words[1] != "landscape" && words[1] != "portrait")
			{
				return "usage: orient landscape|portrait";
			}
			Player.Orient (words[1] == "landscape" ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait);
			return "ok";
		case "click":
			// A missing ARG is passed as null rather than empty, because Click uses null to look
			// for a method that takes no parameter.
			return words.Length < 3 ? "usage: click SCREEN METHOD [ARG]" : Click (words[1], words[2], words.Length > 3 ? words[3] : null);
		case "type":
			return words.Length < 3 ? "usage: type SCREEN LABEL [TEXT]" : Type (words[1], words[2], words.Length > 3 ? words[3] : string.Empty);
		case "key":
			if (words.Length < 2 || words[1] != "escape")
			{
				return "usage: key escape";
			}
			Player.PressKey (KeyCode.Escape);
			return "ok";
		case "focus":
			if (words.Length < 2 || words[1] != "on" && words[1] != "off")
			{
				return "usage: focus on|off";
			}
			Player.Focus (words[1] == "on");
			return "ok";
		case "wait":
			float seconds;
			if (words.Length < 2 || !float.TryParse (words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
			{
				return "usage: wait SECONDS";
			}
			// Frames run until the wall clock passes the end, so a zero or negative time returns
			// without a frame, and 0.5 gives fewer than 31 frames because each one takes 16 ms
			// plus the frame's own time.
			DateTime end = DateTime.Now.AddSeconds (seconds);
			while (DateTime.Now < end)
			{
				Tick ();
			}
			return "ok";
		case "screen":
			return Screen ();
		case "quit":
			Quit = true;
			return "bye";
		}

		return "unknown command: " + words[0];
	}

	private static string Tap (string _name)
	{
		if (_name.Length == 0)
		{
			// A bare tap presses with no target object.
			Tap ((GameObject) null);
			return "ok";
		}

		// The first name match wins, and objects under UIRoot are searched before those under
		// InputTouchObject; inactive objects are skipped here, not in the search.
		GameObject target = Objects ().FirstOrDefault (_obj => _obj.name == _name && _obj.activeInHierarchy);
		if (target == null)
		{
			return "no active object " + _name;
		}

		Tap (target);
		return "ok";
	}

	// Pressed for one frame; the release is seen on the frame after the command.
	private static void Tap (GameObject _target)
	{
		Player.Press (_target);
		Tick ();
		Player.Release ();
	}

	// drag OBJECT DX [FRAMES]: pressed on the object, moved DX pixels to the right (left when
	// negative) in even steps over FRAMES frames (10 if left out), released on the frame after.
	private static string Drag (string[] _words)
	{
		float distance;
		int frames = 10;
		// frames stays 10 only when there is no fourth word. Because the fourth word holds the
		// rest of the line, "drag Knob 100 5 x" fails the int parse and returns usage.
		if (_words.Length < 3 || !float.TryParse (_words[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out distance) || _words.Length > 3 && (!int.TryParse (_words[3], out frames) || frames < 1))
		{
			return "usage: drag OBJECT DX [FRAMES]";
		}

		GameObject target = Objects ().FirstOrDefault (_obj => _obj.name == _words[1] && _obj.activeInHierarchy);
		if (target == null)
		{
			return "no active object " + _words[1];
		}

		// For "drag Knob 100 4": one frame pressed in place, then four moves of 25 pixels with a
		// frame after each, then the release.
		Player.Press (target);
		Tick ();
		for (int i = 0; i < frames; i++)
		{
			Player.Move (distance / frames);
			Tick ();
		}
		Player.Release ();
		return "ok";
	}

	private static string Click (string _screen, string _method, string _arg)
	{
		int index = 0;
		// SCREEN may end in "#N" to pick the Nth active instance, counting from zero, so
		// "ShopPopup#1" is the second one.
		int mark = _screen.IndexOf ('#');
		if (mark >= 0)
		{
			index = int.Parse (_screen.Substring (mark + 1));
			_screen = _screen.Substring (0, mark);
		}

		MonoBehaviour[] targets = Components<MonoBehaviour> ().Where (_c => _c.GetType ().Name == _screen && _c.gameObject.activeInHierarchy).ToArray ();
		if (index >= targets.Length)
		{
			return "no active " + _screen + (mark >= 0 ? "#" + index : string.Empty);
		}

		// The method is matched by name and by parameter count: none when ARG is absent, one when
		// it is given.
		MethodInfo method = targets[index].GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public).FirstOrDefault (_m => _m.Name == _method && _m.GetParameters ().Length == (_arg == null ? 0 : 1));
		if (method == null && _arg == null)
		{
			// No ARG for a method that takes a text: the text left empty (a form sent blank).
			method = targets[index].GetType ().GetMethod (_method, new[] { typeof (string) });
			_arg = string.Empty;
		}
		if (method == null)
		{
			return "no public method " + _screen + "." + _method;
		}

		// ARG is converted to the parameter's type with the invariant culture, so "2.5" becomes
		// the float 2.5 whatever the machine's locale.
		object[] args = _arg == null ? new object[0] : new object[] { Convert.ChangeType (_arg, method.GetParameters ()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
		string result = "ok";
		Player.Invoke (() =>
		{
			try
			{
				method.Invoke (targets[index], args);
			}
			catch (TargetInvocationException e)
			{
				// The exception thrown by the called method, not its reflection wrapper, becomes
				// the reply in place of ok.
				result = e.InnerException.ToString ();
			}
		});
		return result;
	}

	private static string Type (string _screen, string _label, string _text)
	{
		MonoBehaviour screen = Components<MonoBehaviour> ().FirstOrDefault (_c => _c.GetType ().Name == _screen && _c.gameObject.activeInHierarchy);
		// Only the first active component of that type name is searched, and the label is matched
		// by its GameObject's name among active children.
		UILabel label = screen == null ? null : screen.GetComponentsInChildren<UILabel> (false).FirstOrDefault (_l => _l.name == _label);
		if (label == null)
		{
			return "no active input " + _screen + "." + _label;
		}

		// The text is set directly, so no key or submit events are sent.
		label.text = _text;
		return "ok";
	}

	private static string Screen ()
	{
		StringBuilder stb = new StringBuilder ();
		// Only active panels that carry an H5Object are listed, the highest depth first, each as
		// "[depth] TypeName" followed by indented label, sprite and button lines.
		foreach (UIPanel panel in Components<UIPanel> ().Where (_p => _p.gameObject.activeInHierarchy && _p.GetComponent<H5Object> () != null).OrderByDescending (_p => _p.depth))
		{
			H5Object layer = panel.GetComponent<H5Object> ();
			stb.Append ("[").Append (panel.depth).Append ("] ").Append (layer.GetType ().Name).AppendLine ();
			foreach (UILabel label in layer.GetComponentsInChildren<UILabel> (false))
			{
				if (label.enabled && !string.IsNullOrEmpty (label.text))
				{
					stb.Append ("  label ").Append (label.name).Append (": ").AppendLine (label.text.Replace ("\n", " / "));
				}
			}
			foreach (UISprite sprite in layer.GetComponentsInChildren<UISprite> (false))
			{
				// A gauge shows its fill amount below 1; a bar (named a gauge) its width.
				string gauge = (sprite.fillAmount < 1f ? " fill " + sprite.fillAmount.ToString ("0.##", System.Globalization.CultureInfo.InvariantCulture) : string.Empty)
					+ (sprite.name.Contains ("Gauge") || sprite.name.Contains ("Guage") ? " width " + sprite.width : string.Empty);
				// A sprite is listed when it is enabled and has a sprite name or gauge data. A
				// "HpGauge" with no sprite name, fill 0.5 and width 200 prints "fill 0.5 width
				// 200", because TrimStart removes the leading space.
				if (sprite.enabled && (!string.IsNullOrEmpty (sprite.spriteName) || gauge.Length > 0))
				{
					stb.Append ("  sprite ").Append (sprite.name).Append (": ").AppendLine ((sprite.spriteName + gauge).TrimStart ());
				}
			}
			foreach (Transform child in layer.GetComponentsInChildren<Transform> (false))
			{
				// Buttons are found only by name, listing active transforms whose names contain
				// Btn or Button.
				if (child.name.Contains ("Btn") || child.name.Contains ("Button"))
				{
					stb.Append ("  button ").AppendLine (child.name);
				}
			}
		}
		// Drops the final line break; with no listed panels the reply is empty.
		return stb.ToString ().TrimEnd ();
	}

	private static IEnumerable<GameObject> Objects ()
	{
		return Components<Transform> ().Select (_t => _t.gameObject);
	}

	private static IEnumerable<T> Components<T> () where T : Component
	{
		// Under both roots, inactive components are included; a tag that has no object is skipped.
		foreach (string tag in new[] { kTAG.UIRoot.ToString (), kTAG.InputTouchObject.ToString () })
		{
			GameObject root = GameObject.FindWithTag (tag);
			if (root == null)
			{
				continue;
			}
			foreach (T component in root.GetComponentsInChildren<T> (true))
			{
				yield return component;
			}
		}
	}
}
