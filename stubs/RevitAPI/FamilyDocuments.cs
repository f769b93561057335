// Stand-in for Revit's family documents: new families from a template, editing a loaded family, and lookup (size) tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Family
    {
        public bool IsInPlace { get; set; }

        /// <summary>In-place families cannot be opened as family documents.</summary>
        public bool IsEditable => !IsInPlace;

        /// <summary>The family's own model file (a family document), relative to the project's model file; loading a family document sets it.</summary>
        public string FileName { get; set; }

        /// <summary>The family's lookup tables: name (the imported file's name without extension) to CSV text.</summary>
        public Dictionary<string, string> SizeTables { get; set; }
    }

    public partial class Document
    {
        /// <summary>
        /// A new family document for a family loaded in this document: the family's model file when it names one, else one made
        /// from what the document states: the family's name and category, a family type for each of its symbols with their values, and family parameters for the
        /// values its symbols (type parameters) and instances (instance parameters) carry.
        /// </summary>
        public Document EditFamily(Family loadedFamily)
        {
            // Unlike Revit, which throws when EditFamily is called while the document has an open
            // transaction, this stub opens the family at any time.
            if (loadedFamily == null || loadedFamily.Document != this) throw new Autodesk.Revit.Exceptions.ArgumentException("The family is not in this document.");
            if (!loadedFamily.IsEditable) throw new Autodesk.Revit.Exceptions.ArgumentException("The family is not editable.");
            var symbols = Elements.Values.OfType<FamilySymbol>().Where(s => s.Family == loadedFamily).ToList();
            if (!string.IsNullOrEmpty(loadedFamily.FileName))
            {
                // The family's own model file, opened afresh; its types take the lights the project's types hold.
                var opened = ModelFile.Read(Path.Combine(Path.GetDirectoryName(PathName ?? string.Empty) ?? string.Empty, loadedFamily.FileName), Application);
                opened.IsFamilyDocument = true;
                opened.PathName = string.Empty;
                opened.Title = loadedFamily.Name;
                foreach (var type in opened.FamilyManager.Types.Cast<FamilyType>())
                {
                    var symbol = symbols.FirstOrDefault(s => s.Name == type.Name);
                    if (symbol != null) type.TakeLightOf(symbol);
                }
                Application?.Documents.Documents.Add(opened);
                return opened;
            }
            var family = new Document
            {
                Application = Application,
                IsFamilyDocument = true,
                Title = loadedFamily.Name,
                PathName = string.Empty,
                DisplayUnitSystem = DisplayUnitSystem
            };
            family.Add(family.OwnerFamily = new Family { Name = loadedFamily.Name, FamilyCategory = loadedFamily.FamilyCategory });

            var instances = Elements.Values.OfType<FamilyInstance>().Where(i => symbols.Contains(i.Symbol)).ToList();
            var parameters = symbols.SelectMany(s => s.ParameterTable.Values.Select(p => (p, instance: false)))
                .Concat(instances.SelectMany(i => i.ParameterTable.Values.Select(p => (p, instance: true))))
                .GroupBy(x => x.p.Name).Select(g => g.First());
            foreach (var (p, instance) in parameters) family.Add(new FamilyParameter { Name = p.Name, StorageType = p.StorageType, IsInstance = instance });
            foreach (var symbol in symbols)
            {
                var type = new FamilyType { Name = symbol.Name };
                family.Add(type);
                foreach (var p in symbol.ParameterTable.Values) type.SetParameter(p.Name, p.StorageType, p.Value);
                type.TakeLightOf(symbol);
            }
            Application?.Documents.Documents.Add(family);
            return family;
        }

        public void Dispose() => Application?.Documents.Documents.Remove(this);
    }

    public partial class FamilyTypeSet
    {
        public int Size => types.Count;

        public FamilyTypeSetIterator ForwardIterator() => new FamilyTypeSetIterator(types);
    }

    /// <summary>Walks a copy of the set's types, so that types may be added and deleted meanwhile.</summary>
    public partial class FamilyTypeSetIterator
    {
        private readonly List<FamilyType> types;
        private int index = -1;

        internal FamilyTypeSetIterator(IEnumerable<FamilyType> types) { this.types = types.ToList(); }

        public object Current => index >= 0 && index < types.Count ? types[index] : null;

        public bool MoveNext() => ++index < types.Count;

        public void Reset() => index = -1;
    }

    public partial class FamilySizeTableErrorInfo
    {
        public FamilySizeTableErrorType FamilySizeTableErrorType { get; internal set; } = FamilySizeTableErrorType.Undefined;
    }

    public enum FamilySizeTableErrorType { Undefined, FileNotFound }

    /// <summary>A family's lookup tables, kept on the family element.</summary>
    public partial class FamilySizeTableManager
    {
        private readonly Family family;

        private FamilySizeTableManager(Family family) { this.family = family; }

        public static bool CreateFamilySizeTableManager(Document document, ElementId familyId)
        {
            var family = document.GetElement(familyId) as Family ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a family of the document.");
            family.SizeTables ??= new Dictionary<string, string>();
            return true;
        }

        /// <summary>The family's manager, or null until one is created.</summary>
        public static FamilySizeTableManager GetFamilySizeTableManager(Document document, ElementId familyId) =>
            document.GetElement(familyId) is Family { SizeTables: not null } family ? new FamilySizeTableManager(family) : null;

        /// <summary>Adds or replaces the table named after the CSV file; false when there is no such file.</summary>
        public bool ImportSizeTable(Document document, string filePath, FamilySizeTableErrorInfo errorInfo)
        {
            if (!File.Exists(filePath))
            {
                errorInfo.FamilySizeTableErrorType = FamilySizeTableErrorType.FileNotFound;
                return false;
            }
            // Any text is kept as the table here. Revit parses the CSV and reports malformed
            // headers and values through the error info; this stub reports only a missing file.
            family.SizeTables[Path.GetFileNameWithoutExtension(filePath)] = File.ReadAllText(filePath);
            return true;
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using System.Linq;
    using Autodesk.Revit.DB;

    public partial class Application
    {
        /// <summary>A new, unsaved family document made from a template model file (its OwnerFamily gives the category).</summary>
        public Document NewFamilyDocument(string templateFileName)
        {
            var document = ModelFile.Read(templateFileName, this);
            document.IsFamilyDocument = true;
            document.PathName = string.Empty;
            document.Title = $"Family{Documents.Documents.Count(x => x.IsFamilyDocument && string.IsNullOrEmpty(x.PathName)) + 1}";
            if (document.OwnerFamily == null) document.Add(document.OwnerFamily = new Family());
            document.OwnerFamily.Name = document.Title;
            Documents.Documents.Add(document);
            return document;
        }
    }
}
