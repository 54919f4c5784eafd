// The start: does the host's part of the engine and the scene for the app's scripts, then reads typed commands,
// one a line, each one frame, and prints the screen after each (README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keys double as field names: add() gives each public Color field declared on a script the entry
/// named like the field, so such a field must be named white, blue, yellow or green, and colour()
/// maps a Color back to that name for the screen.
/// </summary>
public class scene
{
	public static readonly Dictionary<string, Color> colours = new Dictionary<string, Color>
	{
		["white"] = new Color(1, 1, 1), ["blue"] = new Color(0, 0, 1), ["yellow"] = new Color(1, 1, 0), ["green"] = new Color(0, 1, 0)
	};
	/// <summary>
	/// Each becomes an object whose name and tag both equal the string, so panels[tag] and a search
	/// by tag reach the same object while it is active.
	/// </summary>
	static readonly string[] tags = { "start_panel", "register_panel", "base_panel", "otp_panel", "report_panel", "confirm_panel", "myreports_panel", "activities_panel", "options_panel", "contactus_panel" };
	const string usage = "commands: type name|email|mobile|password|pincode|title|description|otp TEXT, click main|mycard|feedcard METHOD, tab report|myreports|activities, back, quit";
	static scene current;

	/// <summary>
	/// Shared by every Texture2D field add() wires and by the three starting sprites, so image()
	/// recognises it by reference.
	/// </summary>
	public readonly Texture2D placeholder = new Texture2D(64, 64);   // the missing art: blank
	public readonly Dictionary<string, GameObject> panels = new Dictionary<string, GameObject>();
	/// <summary>
	/// Keyed by the words the type command takes; add() hands the same InputField to any script
	/// field of that name, with a field named otp_val mapped to otp.
	/// </summary>
	public readonly Dictionary<string, InputField> fields = new Dictionary<string, InputField>();
	public GameObject fullscreen_panel;
	public main_script main;
	public update_my_issue_card my_card;
	public update_other_issue_card feed_card;
	public fullscreen_image_script fullscreen;
	public bool ended;
	readonly List<GameObject> objects = new List<GameObject>();
	readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();

	public static void Main()
	{
		scene s = build();
		Console.WriteLine(s.screen());
		string line;
		// ended is tested before reading, so a quit inside a frame stops the loop at once; end of
		// input gives null and stops it too.
		while (!s.ended && (line = Console.ReadLine()) != null)
		{
			try
			{
				s.command(line);
			}
			catch (Exception)
			{
				// A failed command prints the usage and skips that frame's Update, since
				// run("Update") follows the switch; click main with no method name, for example,
				// fails on words[2].
				Console.WriteLine(usage);
			}
			Console.WriteLine(s.screen());
		}
	}

	// Builds the scene as the engine loads it: objects, scripts with their fields wired, then OnEnable and Start.
	public static scene build()
	{
		current?.unload();
		scene s = current = new scene();
		Application.quitting += () => s.ended = true;
		foreach (string tag in tags)
		{
			s.panels[tag] = s.add_object(tag);
			s.panels[tag].tag = tag;
		}
		s.panels["options_panel"].AddComponent<Animator>();
		// Made before any script is added, because add() hands this object to every field named
		// fullscreen_panel.
		s.fullscreen_panel = s.add_object("fullscreen_panel");
		s.fullscreen = s.add<fullscreen_image_script>(s.fullscreen_panel);
		s.fullscreen_panel.SetActive(false);
		foreach (string field in new[] { "name", "email", "mobile", "password", "pincode", "title", "description", "otp" })
			s.fields[field] = s.add_object(field).AddComponent<InputField>();
		foreach (Type save in new[] { typeof(save_name), typeof(save_email), typeof(save_mobile), typeof(save_password), typeof(save_pincode) })
			s.add(s.fields[save.Name.Substring(5)].gameObject, save);
		s.main = s.add<main_script>(s.add_object("main"));
		s.my_card = s.add<update_my_issue_card>(s.add_object("my_card"));
		s.feed_card = s.add<update_other_issue_card>(s.add_object("feed_card"));
		s.add<cache_images>(s.add_object("cache_images"));
		// One sprite shared by three images, set before OnEnable and Start so those already see
		// the placeholder.
		s.main.upload_pic.sprite = s.my_card.issue_image.sprite = s.feed_card.issue_image.sprite = Sprite.Create(s.placeholder, new Rect(0, 0, s.placeholder.width, s.placeholder.height), new Vector2(0.5f, 0.5f));
		s.run("OnEnable");
		// OnEnable runs on every script before Start runs on any.
		s.run("Start");
		return s;
	}

	// The scene is left: its scripts are disabled and its objects no longer found.
	void unload()
	{
		run("OnDisable");
		foreach (GameObject g in objects)
			g.SetActive(false);
	}

	GameObject add_object(string name)
	{
		GameObject g = new GameObject(name);
		objects.Add(g);
		return g;
	}

	T add<T>(GameObject g) where T : MonoBehaviour
	{
		return (T)add(g, typeof(T));
	}

	// A script on an object, each public field wired as the scene does it.
	MonoBehaviour add(GameObject g, Type type)
	{
		MonoBehaviour script = (MonoBehaviour)g.AddComponent(type);
		// DeclaredOnly leaves inherited public fields unset; a field of any type not handled below
		// must be a component type, or the cast in AddComponent fails.
		foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if (f.FieldType == typeof(Color))
				f.SetValue(script, colours[f.Name]);
			else if (f.FieldType == typeof(Texture2D))
				f.SetValue(script, placeholder);
			else if (f.FieldType == typeof(GameObject))
				f.SetValue(script, f.Name == "fullscreen_panel" ? fullscreen_panel : add_object(f.Name));
			else if (f.FieldType == typeof(InputField))
				f.SetValue(script, fields[f.Name == "otp_val" ? "otp" : f.Name]);
			else
				f.SetValue(script, add_object(f.Name).AddComponent(f.FieldType));
		}
		scripts.Add(script);
		return script;
	}

	// Calls the method on every script that has it; like the engine, an exception is logged and the rest go on.
	void run(string method)
	{
		foreach (MonoBehaviour script in scripts)
			call(script, method);
	}

	static void call(MonoBehaviour script, string method)
	{
		try
		{
			// Finds parameterless methods only, private ones included; a script without the method
			// is skipped, and an exception thrown inside arrives wrapped in
			// TargetInvocationException.
			script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(script, null);
		}
		catch (TargetInvocationException e)
		{
			Debug.Log(e.InnerException);
		}
	}

	// One frame: the command, then Update on every script.
	public void command(string line)
	{
		// At most three parts, so the text keeps its spaces: type title Broken street light gives
		// type, title and Broken street light.
		string[] words = line.Trim().Split(' ', 3);
		switch (words[0])
		{
			case "type":
				InputField field = fields[words[1]];
				field.text = words.Length > 2 ? words[2] : string.Empty;
				// Fired as when a person leaves the field, so listeners on onEndEdit see the new
				// text in this same frame.
				field.onEndEdit.Invoke(field.text);
				break;
			case "click":
				// An unknown target name gives null; the next line then throws, which prints the
				// usage.
				MonoBehaviour target = words[1] == "main" ? main : words[1] == "mycard" ? my_card : words[1] == "feedcard" ? feed_card : null;
				if (target.GetType().GetMethod(words[2], Type.EmptyTypes) == null)
					throw new MissingMethodException(words[2]);
				call(target, words[2]);
				break;
			case "tab":
				// All three toggles are set so only the named one is on; an unknown name turns all
				// off, finds no method and still runs Update.
				main.report_toggle.isOn = words[1] == "report";
				main.myreports_toggle.isOn = words[1] == "myreports";
				main.activities_toggle.isOn = words[1] == "activities";
				call(main, words[1] + "_screen_openclose");
				break;
			case "back":
				// Cleared after this frame's Update, so GetKeyUp(KeyCode.Escape) is true for
				// exactly one frame.
				Input.key_up = KeyCode.Escape;
				break;
			case "quit":
				ended = true;
				return;
			default:
				throw new ArgumentException(line);
		}
		run("Update");
		Input.key_up = KeyCode.None;
	}

	// What a person sees: the active panels, and on them the user, the report form, the cards, the drawer and the full-screen image.
	public string screen()
	{
		StringBuilder o = new StringBuilder("panels:");
		foreach (GameObject panel in panels.Values.Append(fullscreen_panel).Where(p => p.activeSelf && p.name != "options_panel"))
			o.Append(" " + panel.name);
		o.AppendLine();
		if (panels["base_panel"].activeSelf)
			o.AppendLine("user: " + main.user_name.text + ", menu " + panels["options_panel"].GetComponent<Animator>().state);
		if (panels["report_panel"].activeSelf)
			o.AppendLine("report: title \"" + main.title.text + "\", description \"" + main.description.text + "\", photo " + image(main.upload_pic)
				+ ", photo uploaded " + (main.pic_uploaded.isOn ? "on" : "off") + ", report button " + (main.report_btn.interactable ? "enabled" : "disabled"));
		if (panels["myreports_panel"].activeSelf)
			o.AppendLine("my report: " + card(my_card) + ", " + my_card.card_count.text);
		if (panels["activities_panel"].activeSelf)
			o.AppendLine("feed: " + card(feed_card));
		if (fullscreen_panel.activeSelf)
			o.AppendLine("full screen: " + image(fullscreen.fullscreen_image));
		o.Append("screen: " + Screen.orientation + (Screen.autorotateToLandscapeLeft ? ", landscape allowed" : string.Empty));
		return o.ToString();
	}

	string card(dynamic c)
	{
		// dynamic lets both card types share this; each must have fields of these names, or the
		// binder throws at run time.
		return "\"" + c.issue_title.text + "\", \"" + c.issue_description.text + "\", " + c.created_on.text + ", image " + image(c.issue_image)
			+ ", status " + colour(c.approved_img.color) + " " + colour(c.action_img.color) + " " + colour(c.solved_img.color);
	}

	string image(Image i)
	{
		Texture2D tex = (i.overrideSprite ?? i.sprite)?.texture;
		// The shared blank prints placeholder rather than 64x64; a 640x480 picture prints 640x480.
		return tex == null ? "none" : tex == placeholder ? "placeholder" : tex.width + "x" + tex.height;
	}

	public static string colour(Color c)
	{
		// Compares all four channels exactly; a Color missing from the table makes First throw
		// InvalidOperationException.
		return colours.First(k => k.Value.Equals(c)).Key;
	}
}
