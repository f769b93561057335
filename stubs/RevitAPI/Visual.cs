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

        public string Value { get; set; }
    }

    /// <summary>Named properties, in the model file's order.</summary>
    public partial class AssetProperties
    {
        internal List<AssetProperty> Properties = new List<AssetProperty>();

        public AssetProperty FindByName(string name) => Properties.FirstOrDefault(x => x.Name == name);
    }

    /// <summary>A rendering asset: its named properties (schema, category, colours, numbers, ...).</summary>
    public partial class Asset : AssetProperties
    {
        internal Asset(string name, IDictionary<string, object> properties)
        {
            Name = name;
            Properties = properties.Select(x => AssetProperty.FromModel(x.Key, x.Value)).ToList();
        }

        public string Name { get; }
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>An appearance asset of the document; its asset's properties are the model file field AssetProperties.</summary>
    public partial class AppearanceAssetElement : Element
    {
        public Dictionary<string, object> AssetProperties { get; set; } = new Dictionary<string, object>();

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
