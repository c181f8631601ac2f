// Stands in for the screen: lists the active objects of the scene and what they show, as an indented tree.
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
            foreach (var root in Engine.Roots.Where(r => r.activeInHierarchy))
                Write(sb, root.transform, root.name, 0);
            return sb.ToString();
        }

        // The active object at a path of names ("a/b/btn") from a scene root, or null. "name#2" is the second
        // active child of that name, as Render prints it.
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            foreach (var root in Engine.Roots.Where(r => r.activeInHierarchy && r.name == parts[0]))
            {
                var t = root.transform;
                for (var i = 1; t != null && i < parts.Length; i++)
                {
                    var name = parts[i].Split('#');
                    var skip = name.Length > 1 ? int.Parse(name[1]) - 1 : 0;
                    t = t.Cast<Transform>().Where(c => c.gameObject.activeSelf && c.name == name[0]).Skip(skip).FirstOrDefault();
                }
                if (t != null) return t.gameObject;
            }
            return null;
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
            var seen = new System.Collections.Generic.Dictionary<string, int>();
            foreach (Transform child in t)
            {
                if (!child.gameObject.activeSelf) continue;
                int n;
                seen[child.name] = n = seen.TryGetValue(child.name, out n) ? n + 1 : 1;
                shows |= Write(sb, child, path + "/" + child.name + (n > 1 ? "#" + n : ""), depth + 1);
            }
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
