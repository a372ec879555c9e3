// Stand-in for Unity's runtime services (Time, Input, Debug, WaitForSeconds, PlayerPrefs,
// Application): plain replacements driven by the host program through Engine.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public const float deltaTime = 0.02f;

		public static float time
		{
			get { return Engine.frame * deltaTime; }
		}
	}

	public enum KeyCode
	{
		W, S, A, D, H, J, K, L, Escape
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		// True only in the frame the key went down.
		public static bool GetKeyDown(KeyCode key)
		{
			return pressed.Contains(key);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Out.WriteLine(message);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	// Kept in a text file, one key=value a line: read at first use, written on every change.
	public static class PlayerPrefs
	{
		internal static string file = "PlayerPrefs.txt";
		private static Dictionary<string, int> values;

		private static Dictionary<string, int> Values
		{
			get
			{
				if(values == null)
				{
					values = new Dictionary<string, int>();
					if(File.Exists(file))
					{
						foreach(string line in File.ReadAllLines(file))
						{
							int split = line.IndexOf('=');
							if(split > 0)
							{
								values[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
							}
						}
					}
				}
				return values;
			}
		}

		internal static void Open(string path)
		{
			file = path;
			values = null;
		}

		private static void Save()
		{
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, int> pair in Values)
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(file, lines);
		}

		public static int GetInt(string key)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			Save();
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}

	public static class Application
	{
		// No browser here: the address is printed.
		public static void OpenURL(string url)
		{
			Engine.Out.WriteLine("open URL: " + url);
		}

		public static void Quit()
		{
			Engine.Quitting = true;
		}
	}
}
