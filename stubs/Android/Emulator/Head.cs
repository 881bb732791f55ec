// Stand-in of what the Android build makes of the head's resources: the packaged AndroidManifest.xml,
// the generated Resource ids and the layout files. Rules:
// - Manifest: <dir of head assembly>/Properties/AndroidManifest.xml, else <dir>/AndroidManifest.xml,
//   else an embedded resource of the head assembly whose name ends in "AndroidManifest.xml".
// - Resource ids: the head's own class named "Resource" (nested classes Layout, Id, Drawable... with int fields).
// - Layouts: <dir of head assembly>/Resources/layout/<Name>.axml or .xml (file name case-insensitive),
//   else an embedded resource ending in ".<Name>.axml" or ".<Name>.xml".
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Emulator
{
    public sealed class Manifest
    {
        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        private static Manifest _current;
        public string Package { get; private set; }
        public string VersionName { get; private set; } = "1.0";
        public int VersionCode { get; private set; } = 1;
        public string Label { get; private set; }

        public static Manifest Current => _current ??= Load(HeadResources.HeadAssembly);
        internal static void Reset() => _current = null;

        public static Manifest Load(Assembly head)
        {
            var m = new Manifest { Package = head?.GetName().Name?.ToLowerInvariant() ?? "app" };
            var text = HeadResources.ReadText(head, new[] { Path.Combine("Properties", "AndroidManifest.xml"), "AndroidManifest.xml" }, "AndroidManifest.xml");
            if (text == null) return m;
            var root = XDocument.Parse(text).Root;
            m.Package = (string)root.Attribute("package") ?? m.Package;
            m.VersionName = (string)root.Attribute(A + "versionName") ?? m.VersionName;
            if (int.TryParse((string)root.Attribute(A + "versionCode"), out var code)) m.VersionCode = code;
            m.Label = (string)root.Element("application")?.Attribute(A + "label");
            return m;
        }
    }

    public static class HeadResources
    {
        private static Assembly _head;

        // The head assembly: set by AndroidDevice.Start; otherwise the first loaded assembly that has a
        // main-launcher activity, otherwise the entry assembly.
        public static Assembly HeadAssembly
        {
            get => _head ??= AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && SafeTypes(a).Any(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true)) ?? Assembly.GetEntryAssembly();
            set { _head = value; Manifest.Reset(); }
        }

        internal static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        internal static string Directory(Assembly a) => a == null || string.IsNullOrEmpty(a.Location) ? AppContext.BaseDirectory : Path.GetDirectoryName(a.Location);

        internal static string ReadText(Assembly head, string[] relativePaths, string embeddedSuffix)
        {
            var dir = Directory(head);
            foreach (var rel in relativePaths)
            {
                var folder = Path.Combine(dir, Path.GetDirectoryName(rel) ?? "");
                if (!System.IO.Directory.Exists(folder)) continue;
                var file = System.IO.Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(rel), StringComparison.OrdinalIgnoreCase));
                if (file != null) return File.ReadAllText(file);
            }
            var name = head?.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(embeddedSuffix, StringComparison.OrdinalIgnoreCase));
            if (name == null) return null;
            using var r = new StreamReader(head.GetManifestResourceStream(name));
            return r.ReadToEnd();
        }

        private static Type ResourceClass(Assembly head) =>
            SafeTypes(head ?? HeadAssembly).Where(t => t.Name == "Resource" && !t.IsNested).OrderBy(t => t.Namespace?.Length ?? 0).FirstOrDefault();

        private static FieldInfo[] Fields(string kind) =>
            ResourceClass(HeadAssembly)?.GetNestedTypes().FirstOrDefault(t => string.Equals(t.Name, kind, StringComparison.OrdinalIgnoreCase))
                ?.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)).ToArray() ?? Array.Empty<FieldInfo>();

        // The name of a resource id of the given kind ("Layout", "Id", "Drawable"), or null.
        public static string NameOf(string kind, int id) => Fields(kind).FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;

        // The id of a named resource; names not in Resource get a stable id of their own.
        public static int IdOf(string kind, string name) =>
            Fields(kind).FirstOrDefault(f => f.Name == name) is FieldInfo f ? (int)f.GetValue(null) : 0x7f100000 | (StableHash(kind + "/" + name) & 0xfffff);

        private static int StableHash(string s) { int h = 17; foreach (var c in s) h = h * 31 + c; return h; }

        public static XElement LayoutXml(int layoutId)
        {
            var name = NameOf("Layout", layoutId) ?? throw new Android.Content.Res.ResourcesNotFoundException($"Resource ID #0x{layoutId:x} (no Resource.Layout field has this id)");
            var layoutDir = Path.Combine("Resources", "layout");
            var text = HeadResources.ReadText(HeadAssembly, new[] { Path.Combine(layoutDir, name + ".axml"), Path.Combine(layoutDir, name + ".xml") }, "." + name + ".axml")
                       ?? HeadResources.ReadText(HeadAssembly, Array.Empty<string>(), "." + name + ".xml")
                       ?? throw new Android.Content.Res.ResourcesNotFoundException($"layout/{name}: no Resources/layout/{name}.axml or .xml beside {HeadAssembly?.GetName().Name}");
            return XDocument.Parse(text).Root;
        }
    }
}

namespace Android.Content.Res
{
    public class ResourcesNotFoundException : Java.Lang.RuntimeException { public ResourcesNotFoundException(string m) : base(m) { } }
}
