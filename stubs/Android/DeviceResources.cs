// Stand-in for the device's package manager and resource tables: the app's manifest, components and resources read from the output directory, ids from the app's Resource class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.StandIn
{
	public static partial class Device
	{
		static Assembly _AppAssembly;
		static XDocument _Manifest;
		static Dictionary<string, Dictionary<int, string>> _Names;
		static Dictionary<string, Dictionary<string, int>> _Ids;
		static Dictionary<(string, string), string> _Values;
		static Dictionary<string, byte[]> _RawSounds;
		static readonly Dictionary<string, Type> _ViewTypes = new Dictionary<string, Type>();

		/// <summary>Where the app's Resources/ and Properties/AndroidManifest.xml are (the output directory).</summary>
		public static string BaseDirectory { get; set; } = System.AppContext.BaseDirectory;

		/// <summary>The app assembly: the one given to Start, else the loaded assembly with a Resource class that has an Id class.</summary>
		public static Assembly AppAssembly
		{
			get => _AppAssembly ??= AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a != typeof(Device).Assembly && !a.IsDynamic && a.GetTypes().Any(IsResourceClass))
				?? throw new InvalidOperationException("No app assembly is loaded: pass it to Device.Start");
			set { _AppAssembly = value; _Names = null; _Ids = null; }
		}

		static bool IsResourceClass(Type t) => t.Name == "Resource" && !t.IsNested && t.GetNestedType("Id") != null;
		static IEnumerable<Type> AppTypes => AppAssembly.GetTypes();

		static XDocument Manifest
		{
			get
			{
				if (_Manifest == null)
				{
					var file = Path.Combine(BaseDirectory, "Properties", "AndroidManifest.xml");
					if (!File.Exists(file))
						throw new FileNotFoundException($"The app's manifest is not at {file}: the app project copies Properties/AndroidManifest.xml to the output directory", file);
					_Manifest = XDocument.Load(file);
				}
				return _Manifest;
			}
		}

		public static string PackageName => (string)Manifest.Root.Attribute("package");

		static XElement ManifestApplication => Manifest.Root.Element("application");

		static Type ApplicationType => Attr(ManifestApplication, "name") is string name ? ComponentType(name) ?? throw new TypeLoadException("No application class " + name)
			: AppTypes.FirstOrDefault(t => t.IsSubclassOf(typeof(Application))) ?? typeof(Application);

		static bool IsLauncher(XElement component) => component.Elements("intent-filter").Any(f =>
			f.Elements("action").Any(a => Attr(a, "name") == Intent.ActionMain) && f.Elements("category").Any(c => Attr(c, "name") == Intent.CategoryLauncher));

		static Type LauncherType => ManifestApplication.Elements("activity").Where(IsLauncher).Select(a => ComponentType(Attr(a, "name"))).FirstOrDefault(t => t != null)
			?? AppTypes.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
			?? throw new ActivityNotFoundException("The manifest names no launcher activity of the app");

		/// <summary>The app's broadcast receivers with the actions of their intent filters, from the manifest and the [BroadcastReceiver] classes.</summary>
		static IEnumerable<(Type Type, string[] Actions)> Receivers => ManifestApplication.Elements("receiver")
			.Select(r => (ComponentType(Attr(r, "name")), r.Descendants("action").Select(a => Attr(a, "name")).ToArray()))
			.Concat(AppTypes.Where(t => t.GetCustomAttribute<BroadcastReceiverAttribute>() != null)
				.Select(t => (t, t.GetCustomAttributes<IntentFilterAttribute>().SelectMany(f => f.Actions).ToArray())));

		/// <summary>The Java name of a class: the Name of its component attribute, else its namespace in lower case and its name.</summary>
		public static string JavaName(Type type) => type.GetCustomAttributes(false).Select(a => a switch
		{
			ActivityAttribute x => x.Name,
			ServiceAttribute x => x.Name,
			BroadcastReceiverAttribute x => x.Name,
			ApplicationAttribute x => x.Name,
			_ => null
		}).FirstOrDefault(n => n != null) ?? type.Namespace?.ToLowerInvariant() + "." + type.Name;

		/// <summary>An app class by Java name (".Name" is in the package), .NET name or class name.</summary>
		internal static Type ComponentType(string name)
		{
			if (name.StartsWith("."))
				name = PackageName + name;
			var types = AppTypes.ToList();
			return types.FirstOrDefault(t => JavaName(t) == name)
				?? types.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) || string.Equals(JavaName(t), name, StringComparison.OrdinalIgnoreCase))
				?? types.FirstOrDefault(t => t.Name == name.Split('.').Last() && (t.IsSubclassOf(typeof(Context)) || t.IsSubclassOf(typeof(BroadcastReceiver))));
		}

		static string ComponentLabel(Type type) => type.GetCustomAttribute<ActivityAttribute>()?.Label
			?? ManifestApplication.Elements("activity").Where(a => ComponentType(Attr(a, "name")) == type).Select(a => Attr(a, "label")).FirstOrDefault(l => l != null)
			?? Attr(ManifestApplication, "label");

		// ---- Resource ids.

		static void LoadIds()
		{
			var names = new Dictionary<string, Dictionary<int, string>>();
			var ids = new Dictionary<string, Dictionary<string, int>>();
			foreach (var res in AppTypes.Where(t => t.Name == "Resource" && !t.IsNested).OrderBy(t => IsResourceClass(t) ? 0 : 1))
				foreach (var kind in res.GetNestedTypes())
					foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
					{
						int value = (int)f.GetValue(null);
						(names.TryGetValue(kind.Name, out var n) ? n : names[kind.Name] = new Dictionary<int, string>()).TryAdd(value, f.Name);
						(ids.TryGetValue(kind.Name, out var i) ? i : ids[kind.Name] = new Dictionary<string, int>()).TryAdd(f.Name, value);
					}
			_Ids = ids;
			_Names = names;
		}

		/// <summary>The name of a resource id, looked up in the Resource class's nested classes of those kinds (Id, Layout, String, ...).</summary>
		public static string ResourceName(int id, params string[] kinds)
		{
			if (_Names == null)
				LoadIds();
			return kinds.Select(k => _Names.TryGetValue(k, out var n) && n.TryGetValue(id, out var name) ? name : null).FirstOrDefault(n => n != null);
		}

		public static int ResourceId(string kind, string name)
		{
			if (_Ids == null)
				LoadIds();
			return _Ids.TryGetValue(kind, out var ids) && ids.TryGetValue(name, out var id) ? id : 0;
		}

		// ---- Values and files.

		static string ResourcesDirectory => Path.Combine(BaseDirectory, "Resources");

		internal static string Attr(XElement element, string localName) => element?.Attributes().FirstOrDefault(a => a.Name.LocalName == localName)?.Value;

		/// <summary>A value of Resources/values/*.xml by type (string, color, dimen, bool, integer) and name.</summary>
		internal static string Value(string type, string name)
		{
			if (name == null)
				return null;
			if (_Values == null)
			{
				var values = new Dictionary<(string, string), string>();
				var dir = Path.Combine(ResourcesDirectory, "values");
				foreach (var file in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml") : new string[0])
					foreach (var e in XDocument.Load(file).Root.Elements().Where(e => e.Attribute("name") != null))
						values[(e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName, (string)e.Attribute("name"))] = e.Value;
				_Values = values;
			}
			return _Values.TryGetValue((type, name), out var v) ? (type == "string" ? Unescape(v) : v.Trim()) : null;
		}

		static string Unescape(string s)
		{
			s = s.Trim();
			if (s.Length >= 2 && s[0] == '"' && s[^1] == '"')
				s = s.Substring(1, s.Length - 2);
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length)
					sb.Append(s[i]);
				else if (s[++i] == 'u' && i + 4 < s.Length)
				{
					sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber));
					i += 4;
				}
				else
					sb.Append(s[i] == 'n' ? '\n' : s[i] == 't' ? '\t' : s[i]);
			}
			return sb.ToString();
		}

		/// <summary>Resolves "@string/name" and the like to their values; other text is returned as it is.</summary>
		internal static string Resolve(string value)
		{
			if (value == null || !value.StartsWith("@") || !value.Contains('/'))
				return value;
			var type = value.Substring(1, value.IndexOf('/') - 1).TrimStart('+');
			return type == "id" || !(Value(type, value.Substring(value.IndexOf('/') + 1)) is string v) ? value : Resolve(v);
		}

		/// <summary>A dimension ("12dp", "14sp", "3px", "@dimen/x") in pixels.</summary>
		internal static float Dimension(string value)
		{
			value = Resolve(value);
			var unit = new string(value.SkipWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
			var number = float.Parse(value.Substring(0, value.Length - unit.Length), CultureInfo.InvariantCulture);
			return unit == "px" || unit == "" ? number : unit == "pt" ? number * Density * 160 / 72 : number * Density;
		}

		/// <summary>The XML file of a layout, menu or xml resource id.</summary>
		internal static XDocument LoadXml(int id, string kind)
		{
			var name = ResourceName(id, kind) ?? throw new Android.Content.Res.Resources.NotFoundException($"{kind} resource ID #0x{id:x}");
			var file = Path.Combine(ResourcesDirectory, kind.ToLowerInvariant(), name + ".xml");
			if (!File.Exists(file))
				throw new Android.Content.Res.Resources.NotFoundException($"{kind} resource {name}: no file {file}");
			return XDocument.Load(file);
		}

		/// <summary>The file of a drawable or mipmap id in any Resources/drawable*/ or mipmap*/ folder, or null.</summary>
		internal static string FindResourceFile(int id, params string[] kinds)
		{
			foreach (var kind in kinds)
				if (ResourceName(id, kind) is string name && Directory.Exists(ResourcesDirectory))
					foreach (var dir in Directory.GetDirectories(ResourcesDirectory, kind.ToLowerInvariant() + "*"))
						if (Directory.GetFiles(dir, name + ".*").FirstOrDefault() is string file)
							return file;
			return null;
		}

		internal static Stream OpenRaw(string name)
		{
			var dir = Path.Combine(ResourcesDirectory, "raw");
			var file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
			return File.OpenRead(file ?? throw new Android.Content.Res.Resources.NotFoundException($"Raw resource {name}: no file in {dir}"));
		}

		/// <summary>The raw sounds whose WAV sample data equals these samples ("a|b" when several hold the same), or null.</summary>
		internal static string RawSoundName(byte[] samples)
		{
			if (_RawSounds == null)
			{
				var sounds = new Dictionary<string, byte[]>();
				var dir = Path.Combine(ResourcesDirectory, "raw");
				foreach (var file in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.wav").OrderBy(f => f) : Enumerable.Empty<string>())
				{
					var bytes = File.ReadAllBytes(file);
					for (int i = 12; i + 8 <= bytes.Length; i += 8 + BitConverter.ToInt32(bytes, i + 4))
						if (Encoding.ASCII.GetString(bytes, i, 4) == "data")
						{
							sounds[Path.GetFileNameWithoutExtension(file)] = bytes.AsSpan(i + 8, Math.Min(BitConverter.ToInt32(bytes, i + 4), bytes.Length - i - 8)).ToArray();
							break;
						}
				}
				_RawSounds = sounds;
			}
			var names = _RawSounds.Where(s => s.Value.AsSpan().SequenceEqual(samples)).Select(s => s.Key).ToList();
			return names.Count == 0 ? null : string.Join("|", names);
		}

		/// <summary>The view class of a layout element: a short Android name (TextView) or a full name in any case (android.support.v7.widget.RecyclerView, an app class).</summary>
		internal static Type ViewType(string name)
		{
			lock (_ViewTypes)
			{
				if (_ViewTypes.TryGetValue(name, out var type))
					return type;
				var candidates = name.Contains('.') ? new[] { name } : new[] { "Android.Widget." + name, "Android.Views." + name };
				type = new[] { typeof(Device).Assembly, AppAssembly }.SelectMany(a => a.GetTypes())
					.FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && candidates.Any(c => string.Equals(c, t.FullName, StringComparison.OrdinalIgnoreCase)))
					?? throw new InvalidOperationException($"Binary XML file: Error inflating class {name}");
				return _ViewTypes[name] = type;
			}
		}
	}
}
