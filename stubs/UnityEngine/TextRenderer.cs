// Stands in for the screen: lists the active objects of the scene and what they show, as an indented tree.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class TextRenderer
    {
        // One line per active object that shows something (or holds such objects): its name, what it shows,
        // and for a clickable button or a tappable collider its path, for Find.
        public static string Render()
        {
            var sb = new StringBuilder();
            foreach (var (root, name) in Named(Engine.Roots.Select(r => r.transform)))
                Write(sb, root, name, 0);
            return sb.ToString();
        }

        // The active object at a path of names ("a/b/btn") from a scene root, or null. "name#2" is the second
        // active object of that name at its level, as Render prints it.
        public static GameObject Find(string path)
        {
            var level = Engine.Roots.Select(r => r.transform);
            Transform t = null;
            foreach (var part in path.Split('/'))
            {
                var name = part.Split('#');
                var skip = name.Length > 1 ? int.Parse(name[1]) - 1 : 0;
                t = level.Where(c => c.gameObject.activeSelf && c.name == name[0]).Skip(skip).FirstOrDefault();
                if (t == null) return null;
                level = t.Cast<Transform>();
            }
            return t.gameObject;
        }

        // The active ones of these objects, each with its name in a path: "name#2" for the second of that name.
        private static IEnumerable<(Transform, string)> Named(IEnumerable<Transform> level)
        {
            var seen = new Dictionary<string, int>();
            foreach (var t in level.Where(t => t.gameObject.activeSelf))
            {
                int n;
                seen[t.name] = n = seen.TryGetValue(t.name, out n) ? n + 1 : 1;
                yield return (t, t.name + (n > 1 ? "#" + n : ""));
            }
        }

        // Writes the object and its children; false when the subtree shows nothing, leaving sb as it was.
        private static bool Write(StringBuilder sb, Transform t, string path, int depth)
        {
            var start = sb.Length;
            sb.Append(' ', depth * 2).Append(t.name);
            var shows = false;
            foreach (var c in t.GetComponents<Component>())
            {
                var item = Describe(c, path);
                if (item == null || c is Behaviour b && !b.enabled) continue;
                sb.Append("  ").Append(item);
                shows = true;
            }
            sb.AppendLine();
            foreach (var (child, name) in Named(t.Cast<Transform>()))
                shows |= Write(sb, child, path + "/" + name, depth + 1);
            if (!shows) sb.Length = start;
            return shows;
        }

        private static string Describe(Component c, string path)
        {
            var text = c as Text;
            if (text != null) return "\"" + text.text.Replace("\n", "\\n") + "\"";
            var image = c as Image;
            if (image != null && image.sprite != null)
                return "image:" + image.sprite.name + (image.fillAmount != 1 ? " fill=" + Number(image.fillAmount) : "");
            var slider = c as Slider;
            if (slider != null) return "slider=" + Number(slider.value) + " of " + Number(slider.minValue) + ".." + Number(slider.maxValue);
            var toggle = c as Toggle;
            if (toggle != null) return "toggle=" + (toggle.isOn ? "on" : "off") + (toggle.interactable ? " [click " + path + "]" : "");
            var input = c as InputField;
            if (input != null) return "input=\"" + input.text + "\"";
            var button = c as Button;
            if (button != null) return button.interactable ? "[click " + path + "]" : "[button off]";
            if (c is Collider) return "[tap " + path + "]";
            return null;
        }

        private static string Number(float f)
        {
            return f.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
