using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the scene: reads one command a line from standard input (or, with none, plays a short default
/// session); prints each line the moment it appears, and after each command what the screen shows.
///   click X Y | click Name      left click at screen pixels (y from the bottom) or on an object
///   rclick X Y | rclick Name    right click
///   drag X1 Y1 X2 Y2 | drag Name Name   press, move and let go
///   key K | hold K | release K  a key by its KeyCode name (R, Escape, LeftShift, O, ...)
///   wait SECONDS
/// </summary>
public static class Program
{
	static readonly string[] defaultSession =
	{
		"wait 0.5", "click 700 540", "wait 2", "click Coin", "wait 4", "rclick Poster", "wait 1"
	};

	static string[] onScreen = new string[0];

	public static void Main(string[] args)
	{
		Directory.SetCurrentDirectory(AppContext.BaseDirectory);
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		var commands = new List<string>();
		if (Console.IsInputRedirected || args.Contains("--interactive"))
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Add(line);
		}
		if (commands.Count == 0)
		{
			commands.AddRange(defaultSession);
		}

		Player.Framed += PrintAppearing;
		EngineHost.Reset();
		EngineHost.AddScene(PubScene.Name, PubScene.Build);
		EngineHost.AddScene("CallToAction", null);
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		Player.Frame();
		Player.Frame();
		foreach (var command in commands.Where(c => c.Trim().Length > 0))
		{
			Console.WriteLine("> " + command);
			try
			{
				Run(command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is NullReferenceException)
			{
				Console.WriteLine("  cannot do that: " + e.Message);
				continue;
			}
			Show();
		}
	}

	static void Run(string[] words)
	{
		switch (words[0])
		{
			case "click":
				Player.Click(Point(words, 1));
				break;
			case "rclick":
				Player.Click(Point(words, 1), 1);
				break;
			case "drag":
				Player.Drag(Point(words, 1), Point(words, words.Length == 3 ? 2 : 3));
				break;
			case "key":
				Player.Key(ParseKey(words[1]));
				break;
			case "hold":
				EngineHost.PressKey(ParseKey(words[1]));
				Player.Frame();
				break;
			case "release":
				EngineHost.ReleaseKey(ParseKey(words[1]));
				Player.Frame();
				break;
			case "wait":
				Player.Wait(float.Parse(words[1]));
				break;
			default:
				throw new ArgumentException("unknown command " + words[0]);
		}
	}

	static KeyCode ParseKey(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

	/// <summary>Two numbers at that place, or an object's name.</summary>
	static Vector2 Point(string[] words, int at)
	{
		float x;
		if (float.TryParse(words[at], out x))
		{
			return new Vector2(x, float.Parse(words[at + 1]));
		}
		return Player.ScreenPosition(words[at]);
	}

	static void Show()
	{
		var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		var hero = GameObject.FindGameObjectWithTag("Player");
		if (hero == null)
		{
			Console.WriteLine("  scene: " + scene);
			return;
		}
		var hover = GameObject.FindGameObjectWithTag("GuiText").GetComponent<Text>().text.Trim();
		var items = InteractionManager.FindInventory().ItemsInInventory.Select(i => i.itemName + " x" + i.itemValue);
		var window = GameObject.Find("ConfirmationWindow").GetComponent<CanvasGroup>().alpha > 0f ? "shown (QuitYes, QuitNo)" : "-";
		Console.WriteLine("  hero x: {0:F2}   hover: {1}   inventory: {2}   quit window: {3}", hero.transform.position.x, hover.Length > 0 ? hover : "-", string.Join(", ", items.DefaultIfEmpty("-")), window);
		foreach (var label in Player.Labels()) Console.WriteLine("  shows: \"" + label + "\"");
	}

	/// <summary>Each label that was not on the screen in the frame before.</summary>
	static void PrintAppearing()
	{
		var labels = Player.Labels();
		foreach (var label in labels.Except(onScreen)) Console.WriteLine("  appears: \"" + label + "\"");
		onScreen = labels;
	}
}
