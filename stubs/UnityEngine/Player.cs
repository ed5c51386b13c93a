// Stand-in for the Unity player: runs the frames and reads one typed command a line, in place of a
// mouse and keyboard, and prints its screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace UnityEngine
{
    public static class Player
    {
        /// <summary>Runs the scene's first frame, then the commands until the input ends or the
        /// application quits.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            if (!Engine.Frame()) return;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (!Execute(line, output)) return;
            }
            if (!Engine.QuitRequested) Engine.SendQuit();
        }

        /// <summary>One command; false once the application has quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            var words = line.Split(' ', 3);
            string command = words[0], path = words.ElementAtOrDefault(1) ?? "", argument = words.ElementAtOrDefault(2) ?? "";
            string problem = null;
            switch (command)
            {
                case "wait":
                    int frames = (int)Math.Round(Number(path) / Time.deltaTime);
                    for (int i = 0; i < frames; i++) if (!Engine.Frame()) return false;
                    return true;
                case "show":
                    Show(path, output);
                    return true;
                case "quit":
                    Engine.SendQuit();
                    return false;
                case "click":
                    // Only the button's onClick runs; a real Unity click passes through the
                    // EventSystem and also sends pointer enter, down and up events, which this
                    // command does not.
                    problem = Use<Button>(path, b => b.interactable, b => b.onClick.Invoke());
                    break;
                case "hover":
                case "leave":
                    problem = Use<EventTrigger>(path, t => true, t => (command == "hover" ? t.pointerEnter : t.pointerExit).Invoke());
                    break;
                case "slide":
                    problem = Use<Slider>(path, s => s.interactable, s => s.value = Number(argument));
                    break;
                case "type":
                    problem = Use<TMP_InputField>(path, f => f.interactable, f =>
                    {
                        f.text = "";
                        foreach (char ch in argument) f.Type(ch);
                        f.onEndEdit.Invoke(f.text);
                    });
                    break;
                case "select":
                    problem = Find(path)?.GetComponent<TMP_Dropdown>() != null
                        ? Use<TMP_Dropdown>(path, d => d.interactable, d => d.value = (int)Number(argument))
                        : Use<Dropdown>(path, d => d.interactable, d => d.value = (int)Number(argument));
                    break;
                case "key":
                    var keys = new List<KeyCode>();
                    foreach (var name in path.Split('+'))
                        if (Enum.TryParse(name, out KeyCode key)) keys.Add(key);
                        else problem = $"unknown key {name}";
                    if (problem == null) Engine.Queue(() => Input.held.UnionWith(keys));
                    break;
                default:
                    problem = $"unknown command {command}";
                    break;
            }
            if (problem != null) output.WriteLine($"{line}: {problem}");
            return Engine.Frame();
        }

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        static string Use<T>(string path, Func<T, bool> usable, Action<T> use) where T : Component
        {
            var target = Find(path);
            if (target == null) return "no such object";
            var control = target.GetComponent<T>();
            if (control == null) return $"not a {typeof(T).Name}";
            if (!target.activeInHierarchy || !usable(control)) return "not interactable";
            Engine.Queue(() => use(control));
            return null;
        }

        /// <summary>The object at PATH, active or not; null when there is none.</summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            var found = Engine.Roots.FirstOrDefault(r => r.name == names[0])?.transform;
            foreach (var name in names.Skip(1))
                found = found?.children.FirstOrDefault(c => c.gameObject.name == name);
            return found?.gameObject;
        }

        static void Show(string path, TextWriter output)
        {
            var roots = path.Length == 0 ? Engine.Roots.ToList() : new List<GameObject> { Find(path) };
            if (roots[0] == null) output.WriteLine($"show {path}: no such object");
            foreach (var root in roots.Where(r => r != null)) Show(root, 0, output);
        }

        static void Show(GameObject go, int depth, TextWriter output)
        {
            if (!go.activeInHierarchy) return;
            var parts = new List<string> { new string(' ', depth * 2) + go.name };
            var t = go.transform;
            if (t is not RectTransform) parts.Add($"position {t.position} euler {t.eulerAngles}");
            else if (Quaternion.Angle(t.localRotation, Quaternion.identity) > 0) parts.Add($"rotation {Format(t.localRotation.eulerAngles.z)}");
            if (Vector3.Distance(t.localScale, Vector3.one) > 0) parts.Add($"scale {t.localScale}");
            parts.AddRange(go.components.Select(Describe).Where(d => d != null));
            output.WriteLine(string.Join("  ", parts));
            foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, output);
        }

        static string Format(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);

        static string Locked(Selectable s) => s.interactable ? "" : " locked";

        static string Describe(Component c) => c switch
        {
            Text t => $"\"{t.text}\"" + (t.color.ToString() == "#FFFFFF" ? "" : $" {t.color}"),
            TextMeshProUGUI t => $"\"{t.text}\"",
            TMP_InputField f => $"input \"{f.text}\"" + Locked(f),
            Button b => $"button {(b.interactable ? "clickable" : "disabled")} {b.colors.normalColor}",
            Slider s => $"slider {Format(s.value)} [{Format(s.minValue)}..{Format(s.maxValue)}]" + Locked(s),
            Dropdown d => $"dropdown {d.value} [{string.Join("|", d.options.Select(o => o.text))}]" + Locked(d),
            TMP_Dropdown d => $"dropdown {d.value} [{string.Join("|", d.options.Select(o => o.text))}]",
            UILineRenderer l => l.Points.Length == 0 ? "line 0 points" : $"line {l.Points.Length} points "
                + $"{Format(l.Points.Max(p => p.x) - l.Points.Min(p => p.x))}x{Format(l.Points.Max(p => p.y) - l.Points.Min(p => p.y))}",
            Image i => $"image {i.color}" + (i.fillAmount < 1 ? $" fill {Format(i.fillAmount)}" : ""),
            _ => null
        };
    }
}
