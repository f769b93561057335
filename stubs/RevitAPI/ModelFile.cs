// Stand-in for Revit's project file: a JSON model file read into a Document by one generic loader.
// Document fields first, then "Elements": each object's "Class" names the element type, every other key
// sets the same-named property (numbers, strings, booleans, enum names, an Id for an ElementId or an
// element, [x, y, z] for an XYZ or a point Location, [[x, y, z], [x, y, z]] for a Line, a list for an array, a name for a type built from an enum such as Category), and
// "Parameters" holds values by built-in parameter name or parameter name ({"Id": n} for an element id). Values are in internal units.
// A list is a JSON array of its items; a record (such as a Workset) is an object of its properties.
// Document.Save/SaveAs write the same format back (Write), so a saved model opens again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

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
                    if (p.Value.ValueKind == JsonValueKind.Object && p.Value.TryGetProperty("Id", out var valueId)) element.SetParameter(p.Name, StorageType.ElementId, new ElementId(valueId.GetInt64()));
                    else if (p.Value.ValueKind == JsonValueKind.String) element.SetParameter(p.Name, StorageType.String, p.Value.GetString());
                    else if (p.Value.GetRawText().Contains('.')) element.SetParameter(p.Name, StorageType.Double, p.Value.GetDouble());
                    else element.SetParameter(p.Name, StorageType.Integer, p.Value.GetInt32());
                }
            }

            // Document fields last, so that they can point at elements (ActiveView).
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
            if (value.ValueKind == JsonValueKind.Array && ItemType(type) is Type itemType)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in value.EnumerateArray()) list.Add(Value(itemType, item, document));
                return list;
            }
            if (value.ValueKind == JsonValueKind.Array && type.IsArray)
            {
                var items = value.EnumerateArray().Select(x => Value(type.GetElementType(), x, document)).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (value.ValueKind == JsonValueKind.Array) return Construct(type, value, document);
            if (value.ValueKind == JsonValueKind.Object && IsRecord(type))
            {
                var record = Activator.CreateInstance(type, true);
                Set(record, value, document);
                return record;
            }
            if (value.ValueKind is JsonValueKind.String or JsonValueKind.Number && Built(type) is ConstructorInfo ctor)
            {
                var parameterType = ctor.GetParameters()[0].ParameterType;
                var argument = parameterType.IsEnum ? Enum.Parse(parameterType, value.GetString()) : value.Deserialize(parameterType);
                return ctor.Invoke(new[] { argument });
            }
            return value.Deserialize(type);
        }

        /// <summary>Writes a document as a model file: its fields, then its elements with their properties and parameters.</summary>
        public static void Write(Document document, string path)
        {
            var root = Node(document, typeof(Document), "Title", "PathName");
            root["Elements"] = new JsonArray(document.Elements.Values.Select(element =>
            {
                var item = new JsonObject { ["Class"] = element.GetType().FullName.Substring("Autodesk.Revit.DB.".Length), ["Id"] = element.Id.Value };
                foreach (var (name, value) in Node(element, element.GetType(), "Id")) item[name] = value?.DeepClone();
                if (element.ParameterTable.Count > 0)
                {
                    item["Parameters"] = new JsonObject(element.ParameterTable.Values.Where(x => x.Value != null)
                        .Select(x => KeyValuePair.Create(x.Name, ParameterNode(x.Value))));
                }
                return (JsonNode)item;
            }).ToArray());
            File.WriteAllText(path, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        // The properties the loader can set: public, with a public setter.
        private static JsonObject Node(object source, Type type, params string[] skip)
        {
            var node = new JsonObject();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetSetMethod() != null && p.GetGetMethod() != null && p.GetIndexParameters().Length == 0 && !skip.Contains(p.Name)))
            {
                var value = ValueNode(property.PropertyType, property.GetValue(source));
                if (value != null) node[property.Name] = value;
            }
            return node;
        }

        // The reverse of Value: null for what the loader could not read back.
        private static JsonNode ValueNode(Type type, object value)
        {
            if (value == null) return null;
            if (value is ElementId id) return id.Value;
            if (value is Element element) return element.Id?.Value;
            if (type.IsEnum) return value.ToString();
            if (type.IsPrimitive || type == typeof(string) || type == typeof(Guid) || typeof(IDictionary).IsAssignableFrom(type)) return JsonSerializer.SerializeToNode(value, type);
            if ((ItemType(type) ?? type.GetElementType()) is Type itemType) return new JsonArray(((IEnumerable)value).Cast<object>().Select(x => ValueNode(itemType, x)).ToArray());
            if (Built(type) is ConstructorInfo ctor) return ValueNode(ctor.GetParameters()[0].ParameterType, Argument(type, ctor.GetParameters()[0], value));
            type = value.GetType();
            // As Construct reads it: the constructor's arguments ([x, y, z], [[x, y, z], [x, y, z]]), or the one argument when that is an array.
            var made = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(c => c.GetParameters().Length > 0 && c.GetParameters().All(p => Property(type, p) != null)).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (made != null)
            {
                var parameters = made.GetParameters().ToList();
                while (parameters.Count > 1 && parameters[^1].IsOptional && Equals(parameters[^1].DefaultValue, Argument(type, parameters[^1], value))) parameters.RemoveAt(parameters.Count - 1);
                var values = parameters.Select(p => Argument(type, p, value)).ToList();
                var arguments = parameters.Select((p, i) => ValueNode(p.ParameterType, values[i])).ToList();
                // A null argument reads back as null (a connector in no system); any other must be written.
                if (arguments.Count > 1 && arguments.Select((x, i) => x != null || values[i] == null).All(x => x)) return new JsonArray(arguments.ToArray());
                if (arguments.Count == 1 && arguments[0] is JsonArray) return arguments[0];
                // The first of several arguments, the others left at their defaults: [id] for a connector in no system.
                if (arguments.Count == 1 && arguments[0] != null && made.GetParameters().Length > 1) return new JsonArray(arguments[0]);
            }
            return IsRecord(type) ? Node(value, type) : null;
        }

        private static JsonNode ParameterNode(object value)
        {
            if (value is ElementId id) return new JsonObject { ["Id"] = id.Value };
            if (value is not double d) return ValueNode(value.GetType(), value);
            // A number with a decimal point, so that it reads back as a double.
            var text = d.ToString("R", CultureInfo.InvariantCulture);
            if (!text.Contains('.')) text = text.Contains('E') ? text.Replace("E", ".0E") : text + ".0";
            return JsonNode.Parse(text);
        }

        // The property that gives back a constructor argument: the one of the same name.
        private static object Argument(Type type, ParameterInfo parameter, object value) => Property(type, parameter).GetValue(value);

        private static PropertyInfo Property(Type type, ParameterInfo parameter) =>
            type.GetProperty(parameter.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);

        private static Type ItemType(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;

        // A type built from one enum, string or number (Category from a BuiltInCategory, ForgeTypeId, WorksetId).
        private static ConstructorInfo Built(Type type) => type.IsPrimitive || type == typeof(string) || type == typeof(Guid) ? null : type.GetConstructors()
            .FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType is var p && (p.IsEnum || p == typeof(string) || p == typeof(int) || p == typeof(long))
                && type.GetProperty(c.GetParameters()[0].Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null);

        // A stand-in record such as a Workset: made by its parameterless constructor, then its properties set.
        private static bool IsRecord(Type type) => type.Assembly == typeof(ModelFile).Assembly && !type.IsAbstract && type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes) != null;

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
