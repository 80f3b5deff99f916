// The start: sets the folders, builds the first scene, then runs frames and the typed lines of
// standard input (DESIGN.md, "The start").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Scenes.Start(args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "data"));
		Engine.Run(1f, true);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			if (words[0] == "quit") break;
			if (words[0] == "wait") Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture), true);
			else if (words[0] == "show") Scenes.Show();
			else if (words[0] == "key" && words.Length > 1) Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
			else if (words[0] == "turn" && words.Length > 1) Engine.Turn(Enum.Parse<DeviceOrientation>(words[1]));
			else if (words[0] == "shake") Engine.Shake();
			else if (words[0] == "tap" && words.Length > 1 ? Scenes.Tap(line.Trim().Substring(4).Trim()) : Scenes.Tap(words[0], words.Length > 1 ? words[1] : null, words.Length > 2 ? words[2] : null)) Engine.Run(0.5f, true);
		}
		Engine.Pause(true);	// a phone's app goes to the background before it is closed
		Engine.Quit();
		Console.WriteLine("Exceptions: " + Engine.ExceptionCount);
		return 0;
	}
}
