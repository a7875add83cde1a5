// The start: registers the scenes, runs the editor's settings generator once, loads the menu and
// plays the game from commands typed one per line on standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using JamProject.Features.UI.Menu;
using UnityEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace JamProject.Example
{
    public static class Program
    {
        public const string SettingsGeneratorMenuPath = "Tools/Jam Project/Settings System Generator";

        private const string Usage =
            "commands: wait S | click PATH | slide PATH V | key NAME down|up | press NAME | mouse X Y | lmb | look | quit";

        // Set by the `cursor-camera` argument: the level's camera then follows the pointer too.
        public static bool CursorCamera { get; private set; }

        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            EngineHost.SceneLoaded += scene => Console.WriteLine($"-- scene loaded: {scene.name} ({scene.buildIndex})");

            RegisterScenes(args.Contains("cursor-camera"));
            RunSettingsSystemGenerator();
            EngineHost.LoadScene(0);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    Console.WriteLine("-- quit");
                    return 0;
                }

                Run(line);
                if (EngineHost.QuitRequested)
                {
                    Console.WriteLine("-- the game quit (Application.Quit)");
                    return 0;
                }
            }

            Console.WriteLine("-- end of input");
            return 0;
        }

        public static void RegisterScenes(bool cursorCamera = false)
        {
            CursorCamera = cursorCamera;
            EngineHost.RegisterScene(MainMenuScene.Path, MainMenuScene.Build);
            EngineHost.RegisterScene(SampleScene.Path, SampleScene.Build);
        }

        // Runs the game's editor tool the way its menu item would, found by its menu path.
        public static bool RunSettingsSystemGenerator()
        {
            MethodInfo method = typeof(MainMenuBootstrap).Assembly.GetTypes()
                .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(candidate => candidate.GetCustomAttributes<MenuItemAttribute>()
                    .Any(item => item.menuItem == SettingsGeneratorMenuPath));
            if (method == null)
            {
                Console.WriteLine($"-- no editor menu item '{SettingsGeneratorMenuPath}' in the game's scripts");
                return false;
            }

            method.Invoke(null, null);
            return true;
        }

        private static void Run(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string command = words[0];
            string rest = line.Substring(command.Length).Trim();
            switch (command)
            {
                case "wait" when words.Length == 2 && TryNumber(words[1], out float seconds) && seconds >= 0f:
                    EngineHost.RunSeconds(seconds);
                    break;
                case "click" when rest.Length > 0:
                    Report(HostUI.Click(rest));
                    break;
                case "slide" when words.Length >= 3 && TryNumber(words[^1], out float value):
                    Report(HostUI.Slide(rest.Substring(0, rest.Length - words[^1].Length).Trim(), value));
                    break;
                case "key" when words.Length == 3 && (words[2] == "down" || words[2] == "up"):
                    if (!HostInput.SetKey(words[1], words[2] == "down"))
                    {
                        Console.WriteLine($"unknown key: {words[1]}");
                    }

                    break;
                case "press" when words.Length == 2:
                    if (!HostInput.SetKey(words[1], true))
                    {
                        Console.WriteLine($"unknown key: {words[1]}");
                        break;
                    }

                    EngineHost.Step();
                    HostInput.SetKey(words[1], false);
                    break;
                case "mouse" when words.Length == 3 && TryNumber(words[1], out float x) && TryNumber(words[2], out float y):
                    HostInput.SetMousePosition(new Vector2(x, y));
                    break;
                case "lmb" when words.Length == 1:
                    HostInput.SetMouseButton(true);
                    EngineHost.Step();
                    HostInput.SetMouseButton(false);
                    break;
                case "look" when words.Length == 1:
                    Look.Print();
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }

        private static void Report(string whyNot)
        {
            if (whyNot != null)
            {
                Console.WriteLine("nothing happened: " + whyNot);
            }
        }

        // NaN and infinities are bad arguments: a wait that never ends, a slider value of NaN.
        private static bool TryNumber(string text, out float value)
        {
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && float.IsFinite(value);
        }
    }
}
