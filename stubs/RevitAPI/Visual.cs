// Stand-in for Revit's rendering assets: appearance assets kept in documents, and the application's asset library.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Visual
{
    public enum AssetType
    {
        Appearance
    }

    public static partial class SchemaCommon
    {
        public const string BaseSchema = "BaseSchema";

        public const string Category = "category";
    }

    public partial class AssetProperty
    {
        internal AssetProperty(string name) { Name = name; }

        public string Name { get; }
    }

    public partial class AssetPropertyString : AssetProperty
    {
        internal AssetPropertyString(string name, string value) : base(name) { Value = value; }

        public string Value { get; }
    }

    /// <summary>A rendering asset: named string properties (schema, category, ...).</summary>
    public partial class Asset
    {
        private readonly IDictionary<string, string> properties;

        internal Asset(string name, IDictionary<string, string> properties)
        {
            Name = name;
            this.properties = properties;
        }

        public string Name { get; }

        public AssetProperty FindByName(string name) => properties.TryGetValue(name, out var value) ? new AssetPropertyString(name, value) : null;
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>An appearance asset of the document; its asset's properties are the model file field AssetProperties.</summary>
    public partial class AppearanceAssetElement : Element
    {
        public Dictionary<string, string> AssetProperties { get; set; } = new Dictionary<string, string>();

        internal Visual.Asset Asset => new Visual.Asset(Name, AssetProperties);
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Visual;

    public partial class Application
    {
        /// <summary>The asset library: the appearance assets of the open documents, one for each name.</summary>
        public IList<Asset> GetAssets(AssetType assetType)
        {
            return Documents.Documents.SelectMany(x => x.Elements.Values.OfType<AppearanceAssetElement>())
                .GroupBy(x => x.Name).Select(x => x.First().Asset).ToList();
        }
    }
}
