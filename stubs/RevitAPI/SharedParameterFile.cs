// Stand-in for Revit's shared parameter file: the tab-separated text file of groups and definitions that
// Application.SharedParametersFilename names, read into groups and definitions, with new groups and definitions written into it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Autodesk.Revit.DB
{
    /// <summary>Revit's older names of parameter data types.</summary>
    public enum ParameterType
    {
        Invalid = 0,
        Text = 1,
        Integer = 2,
        Number = 3,
        Length = 4,
        Area = 5,
        Volume = 6,
        YesNo = 10
    }

    public abstract partial class Definition
    {
        public ParameterType ParameterType => Enum.TryParse(ParameterSpecs.Word(GetDataType()), true, out ParameterType type) ? type : ParameterType.Invalid;
    }

    public partial class ExternalDefinition
    {
        public Guid GUID { get; internal set; }

        /// <summary>Nothing is held open: the file is read whole and written line by line.</summary>
        public void Dispose() { }
    }

    public partial class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public ExternalDefinitionCreationOptions(string name, ParameterType parameterType) : this(name, ParameterSpecs.Of(parameterType.ToString().ToUpperInvariant())) { }

        internal string Name { get; }

        internal ForgeTypeId DataType { get; }

        public string Description { get; set; }
    }

    public partial class DefinitionFile
    {
        public string Filename { get; internal set; }
    }

    public partial class DefinitionGroups
    {
        internal DefinitionFile File { get; set; }

        public DefinitionGroup this[string name] => Groups.FirstOrDefault(x => x.Name == name);

        public DefinitionGroup Create(string name)
        {
            if (this[name] != null) throw new Autodesk.Revit.Exceptions.ArgumentException($"The group \"{name}\" already exists.");
            var group = SharedParameterFile.NewGroup(File, name);
            Groups.Add(group);
            return group;
        }
    }

    public partial class DefinitionGroup
    {
        internal string Id { get; set; }

        internal DefinitionFile File { get; set; }

        /// <summary>Nothing is held open: the file is read whole and written line by line.</summary>
        public void Dispose() { }
    }

    public partial class Definitions
    {
        internal DefinitionGroup Group { get; set; }

        public Definition this[string name] => Items.FirstOrDefault(x => x.Name == name);

        public Definition Create(ExternalDefinitionCreationOptions option)
        {
            if (this[option.Name] != null) throw new Autodesk.Revit.Exceptions.ArgumentException($"The definition \"{option.Name}\" already exists in the group \"{Group.Name}\".");
            var definition = new ExternalDefinition(option.Name, option.DataType) { GUID = Guid.NewGuid(), OwnerGroup = Group };
            SharedParameterFile.AddLine(Group.File.Filename, "PARAM", new Dictionary<string, string>
            {
                ["GUID"] = definition.GUID.ToString(),
                ["NAME"] = option.Name,
                ["DATATYPE"] = ParameterSpecs.Word(option.DataType),
                ["GROUP"] = Group.Id,
                ["VISIBLE"] = "1",
                ["DESCRIPTION"] = (option.Description ?? string.Empty).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '),
                ["USERMODIFIABLE"] = "1",
                ["HIDEWHENNOVALUE"] = "0"
            });
            Items.Add(definition);
            return definition;
        }
    }

    /// <summary>Data types by name: the SpecTypeId of that name (the file's DATATYPE words are Revit's ParameterType names), else the spec id as written.</summary>
    internal static class ParameterSpecs
    {
        // SpecTypeId's specs and those of its nested classes (SpecTypeId.String.Text).
        private static IEnumerable<PropertyInfo> Specs => typeof(SpecTypeId).GetNestedTypes().Prepend(typeof(SpecTypeId))
            .SelectMany(x => x.GetProperties(BindingFlags.Public | BindingFlags.Static)).Where(x => x.PropertyType == typeof(ForgeTypeId));

        internal static string Word(ForgeTypeId spec) => Specs.FirstOrDefault(x => x.GetValue(null).Equals(spec))?.Name.ToUpperInvariant() ?? spec?.TypeId ?? string.Empty;

        internal static ForgeTypeId Of(string word) => (ForgeTypeId)Specs.FirstOrDefault(x => string.Equals(x.Name, word, StringComparison.OrdinalIgnoreCase))?.GetValue(null) ?? new ForgeTypeId(word);

        /// <summary>How a value of the spec is stored.</summary>
        internal static StorageType StorageOf(ForgeTypeId spec)
        {
            var word = Word(spec);
            if (word.Length == 0) return StorageType.None;
            if (word is "TEXT" or "URL" or "MULTILINETEXT" || word.Contains("spec.string")) return StorageType.String;
            if (word is "INTEGER" or "YESNO" || word.Contains("spec.int") || word.Contains("spec.bool")) return StorageType.Integer;
            if (word is "MATERIAL" or "FAMILYTYPE" or "IMAGE" || word.Contains("reference")) return StorageType.ElementId;
            return StorageType.Double;
        }
    }

    /// <summary>
    /// The file: "#" comment lines; "*KIND" header lines naming the columns of the KIND lines that follow
    /// (*META, *GROUP, *PARAM); tab-separated META, GROUP and PARAM lines. Columns are read by their header names.
    /// </summary>
    internal static class SharedParameterFile
    {
        // Revit's own columns, for lines whose kind has no header in the file.
        private static readonly Dictionary<string, string[]> RevitColumns = new Dictionary<string, string[]>
        {
            ["META"] = new[] { "VERSION", "MINVERSION" },
            ["GROUP"] = new[] { "ID", "NAME" },
            ["PARAM"] = new[] { "GUID", "NAME", "DATATYPE", "DATACATEGORY", "GROUP", "VISIBLE", "DESCRIPTION", "USERMODIFIABLE", "HIDEWHENNOVALUE" }
        };

        // What an empty file gets before its first group or definition.
        private static readonly string[] Headers =
        {
            "# This is a Revit shared parameter file.",
            "# Do not edit manually.",
            "*META\tVERSION\tMINVERSION",
            "META\t2\t1",
            "*GROUP\tID\tNAME",
            "*PARAM\tGUID\tNAME\tDATATYPE\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE"
        };

        internal static DefinitionFile Read(string path)
        {
            var rows = Rows(Lines(path, out _)).ToList();
            var file = new DefinitionFile(new DefinitionGroups()) { Filename = path };
            file.Groups.File = file;
            foreach (var row in rows.Where(x => x.Kind == "GROUP"))
            {
                file.Groups.Groups.Add(Group(file, row.Fields.GetValueOrDefault("ID"), row.Fields.GetValueOrDefault("NAME")));
            }
            foreach (var row in rows.Where(x => x.Kind == "PARAM"))
            {
                var group = file.Groups.Groups.FirstOrDefault(x => x.Id == row.Fields.GetValueOrDefault("GROUP"));
                group?.Definitions.Items.Add(new ExternalDefinition(row.Fields.GetValueOrDefault("NAME"), ParameterSpecs.Of(row.Fields.GetValueOrDefault("DATATYPE")))
                {
                    GUID = Guid.TryParse(row.Fields.GetValueOrDefault("GUID"), out var guid) ? guid : Guid.Empty,
                    OwnerGroup = group
                });
            }
            return file;
        }

        internal static DefinitionGroup NewGroup(DefinitionFile file, string name)
        {
            var ids = Rows(Lines(file.Filename, out _)).Where(x => x.Kind == "GROUP").Select(x => int.TryParse(x.Fields.GetValueOrDefault("ID"), out var id) ? id : 0);
            var group = Group(file, (ids.DefaultIfEmpty(0).Max() + 1).ToString(), name);
            AddLine(file.Filename, "GROUP", new Dictionary<string, string> { ["ID"] = group.Id, ["NAME"] = name });
            return group;
        }

        /// <summary>Writes a line at the end of the section of its kind, in the columns of that section's header.</summary>
        internal static void AddLine(string path, string kind, Dictionary<string, string> fields)
        {
            var lines = Lines(path, out var encoding);
            if (!lines.Any(x => x.StartsWith("*"))) lines.InsertRange(0, Headers);
            var header = lines.FindLastIndex(x => x.Split('\t')[0] == "*" + kind);
            if (header < 0)
            {
                lines.Add(Headers.First(x => x.Split('\t')[0] == "*" + kind));
                header = lines.Count - 1;
            }
            var columns = lines[header].Split('\t').Skip(1);
            var end = lines.FindIndex(header + 1, x => x.StartsWith("*"));
            lines.Insert(end < 0 ? lines.Count : end, string.Join("\t", new[] { kind }.Concat(columns.Select(x => fields.GetValueOrDefault(x, string.Empty)))));
            File.WriteAllLines(path, lines, encoding);
        }

        private static DefinitionGroup Group(DefinitionFile file, string id, string name)
        {
            var group = new DefinitionGroup(name) { Id = id, File = file };
            group.Definitions.Group = group;
            return group;
        }

        private static List<string> Lines(string path, out Encoding encoding)
        {
            using var reader = new StreamReader(path, Encoding.UTF8, true);
            var text = reader.ReadToEnd();
            encoding = reader.CurrentEncoding;
            return text.Split('\n').Select(x => x.TrimEnd('\r')).Where(x => x.Length > 0).ToList();
        }

        private static IEnumerable<(string Kind, Dictionary<string, string> Fields)> Rows(IEnumerable<string> lines)
        {
            var columns = new Dictionary<string, string[]>(RevitColumns);
            foreach (var cells in lines.Where(x => !x.StartsWith("#")).Select(x => x.Split('\t')))
            {
                if (cells[0].StartsWith("*"))
                {
                    columns[cells[0].Substring(1)] = cells.Skip(1).ToArray();
                }
                else if (columns.TryGetValue(cells[0], out var names))
                {
                    yield return (cells[0], names.Zip(cells.Skip(1)).GroupBy(x => x.First).ToDictionary(x => x.Key, x => x.First().Second));
                }
            }
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        public string SharedParametersFilename { get; set; }

        /// <summary>Reads the shared parameter file; null when none is set or it does not exist.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !System.IO.File.Exists(SharedParametersFilename)) return null;
            return SharedParameterFile.Read(SharedParametersFilename);
        }
    }
}
