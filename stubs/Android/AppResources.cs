// Part of the Android host stand-in: the installed app's resources as Android's resource table gives
// them. Ids come from the app's Resource class (const int fields), files from Resources/<kind>/<name>.xml
// in the app's folder, view classes from the names written in the layouts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace AndroidHost.Device
{
    internal static class AppResources
    {
        static readonly Dictionary<string, Type> _viewTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The app's generated Resource classes (e.g. BradaRio.Resource).</summary>
        static IEnumerable<Type> ResourceClasses =>
            (ActivityThread.AppAssembly is Assembly app ? new[] { app } : AppDomain.CurrentDomain.GetAssemblies())
            .Where(a => a != typeof(AppResources).Assembly && !a.IsDynamic)
            .SelectMany(a => Types(a).Where(t => t.Name == "Resource" && t.GetNestedType("Layout") != null));

        static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        static IEnumerable<FieldInfo> Fields(string kind) =>
            ResourceClasses.Select(r => r.GetNestedType(kind)).Where(k => k != null).SelectMany(k => k.GetFields());

        /// <summary>The id of "@+id/name", "@id/name" or "@android:id/name".</summary>
        public static int IdOf(string reference)
        {
            string name = reference.Substring(reference.IndexOf('/') + 1);
            var fields = reference.StartsWith("@android:")
                ? typeof(Android.Resource.Id).GetFields()
                : Fields("Id");
            var field = fields.FirstOrDefault(f => string.Equals(f.Name.Replace("_", ""), name.Replace("_", ""), StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException($"No resource id for {reference}");
            return (int)field.GetValue(null);
        }

        /// <summary>The resource XML of the given kind (layout, menu, xml) for the id.</summary>
        public static XDocument Load(string kind, int id)
        {
            string name = Fields(char.ToUpperInvariant(kind[0]) + kind.Substring(1)).FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name
                ?? throw new InvalidOperationException($"No {kind} resource with id 0x{id:X8}");
            string folder = Path.Combine(AppDirectory, "Resources", kind);
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                : null;
            return XDocument.Load(file ?? throw new FileNotFoundException($"No resource file for {kind} {name} in {folder}"));
        }

        static string AppDirectory =>
            ActivityThread.AppAssembly != null || Environment.GetEnvironmentVariable("BRADARIO_APP_DIR") is { Length: > 0 }
                ? ActivityThread.AppDirectory
                : Path.GetDirectoryName(ResourceClasses.First().Assembly.Location);

        /// <summary>The view class of a layout element: a framework widget by its simple name, or a full
        /// (Java-style, lower-cased) class name of AndroidX, Material or the app.</summary>
        public static Type ViewType(string name)
        {
            lock (_viewTypes)
            {
                if (!_viewTypes.TryGetValue(name, out var type))
                {
                    string full = name.StartsWith("com.") ? name.Substring(4) : name;
                    var own = typeof(AppResources).Assembly;
                    type = name.Contains('.')
                        ? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                            .SelectMany(Types).FirstOrDefault(t => string.Equals(t.FullName, full, StringComparison.OrdinalIgnoreCase))
                        : own.GetType("Android.Widget." + name) ?? own.GetType("Android.Views." + name);
                    _viewTypes[name] = type ?? throw new InvalidOperationException($"Error inflating class {name}");
                }
                return type;
            }
        }
    }
}
