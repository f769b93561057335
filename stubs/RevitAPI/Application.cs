// Stand-in for Revit's Application and LanguageType: the running Revit session.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>Revit's user-interface languages.</summary>
    public enum LanguageType
    {
        Unknown = -1,
        English_USA = 0,
        German,
        Spanish,
        French,
        Italian,
        Dutch,
        Chinese_Simplified,
        Chinese_Traditional,
        Japanese,
        Korean,
        Russian,
        Czech,
        Polish,
        Hungarian,
        Brazilian_Portuguese,
        English_GB
    }

    /// <summary>The Revit session: its version (this assembly's), user and language, and the documents it opens.</summary>
    public partial class Application
    {
        private static readonly Assembly Api = typeof(Application).Assembly;

        public string VersionNumber => Api.GetName().Version.Major.ToString(CultureInfo.InvariantCulture);

        public string SubVersionNumber => $"{Api.GetName().Version.Major}.{Api.GetName().Version.Minor}";

        public string VersionBuild => Api.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;

        public string Username { get; set; } = Environment.UserName;

        /// <summary>The UI language: the one of the machine's UI culture, English (USA) where Revit has none.</summary>
        public LanguageType Language
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                if (culture.Name == "en-GB") return LanguageType.English_GB;
                if (culture.Name == "pt-BR") return LanguageType.Brazilian_Portuguese;
                var name = culture.IsNeutralCulture || culture.Parent == CultureInfo.InvariantCulture ? culture.EnglishName : culture.Parent.EnglishName;
                return Enum.TryParse(name, true, out LanguageType language) && language != LanguageType.Unknown ? language : LanguageType.English_USA;
            }
        }

        /// <summary>Opens a model file (see <see cref="Autodesk.Revit.DB.ModelFile"/>), or gives the document already open from it.</summary>
        public Autodesk.Revit.DB.Document OpenDocumentFile(string fileName)
        {
            var open = Documents.Documents.FirstOrDefault(x => x.PathName == System.IO.Path.GetFullPath(fileName));
            if (open != null) return open;
            var document = Autodesk.Revit.DB.ModelFile.Read(fileName, this);
            Documents.Documents.Add(document);
            return document;
        }
    }
}
