// Stand-in for the Android device: inflation of the app's layout, menu and preferences XML.
// An element names a stand-in widget (LinearLayout, TextView, ...) or, with a dotted name, a type of the
// app (matched on its full name, case aside) created through its (Context, IAttributeSet) constructor;
// <fragment android:name="..."> creates and hosts that fragment; <include layout="@layout/x"/> and <merge> work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace StandIn
{
	internal static class Inflater
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static View Inflate(Context context, int layoutId, ViewGroup root, bool attach)
		{
			var el = XDocument.Load(ResourceTable.File("Layout", "layout", layoutId)).Root;
			if (el.Name.LocalName == "merge")
			{
				if (root == null || !attach) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				AddChildren(context, el, root);
				return root;
			}
			var view = Create(context, el);
			// A root given with attach false is ignored here, while Android's LayoutInflater still
			// uses it to make layout parameters for the returned view.
			if (root != null && attach)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		static View Create(Context context, XElement el)
		{
			string name = el.Name.LocalName;
			if (name == "include")
			{
				var inc = Inflate(context, ResourceTable.Reference((string)el.Attribute("layout")), null, false);
				// Only the include's id is carried over here; Android also applies its visibility
				// and layout_ attributes to the included view.
				int id = ResourceTable.Reference(Attr(el, "id"));
				if (id != 0) inc.Id = id;
				return inc;
			}
			if (name == "view") name = (string)el.Attribute("class");
			var attrs = new XmlAttributes(el);
			var type = ResolveView(name, el.HasElements);
			View view;
			var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
			if (ctor != null)
				view = (View)Invoke(() => ctor.Invoke(new object[] { context, attrs }));
			else
			{
				// A view type without a (Context, IAttributeSet) constructor is still built here,
				// from its (Context) constructor, with only id, visibility and enabled applied;
				// Android's LayoutInflater fails without the two-argument constructor.
				view = (View)Invoke(() => Activator.CreateInstance(type, context));
				Attrs.ApplyView(view, attrs);
			}
			var group = view as ViewGroup;
			if (group != null) AddChildren(context, el, group);
			return view;
		}

		static object Invoke(Func<object> make)
		{
			try { return make(); }
			catch (System.Reflection.TargetInvocationException e) { throw e.InnerException; }
		}

		static void AddChildren(Context context, XElement el, ViewGroup group)
		{
			foreach (var child in el.Elements())
			{
				if (child.Name.LocalName == "requestFocus") continue;
				if (child.Name.LocalName == "fragment") AddFragment(context, child, group);
				else group.AddView(Create(context, child));
			}
		}

		// The fragment joins the activity's FragmentManager; its view takes the element's place (and id, if it has none).
		static void AddFragment(Context context, XElement el, ViewGroup parent)
		{
			var activity = context as Activity;
			if (activity == null) throw new InvalidOperationException("<fragment> needs an activity to host it");
			string name = Attr(el, "name") ?? (string)el.Attribute("class");
			var type = Resolve(name, typeof(Fragment));
			if (type == null) throw new InvalidOperationException("Error inflating class fragment: no fragment type " + name);
			int id = ResourceTable.Reference(Attr(el, "id"));
			var f = (Fragment)Invoke(() => Activator.CreateInstance(type));
			activity.FragmentManager.Add(f, id, 0, parent, Attr(el, "tag"));
			var view = f.View ?? new FrameLayout(context);
			if (view.Id == 0) view.Id = id;
			parent.AddView(view);
		}

		static Type ResolveView(string name, bool hasChildren)
		{
			var t = Resolve(name, typeof(View));
			if (t != null) return t;
			// An unknown class gives a plain View or FrameLayout and a note here, where Android
			// throws an InflateException.
			Device.Note("layout names an unknown view " + name + ": shown as a plain " + (hasChildren ? "ViewGroup" : "View"));
			return hasChildren ? typeof(FrameLayout) : typeof(View);
		}

		// A plain name is a stand-in widget; a dotted one is an app or stand-in type by full name (case aside),
		// else a stand-in type of the same last name part (for the Java names such as com.google.android.gms.maps.MapFragment).
		internal static Type Resolve(string name, Type baseType)
		{
			Type t;
			lock (types)
				if (types.TryGetValue(name + "|" + baseType.Name, out t)) return t;
			var standIn = typeof(View).Assembly.GetTypes().Where(x => x.IsPublic && baseType.IsAssignableFrom(x) && !x.IsAbstract).ToList();
			var app = Device.App == null ? new List<Type>() : Device.App.GetTypes().Where(x => baseType.IsAssignableFrom(x) && !x.IsAbstract).ToList();
			if (!name.Contains('.'))
				t = standIn.FirstOrDefault(x => x.Name == name && (x.Namespace == "Android.Widget" || x.Namespace == "Android.Views"))
					?? standIn.FirstOrDefault(x => x.Name == name);
			else
				t = app.FirstOrDefault(x => x.FullName == name) ?? standIn.FirstOrDefault(x => x.FullName == name)
					?? app.FirstOrDefault(x => string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase))
					?? standIn.FirstOrDefault(x => string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase))
					?? standIn.FirstOrDefault(x => x.Name == name.Substring(name.LastIndexOf('.') + 1));
			lock (types) types[name + "|" + baseType.Name] = t;
			return t;
		}

		internal static string Attr(XElement el, string name)
		{
			return (string)el.Attribute(ResourceTable.AndroidNs + name);
		}

		internal static void InflateMenu(Context context, int menuId, IMenu menu)
		{
			var root = XDocument.Load(ResourceTable.File("Menu", "menu", menuId)).Root;
			int order = 0;
			foreach (var item in root.Elements().SelectMany(e => e.Name.LocalName == "group" ? e.Elements() : new[] { e }).Where(e => e.Name.LocalName == "item"))
			{
				int o;
				var mi = menu.Add(0, ResourceTable.Reference(Attr(item, "id")), int.TryParse(Attr(item, "orderInCategory"), out o) ? o : order++, ResourceTable.Text(Attr(item, "title")));
				mi.SetIcon(ResourceTable.Reference(Attr(item, "icon")));
				// Only id, order, title, icon, visible and enabled are read here; Android's
				// MenuInflater also reads attributes such as showAsAction and checkable.
				if (Attr(item, "visible") == "false") mi.SetVisible(false);
				if (Attr(item, "enabled") == "false") ((MenuItem)mi).IsEnabled = false;
			}
		}

		internal static PreferenceScreen InflatePreferences(Context context, int xmlId)
		{
			var root = XDocument.Load(ResourceTable.File("Xml", "xml", xmlId)).Root;
			var screen = new PreferenceScreen(context);
			AddPreferences(context, root, screen);
			return screen;
		}

		static void AddPreferences(Context context, XElement el, PreferenceGroup group)
		{
			foreach (var child in el.Elements())
			{
				Preference p;
				switch (child.Name.LocalName)
				{
					case "PreferenceScreen": p = new PreferenceScreen(context); break;
					case "PreferenceCategory": p = new PreferenceCategory(context); break;
					case "CheckBoxPreference":
					// SwitchPreference is built as a CheckBoxPreference here, while on Android it
					// is a class of its own.
					case "SwitchPreference": p = new CheckBoxPreference(context); break;
					case "ListPreference":
						var lp = new ListPreference(context);
						var entries = Attr(child, "entries");
						var values = Attr(child, "entryValues");
						if (entries != null) lp.Entries = Device.Resources.GetStringArray(ResourceTable.Reference(entries));
						if (values != null) lp.EntryValues = Device.Resources.GetStringArray(ResourceTable.Reference(values));
						p = lp;
						break;
					// Any other element, such as EditTextPreference or an app's own preference
					// class, becomes a plain Preference here; Android creates the named class.
					default: p = new Preference(context); break;
				}
				p.Key = Attr(child, "key");
				p.Title = ResourceTable.Text(Attr(child, "title"));
				p.Summary = ResourceTable.Text(Attr(child, "summary"));
				var def = Attr(child, "defaultValue");
				if (def != null) p.DefaultValue = p is CheckBoxPreference ? (object)(def == "true") : ResourceTable.Text(def);
				p.Load();
				group.AddPreference(p);
				if (p is PreferenceGroup) AddPreferences(context, child, (PreferenceGroup)p);
			}
		}
	}

	// The attributes of one layout element.
	internal class XmlAttributes : IAttributeSet
	{
		readonly XAttribute[] attrs;
		internal XmlAttributes(XElement el) { attrs = el.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray(); }

		public int AttributeCount { get { return attrs.Length; } }
		public string GetAttributeName(int index) { return attrs[index].Name.LocalName; }
		public string GetAttributeValue(int index) { return attrs[index].Value; }
		public string GetAttributeValue(string namespaceUri, string name)
		{
			var a = attrs.FirstOrDefault(x => x.Name.LocalName == name && (namespaceUri == null || x.Name.NamespaceName == namespaceUri));
			return a == null ? null : a.Value;
		}
	}

	// Applies the standard attributes when a widget is built from XML.
	internal static class Attrs
	{
		static string Get(IAttributeSet attrs, string name)
		{
			return attrs == null ? null : attrs.GetAttributeValue(ResourceTable.AndroidNs.NamespaceName, name);
		}

		internal static int Resource(IAttributeSet attrs, string name) { return ResourceTable.Reference(Get(attrs, name)); }

		internal static void ApplyView(View v, IAttributeSet attrs)
		{
			int id = Resource(attrs, "id");
			if (id != 0) v.Id = id;
			switch (Get(attrs, "visibility"))
			{
				case "gone": v.Visibility = ViewStates.Gone; break;
				case "invisible": v.Visibility = ViewStates.Invisible; break;
			}
			if (Get(attrs, "enabled") == "false") v.Enabled = false;
		}

		internal static void ApplyText(TextView v, IAttributeSet attrs)
		{
			var text = Get(attrs, "text");
			if (text != null) v.Text = ResourceTable.Text(text);
			var hint = Get(attrs, "hint");
			if (hint != null) v.Hint = ResourceTable.Text(hint);
		}

		internal static void ApplyChecked(CompoundButton v, IAttributeSet attrs)
		{
			if (Get(attrs, "checked") == "true") v.Checked = true;
		}
	}
}
