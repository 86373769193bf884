// Stand-in for the Android device: the app's resources: ids and names from its Resource class (found by
// reflection), files from the Resources/ folder copied beside the app, strings and arrays from values/*.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace StandIn
{
	internal static class ResourceTable
	{
		internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		static readonly Dictionary<string, Dictionary<string, int>> byName = new Dictionary<string, Dictionary<string, int>>();
		static readonly Dictionary<string, Dictionary<int, string>> byValue = new Dictionary<string, Dictionary<int, string>>();
		static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
		static readonly Dictionary<string, string[]> arrays = new Dictionary<string, string[]>();
		internal static string Folder;

		internal static void Load(Assembly app, Type resourceClass)
		{
			byName.Clear(); byValue.Clear(); strings.Clear(); arrays.Clear();
			AddClass(typeof(Android.Resource));
			if (resourceClass != null) AddClass(resourceClass);
			Folder = new[] { AppContext.BaseDirectory, Path.GetDirectoryName(app.Location) ?? "" }
				.Select(d => Path.Combine(d, "Resources")).FirstOrDefault(Directory.Exists);
			if (Folder == null) return;
			var values = Path.Combine(Folder, "values");
			if (!Directory.Exists(values)) return;
			foreach (var file in Directory.GetFiles(values, "*.xml"))
			{
				var root = XDocument.Load(file).Root;
				foreach (var s in root.Elements("string")) strings[(string)s.Attribute("name")] = Unescape(s.Value);
				foreach (var a in root.Elements().Where(e => e.Name == "string-array" || e.Name == "array"))
					arrays[(string)a.Attribute("name")] = a.Elements("item").Select(i => Text(i.Value)).ToArray();
			}
		}

		static void AddClass(Type resource)
		{
			foreach (var kind in resource.GetNestedTypes())
			{
				Dictionary<string, int> names;
				if (!byName.TryGetValue(kind.Name, out names)) { byName[kind.Name] = names = new Dictionary<string, int>(); byValue[kind.Name] = new Dictionary<int, string>(); }
				foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
				{
					int v = (int)f.GetValue(null);
					names[f.Name] = v;
					if (!byValue[kind.Name].ContainsKey(v)) byValue[kind.Name][v] = f.Name;
				}
			}
		}

		internal static string Name(string kind, int value)
		{
			Dictionary<int, string> m;
			string n;
			return byValue.TryGetValue(kind, out m) && m.TryGetValue(value, out n) ? n : null;
		}

		internal static int Id(string kind, string name)
		{
			Dictionary<string, int> m;
			int v;
			if (byName.TryGetValue(kind, out m) && m.TryGetValue(name, out v)) return v;
			// Resource names are case-sensitive; as a help to a person typing, a unique case-insensitive match is taken.
			if (m != null)
			{
				var k = m.Keys.Where(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase)).ToList();
				if (k.Count == 1) return m[k[0]];
			}
			return 0;
		}

		// "@string/x" or "@+id/x" → the int; 0 when unknown.
		internal static int Reference(string text)
		{
			if (string.IsNullOrEmpty(text) || text[0] != '@') return 0;
			var parts = text.TrimStart('@', '+').Split('/');
			if (parts.Length != 2) return 0;
			if (parts[0].StartsWith("android:")) return Id(Kind(parts[0].Substring(8)), Platform(parts[1]));
			return Id(Kind(parts[0]), parts[1]);
		}

		static string Kind(string xmlKind)
		{
			switch (xmlKind)
			{
				case "anim": return "Animation";
				case "attr": return "Attribute";
				default: return char.ToUpperInvariant(xmlKind[0]) + xmlKind.Substring(1);
			}
		}

		// android:id/text1 → Text1, simple_list_item_1 → SimpleListItem1
		static string Platform(string name) { return string.Concat(name.Split('_').Where(p => p.Length > 0).Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1))); }

		// A literal, or a @string reference resolved.
		internal static string Text(string value)
		{
			if (value != null && value.StartsWith("@string/"))
			{
				string s;
				// An unknown string name comes back as the reference text itself here, where
				// Android's resource build rejects the reference.
				return strings.TryGetValue(value.Substring(8), out s) ? s : value;
			}
			return value;
		}

		internal static string String(int id)
		{
			var name = Name("String", id);
			string s;
			if (name != null && strings.TryGetValue(name, out s)) return s;
			throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x") + (name != null ? " (" + name + ")" : ""));
		}

		internal static string[] StringArray(int id)
		{
			var name = Name("Array", id);
			string[] a;
			if (name != null && arrays.TryGetValue(name, out a)) return a;
			throw new Android.Content.Res.Resources.NotFoundException("Array resource ID #0x" + id.ToString("x") + (name != null ? " (" + name + ")" : ""));
		}

		internal static string File(string kind, string folder, int id)
		{
			var name = Name(kind, id);
			if (name == null) throw new Android.Content.Res.Resources.NotFoundException(kind + " resource ID #0x" + id.ToString("x"));
			var path = Folder == null ? null : Path.Combine(Folder, folder, name + ".xml");
			if (path == null || !System.IO.File.Exists(path)) throw new Android.Content.Res.Resources.NotFoundException("Resources/" + folder + "/" + name + ".xml");
			return path;
		}

		static string Unescape(string s)
		{
			s = s.Trim();
			// Only the ends are trimmed and one pair of outer quotes removed here; Android also
			// collapses whitespace runs outside quotes and reads unicode escapes.
			if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
			return s.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\@", "@");
		}
	}
}
