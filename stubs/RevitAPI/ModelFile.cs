// Stand-in for Revit's project file: a JSON model file read into a Document by one generic loader.
// Document fields first, then "Elements": each object's "Class" names the element type, every other key
// sets the same-named property (numbers, strings, booleans, enum names, an Id for an ElementId or an
// element, [x, y, z] for an XYZ or a point Location, [[x, y, z], [x, y, z]] for a Line, a list for an array, a name for a type built from an enum such as Category), and
// "Parameters" holds values by built-in parameter name or parameter name. Values are in internal units.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace Autodesk.Revit.DB
{
    public static class ModelFile
    {
        public static Document Read(string path, Autodesk.Revit.ApplicationServices.Application application)
        {
            using var json = JsonDocument.Parse(File.ReadAllText(path));
            var document = new Document { Application = application, PathName = Path.GetFullPath(path), Title = Path.GetFileNameWithoutExtension(path) };
            var elements = json.RootElement.TryGetProperty("Elements", out var list) ? list.EnumerateArray().ToList() : new();

            var created = elements.Select(item =>
            {
                var type = typeof(Element).Assembly.GetType("Autodesk.Revit.DB." + item.GetProperty("Class").GetString(), true);
                var element = (Element)Activator.CreateInstance(type, true);
                if (item.TryGetProperty("Id", out var id)) element.Id = new ElementId(id.GetInt64());
                document.Add(element);
                return (element, item);
            }).ToList();

            // Properties after all elements exist, so that ids can point at any of them.
            foreach (var (element, item) in created)
            {
                Set(element, item, document, "Class", "Id", "Parameters");
                if (!item.TryGetProperty("Parameters", out var parameters)) continue;
                foreach (var p in parameters.EnumerateObject())
                {
                    if (p.Value.ValueKind == JsonValueKind.String) element.SetParameter(p.Name, StorageType.String, p.Value.GetString());
                    else if (p.Value.GetRawText().Contains('.')) element.SetParameter(p.Name, StorageType.Double, p.Value.GetDouble());
                    else element.SetParameter(p.Name, StorageType.Integer, p.Value.GetInt32());
                }
            }
            // Document fields last, so that they can name elements (a family document's OwnerFamily).
            Set(document, json.RootElement, document, "Elements");
            return document;
        }

        private static void Set(object target, JsonElement source, Document document, params string[] skip)
        {
            foreach (var p in source.EnumerateObject().Where(p => !skip.Contains(p.Name)))
            {
                var property = target.GetType().GetProperty(p.Name) ?? throw new InvalidDataException($"{target.GetType().Name} has no property {p.Name}");
                property.SetValue(target, Value(property.PropertyType, p.Value, document));
            }
        }

        private static object Value(Type type, JsonElement value, Document document)
        {
            if (value.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(ElementId)) return new ElementId(value.GetInt64());
            if (typeof(Element).IsAssignableFrom(type)) return document.GetElement(new ElementId(value.GetInt64()));
            if (type.IsEnum) return Enum.Parse(type, value.GetString());
            if (value.ValueKind == JsonValueKind.Array && type.IsArray)
            {
                var items = value.EnumerateArray().Select(x => Value(type.GetElementType(), x, document)).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (value.ValueKind == JsonValueKind.Array) return Construct(type, value, document);
            if (value.ValueKind == JsonValueKind.String && type != typeof(string))
            {
                var ctor = type.GetConstructors().First(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsEnum);
                var parameterType = ctor.GetParameters()[0].ParameterType;
                return ctor.Invoke(new[] { Enum.Parse(parameterType, value.GetString()) });
            }
            return value.Deserialize(type);
        }

        // An array is the arguments of a constructor of the type, or of a concrete type derived from it
        // ([x, y, z] an XYZ, [[x, y, z], [x, y, z]] a Line); failing that, the whole array is the one argument
        // ([x, y, z] for a Location is a LocationPoint at that XYZ).
        private static object Construct(Type type, JsonElement value, Document document)
        {
            var items = value.EnumerateArray().ToList();
            var constructors = type.Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(t => t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)).ToList();
            var byArguments = constructors.Where(c => c.GetParameters().Count(p => !p.IsOptional) <= items.Count && c.GetParameters().Length >= items.Count)
                .Select(c => (c, args: (Func<object[]>)(() => c.GetParameters().Select((p, i) => i < items.Count ? Value(p.ParameterType, items[i], document) : p.DefaultValue).ToArray())));
            var whole = constructors.Where(c => c.GetParameters().Length == 1)
                .Select(c => (c, args: (Func<object[]>)(() => new[] { Value(c.GetParameters()[0].ParameterType, value, document) })));
            foreach (var (constructor, args) in byArguments.Concat(whole))
            {
                object[] arguments;
                try { arguments = args(); }
                catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is JsonException || e is ArgumentException || e is MissingMethodException || e is InvalidDataException) { continue; }
                return constructor.Invoke(arguments);
            }
            throw new InvalidDataException($"No {type.Name} can be made from {value.GetRawText()}");
        }
    }
}
