// The host's part of a game session: builds the scene, runs the frames, turns the player's typed
// commands into keys, joystick drags and button taps, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Game
{
	public readonly Scene Scene;
	private readonly TextWriter output;
	/// <summary>
	/// Keyed by an object or component plus the aspect being watched, this holds the last line Note
	/// produced, so Print can write only lines that differ from it.
	/// </summary>
	private readonly Dictionary<(object, string), string> seen = new Dictionary<(object, string), string>();
	/// <summary>
	/// Print runs with this false once, in the constructor, and it is never turned off again.
	/// </summary>
	private bool printing;

	// Loads the scene with saves in prefsFile, lets 1 s of game time pass and prints the start.
	public Game(string prefsFile, int? seed, TextWriter output)
	{
		this.output = output;
		Engine.Reset(prefsFile);
		Engine.Out = output;
		if(seed.HasValue)
		{
			// The seed is set before any object is built, so every random draw made while building
			// and running repeats for the same seed; with no seed the generator is left as it is.
			UnityEngine.Random.seed = seed.Value;
		}
		Scene = new Scene();
		// This first Print runs before printing is on, so it only fills seen; the second Print,
		// after one second of frames, writes what changed in that second.
		Print();
		printing = true;
		Engine.Run(1);
		Print();
	}

	public bool Over
	{
		get { return Engine.Quitting; }
	}

	public void Do(string line)
	{
		// A null separator array splits on any whitespace and empty entries are dropped, so runs
		// of spaces count as one gap; a blank line or one starting with # prints nothing at all.
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0 || words[0].StartsWith("#"))
		{
			return;
		}
		// Every argument is checked here first, which is what lets Number and Key below parse
		// without guarding: both throw on a word Valid has rejected.
		if(!Valid(words))
		{
			output.WriteLine("unknown command: " + line);
			return;
		}
		switch(words[0])
		{
			case "wait":
				Engine.Run(Number(words[1]));
				break;
			case "down":
			case "up":
				// down and up only change the held keys and run no frame, so the change is first
				// seen by the next wait, press or hold.
				Engine.Key(Key(words[1]), words[0] == "down");
				break;
			case "press":
				// The key is held for exactly one frame, the only frame in which the engine also
				// reports it as newly pressed, and then it is released.
				Engine.Key(Key(words[1]), true);
				Engine.Frame();
				Engine.Key(Key(words[1]), false);
				break;
			case "hold":
				Engine.Key(Key(words[1]), true);
				Engine.Run(Number(words[2]));
				Engine.Key(Key(words[1]), false);
				break;
			case "stick":
				Scene.Joysticks[words[1]].position = new Vector2(Number(words[2]), Number(words[3]));
				break;
			case "tap":
				Tap(words[1]);
				break;
			case "look":
				Look();
				break;
		}
		// Only valid commands reach this Print, so an unknown command writes its error line and
		// nothing else.
		Print();
	}

	private bool Valid(string[] words)
	{
		float number;
		KeyCode key;
		// Enum.TryParse also accepts a plain number such as 3, so IsDefined is what turns away
		// numbers that name no KeyCode; matching ignores case.
		bool keyed = words.Length > 1 && Enum.TryParse(words[1], true, out key) && Enum.IsDefined(typeof(KeyCode), key);
		bool numbered = float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		switch(words[0])
		{
			case "wait":
				return words.Length == 2 && numbered;
			case "down":
			case "up":
			case "press":
				return words.Length == 2 && keyed;
			case "hold":
				return words.Length == 3 && keyed && numbered;
			case "stick":
				// Only the last word was tested above, so the x value is tested here; the name
				// must be one Scene registered: speed, turn or full.
				return words.Length == 4 && Scene.Joysticks.ContainsKey(words[1]) && numbered && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
			case "tap":
				return words.Length == 2;
			case "look":
				return words.Length == 1;
		}
		return false;
	}

	private static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	private static KeyCode Key(string word)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), word, true);
	}

	private bool Shown(string name)
	{
		GameObject go;
		// A name never built counts as hidden; activeSelf ignores whether a parent is hidden.
		return Scene.Named.TryGetValue(name, out go) && go.activeSelf;
	}

	// The game hides or covers these buttons otherwise, so a tap cannot reach them.
	private void Tap(string message)
	{
		// SetPupN maps to the pupN panels: SetPup2 is dropped while pup2LockedPanel or
		// pup2AvailablePanel is shown.
		string pup = message.StartsWith("SetPup") && message.Length > 6 ? "pup" + message[6] : "";
		int color;
		// SetColorN counts from 1 while the unlockables count from 0, so SetColor3 is dropped
		// while colorUnlockables[2].lockPanel is shown; a suffix that is not a number fails
		// TryParse and is not blocked by this test.
		if((message == "Drink" && !Shown("drinkButton")) || (message == "MakeBond" && !Shown("bondButton"))
			|| (message == "BreedPup1" && Shown("pup1LockedPanel")) || (message == "BreedPup2" && Shown("pup2LockedPanel"))
			|| Shown(pup + "LockedPanel") || Shown(pup + "AvailablePanel")
			|| (message.StartsWith("SetColor") && int.TryParse(message.Substring(8), out color) && Shown("colorUnlockables[" + (color - 1) + "].lockPanel")))
		{
			return;
		}
		Scene.SimManager.gameObject.SendMessage(message);
		Scene.Player.SendMessage(message);
	}

	private void Look()
	{
		Transform player = Scene.Player.transform;
		output.WriteLine(Place(player));
		foreach(GameObject go in Engine.objects)
		{
			if(go.activeInHierarchy && (Array.IndexOf(new string[] { "Enemy", "Snack", "Mate", "Puppy", "Fossil", "Egg" }, go.tag) >= 0 || go.name.StartsWith("Treat")))
			{
				Vector3 d = go.transform.position - player.position;
				// Atan2(x, z) measures from the +z axis towards +x, the same sense as the y Euler
				// angle, so subtracting the heading gives the angle from where the player faces.
				float bearing = (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI) - player.eulerAngles.y;
				// C#'s % keeps the sign, so adding 540 before the second % brings every value into
				// -180 to 180: -350 gives 10, and 270 gives -90.
				bearing = ((bearing % 360) + 540) % 360 - 180;
				// The distance ignores height, because d is flattened before its length is taken.
				output.WriteLine(Format("{0} at ({1:0.0}, {2:0.0}, {3:0.0}): {4:0.0} away, bearing {5:0}", go.name, go.transform.position.x, go.transform.position.y, go.transform.position.z, new Vector3(d.x, 0, d.z).magnitude, bearing));
			}
		}
	}

	private static string Format(string format, params object[] args)
	{
		return string.Format(CultureInfo.InvariantCulture, format, args);
	}

	private static string Place(Transform t)
	{
		// Rounding before % 360 turns 359.6 into 0 rather than 360.
		return Format("player at ({0:0.0}, {1:0.0}, {2:0.0}) heading {3:0}", t.position.x, t.position.y, t.position.z, Math.Round(t.eulerAngles.y) % 360);
	}

	private static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	// One line for each change since the last print; the first print only takes note, but for the
	// lights, so that the start says whether it is day or night.
	private void Print()
	{
		foreach(GameObject go in Engine.objects.ToArray())
		{
			// Shown and hidden lines are kept only for the GUI root and everything under it; other
			// objects report through their components alone.
			bool gui = go.transform == Scene.Gui.transform || Path(go.transform).StartsWith("allGUIObjects/");
			if(gui)
			{
				Note(go, "active", go.name + (go.activeSelf ? " shown" : " hidden"));
			}
			foreach(Component component in go.components)
			{
				if(component is UILabel)
				{
					Note(component, "text", go.name + ": " + ((UILabel)component).text);
				}
				else if(component is UISlider)
				{
					Note(component, "value", Format("{0}: {1:0.00}", go.name, ((UISlider)component).sliderValue));
				}
				else if(component is UISprite)
				{
					Note(component, "sprite", go.name + ": sprite " + ((UISprite)component).spriteName);
					Note(component, "enabled", go.name + (((UISprite)component).enabled ? " shown" : " hidden"));
					Note(component, "fill", Format("{0}: fill {1:0.00}", go.name, ((UISprite)component).fillAmount));
				}
				else if(component is TweenAlpha)
				{
					Note(component, "alpha", Format("{0}: alpha {1:0.00}", go.name, ((TweenAlpha)component).alpha));
				}
				else if(component is Renderer && ((Renderer)component).material.mainTexture != null)
				{
					Note(component, "texture", go.name + " texture " + ((Renderer)component).material.mainTexture.name);
				}
				else if(component is Light && printing)
				{
					Note(component, "on", go.name + (((Light)component).enabled ? " on" : " off"));
				}
				else if(component is ParticleSystem && go.activeInHierarchy)
				{
					bool playing = ((ParticleSystem)component).isPlaying;
					// A system is first reported when it plays, and stopped is reported only for
					// one already noted. Inactive objects are skipped entirely, so hiding one
					// leaves its last state unreported.
					if(playing || seen.ContainsKey((component, "playing")))
					{
						Note(component, "playing", Path(go.transform) + (playing ? " playing" : " stopped"));
					}
				}
				else if(component is HUDText)
				{
					// HUD texts are written and cleared whatever printing is, so texts added
					// before the first Print are still shown.
					foreach(object value in ((HUDText)component).added)
					{
						output.WriteLine(go.name + " shows " + value);
					}
					((HUDText)component).added.Clear();
				}
			}
		}
		// The icon's local x and y are reported, not its world position.
		Vector3 icon = Scene.Named["map_PlayerIconTransform"].transform.localPosition;
		Note(Scene.Named["map_PlayerIconTransform"], "at", Format("map_PlayerIconTransform at ({0:0.0}, {1:0.0})", icon.x, icon.y));
		Note(Scene.Player, "at", Place(Scene.Player.transform));
		Note(Scene.Player, "scale", Format("player scale {0:0.00}", Scene.Player.transform.localScale.x));
	}

	private void Note(object item, string what, string line)
	{
		string before;
		// A new key or a changed line updates seen; a value that changes and changes back between
		// two prints writes nothing.
		if(!seen.TryGetValue((item, what), out before) || before != line)
		{
			seen[(item, what)] = line;
			if(printing)
			{
				output.WriteLine(line);
			}
		}
	}
}
