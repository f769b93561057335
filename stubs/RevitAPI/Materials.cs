// Stand-in for Revit's materials and rendering assets: materials with their appearance, physical and thermal assets,
// property set elements, the material quantities the model file states for an element (MaterialQuantities), the kinds
// of asset properties with their connected (texture) assets, appearance asset elements and the edit scope that changes them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Autodesk.Revit.DB.Visual
{
    public static partial class SchemaCommon
    {
        public const string Description = "description";

        public const string Keyword = "keyword";
    }

    /// <summary>Property names of the generic appearance schema.</summary>
    public static partial class Generic
    {
        public static string GenericDiffuse => "generic_diffuse";
        public static string GenericDiffuseImageFade => "generic_diffuse_image_fade";
        public static string GenericGlossiness => "generic_glossiness";
        public static string GenericIsMetal => "generic_is_metal";
        public static string GenericReflectivityAt0deg => "generic_reflectivity_at_0deg";
        public static string GenericReflectivityAt90deg => "generic_reflectivity_at_90deg";
        public static string GenericTransparency => "generic_transparency";
        public static string GenericTransparencyImageFade => "generic_transparency_image_fade";
        public static string GenericRefractionTranslucencyWeight => "generic_refraction_translucency_weight";
        public static string GenericRefractionIndex => "generic_refraction_index";
        public static string GenericCutoutOpacity => "generic_cutout_opacity";
        public static string GenericSelfIllumFilterMap => "generic_self_illum_filter_map";
        public static string GenericSelfIllumLuminance => "generic_self_illum_luminance";
        public static string GenericSelfIllumColorTemperature => "generic_self_illum_color_temperature";
        public static string GenericBumpMap => "generic_bump_map";
        public static string GenericBumpAmount => "generic_bump_amount";
    }

    /// <summary>Property names of the bitmap texture schema.</summary>
    public static partial class UnifiedBitmap
    {
        public static string UnifiedbitmapBitmap => "unifiedbitmap_Bitmap";
    }

    public partial class AssetProperties
    {
        public int Size => Properties.Count;

        public AssetProperty Get(int index) => Properties[index];
    }

    public partial class Asset
    {
        /// <summary>
        /// The texture schemas a property can connect, with the properties a new one has: Revit's schema library
        /// needs Revit; a bitmap has its file, the procedural textures have no properties here.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, object>> Schemas = new Dictionary<string, Dictionary<string, object>>
        {
            ["UnifiedBitmapSchema"] = new Dictionary<string, object> { [UnifiedBitmap.UnifiedbitmapBitmap] = string.Empty },
            ["CheckerSchema"] = new Dictionary<string, object>(),
            ["GradientSchema"] = new Dictionary<string, object>(),
            ["MarbleSchema"] = new Dictionary<string, object>(),
            ["NoiseSchema"] = new Dictionary<string, object>(),
            ["SpeckleSchema"] = new Dictionary<string, object>(),
            ["TilesSchema"] = new Dictionary<string, object>(),
            ["WavesSchema"] = new Dictionary<string, object>(),
            ["WoodSchema"] = new Dictionary<string, object>()
        };

        internal static Asset OfSchema(string schemaId)
        {
            if (schemaId == null || !Schemas.TryGetValue(schemaId, out var properties))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"\"{schemaId}\" is not the id of a schema that can be connected.");
            return new Asset(schemaId, new Dictionary<string, object>(properties) { [SchemaCommon.BaseSchema] = schemaId });
        }

        /// <summary>The properties as the model file holds them.</summary>
        internal Dictionary<string, object> ToModel() => Properties.ToDictionary(x => x.Name, x => x.ToModel());
    }

    public partial class AssetProperty
    {
        private Asset connected;

        public Asset GetSingleConnectedAsset() => connected;

        public void AddConnectedAsset(string schemaId) => connected = Asset.OfSchema(schemaId);

        public void RemoveConnectedAsset() => connected = null;

        internal virtual object ModelValue => null;

        /// <summary>A property from its model form: text, number, true/false, [r, g, b, a], or {"Value": .., "Connected": {..}} for one with a texture.</summary>
        internal static AssetProperty FromModel(string name, object value)
        {
            value = Plain(value);
            if (value is Dictionary<string, object> map && map.ContainsKey("Value"))
            {
                var property = FromModel(name, map["Value"]);
                if (map.TryGetValue("Connected", out var c) && c is Dictionary<string, object> asset)
                    property.connected = new Asset(asset.TryGetValue(SchemaCommon.BaseSchema, out var schema) ? schema as string : name, asset);
                return property;
            }
            return value switch
            {
                string text => new AssetPropertyString(name, text),
                bool flag => new AssetPropertyBoolean(name, flag),
                double number => new AssetPropertyDouble(name, number),
                int number => new AssetPropertyDouble(name, number),
                long number => new AssetPropertyDouble(name, number),
                double[] values => new AssetPropertyDoubleArray4d(name, values),
                _ => new AssetProperty(name)
            };
        }

        internal object ToModel() => connected == null ? ModelValue : new Dictionary<string, object> { ["Value"] = ModelValue, ["Connected"] = connected.ToModel() };

        // The model file's JSON values as plain values.
        private static object Plain(object value)
        {
            if (value is not JsonElement json) return value;
            return json.ValueKind switch
            {
                JsonValueKind.String => json.GetString(),
                JsonValueKind.Number => json.GetDouble(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                JsonValueKind.Array => json.EnumerateArray().Select(x => x.GetDouble()).ToArray(),
                JsonValueKind.Object => json.EnumerateObject().ToDictionary(x => x.Name, x => Plain(x.Value)),
                _ => null
            };
        }
    }

    public partial class AssetPropertyString
    {
        internal override object ModelValue => Value;

        public bool IsValidValue(string value) => value != null;
    }

    public partial class AssetPropertyDouble : AssetProperty
    {
        internal AssetPropertyDouble(string name, double value) : base(name) { Value = value; }

        public double Value { get; set; }

        internal override object ModelValue => Value;
    }

    public partial class AssetPropertyBoolean : AssetProperty
    {
        internal AssetPropertyBoolean(string name, bool value) : base(name) { Value = value; }

        public bool Value { get; set; }

        internal override object ModelValue => Value;
    }

    /// <summary>A colour as red, green, blue and alpha from 0 to 1.</summary>
    public partial class AssetPropertyDoubleArray4d : AssetProperty
    {
        internal AssetPropertyDoubleArray4d(string name, double[] values) : base(name) { Values = values; }

        internal double[] Values { get; private set; }

        internal override object ModelValue => Values;

        public void SetValueAsColor(Color color) => Values = new[] { color.Red / 255.0, color.Green / 255.0, color.Blue / 255.0, 1.0 };

        public Color GetValueAsColor() => new Color((byte)Math.Round(Values[0] * 255), (byte)Math.Round(Values[1] * 255), (byte)Math.Round(Values[2] * 255));
    }
}

namespace Autodesk.Revit.DB
{
    using Autodesk.Revit.DB.Visual;

    public enum MaterialAspect { Appearance, Structural, Thermal }

    public partial class Material
    {
        public string MaterialCategory { get; set; }

        public string MaterialClass { get; set; }

        public ElementId StructuralAssetId { get; set; } = ElementId.InvalidElementId;

        public ElementId ThermalAssetId { get; set; } = ElementId.InvalidElementId;

        /// <summary>A new material of that name; the name must not be in use.</summary>
        public static ElementId Create(Document document, string name)
        {
            if (string.IsNullOrWhiteSpace(name) || document.Elements.Values.OfType<Material>().Any(x => x.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{name}\" is empty or already in use.");
            var material = new Material { Name = name };
            document.Add(material);
            return material.Id;
        }

        /// <summary>A copy of the material under a new name, sharing its assets.</summary>
        public Material Duplicate(string name)
        {
            var copy = Document.GetElement(Create(Document, name)) as Material;
            copy.MaterialCategory = MaterialCategory;
            copy.MaterialClass = MaterialClass;
            copy.AppearanceAssetId = AppearanceAssetId;
            copy.StructuralAssetId = StructuralAssetId;
            copy.ThermalAssetId = ThermalAssetId;
            return copy;
        }

        public void SetMaterialAspectByPropertySet(MaterialAspect aspect, ElementId propertySetId)
        {
            var set = Document.GetElement(propertySetId) as PropertySetElement ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a property set element.");
            if (aspect == MaterialAspect.Structural && set.StructuralAsset != null) StructuralAssetId = propertySetId;
            else if (aspect == MaterialAspect.Thermal && set.ThermalAsset != null) ThermalAssetId = propertySetId;
            else throw new Autodesk.Revit.Exceptions.ArgumentException($"The property set has no {aspect} asset.");
        }
    }

    /// <summary>A physical (structural) asset: its name and density in kg/ft³.</summary>
    public partial class StructuralAsset
    {
        internal StructuralAsset() { }

        public string Name { get; set; }

        public double Density { get; set; }
    }

    /// <summary>A thermal asset: its name and density in kg/ft³.</summary>
    public partial class ThermalAsset
    {
        internal ThermalAsset() { }

        public string Name { get; set; }

        public double Density { get; set; }
    }

    /// <summary>Holds a physical or a thermal asset; a physical one has the analysis type parameter, as in Revit.</summary>
    public partial class PropertySetElement : Element
    {
        private StructuralAsset structuralAsset;

        public StructuralAsset StructuralAsset
        {
            get => structuralAsset;
            set
            {
                structuralAsset = value;
                if (value != null) SetParameter(BuiltInParameter.PROPERTY_SET_ANALYSIS_TYPE_PARAM.ToString(), StorageType.Integer, 0);
            }
        }

        public ThermalAsset ThermalAsset { get; set; }

        public static PropertySetElement Create(Document document, StructuralAsset structuralAsset) => Create(document, structuralAsset.Name, new PropertySetElement { StructuralAsset = structuralAsset });

        public static PropertySetElement Create(Document document, ThermalAsset thermalAsset) => Create(document, thermalAsset.Name, new PropertySetElement { ThermalAsset = thermalAsset });

        private static PropertySetElement Create(Document document, string name, PropertySetElement element)
        {
            if (document.Elements.Values.OfType<PropertySetElement>().Any(x => x.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{name}\" is already in use.");
            element.Name = name;
            document.Add(element);
            return element;
        }

        public StructuralAsset GetStructuralAsset() => StructuralAsset;

        public ThermalAsset GetThermalAsset() => ThermalAsset;
    }

    /// <summary>How much of a material an element holds, as the model file states it (area in ft², volume in ft³); painted or not.</summary>
    public partial class MaterialQuantity
    {
        internal MaterialQuantity() { }

        public ElementId MaterialId { get; set; }

        public double Area { get; set; }

        public double Volume { get; set; }

        public bool Paint { get; set; }
    }

    public partial class Element
    {
        /// <summary>
        /// In this stub, material quantities are only the entries stored in this list, unlike
        /// Revit, which works them out from the element's geometry. GetMaterialIds, GetMaterialArea
        /// and GetMaterialVolume below only filter and sum these entries, so an element with no
        /// entries gives no materials and zero area and volume.
        /// </summary>
        public List<MaterialQuantity> MaterialQuantities { get; set; } = new List<MaterialQuantity>();

        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials) =>
            MaterialQuantities.Where(x => x.Paint == returnPaintMaterials).Select(x => x.MaterialId).Distinct().ToList();

        public double GetMaterialArea(ElementId materialId, bool usePaintMaterial) =>
            MaterialQuantities.Where(x => x.MaterialId == materialId && x.Paint == usePaintMaterial).Sum(x => x.Area);

        public double GetMaterialVolume(ElementId materialId) =>
            MaterialQuantities.Where(x => x.MaterialId == materialId && !x.Paint).Sum(x => x.Volume);
    }

    public partial class AppearanceAssetElement
    {
        /// <summary>A new appearance asset element holding a copy of the asset; the name must not be in use.</summary>
        public static AppearanceAssetElement Create(Document document, string name, Asset asset)
        {
            if (string.IsNullOrWhiteSpace(name) || document.Elements.Values.OfType<AppearanceAssetElement>().Any(x => x.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{name}\" is empty or already in use.");
            var element = new AppearanceAssetElement { Name = name, AssetProperties = asset.ToModel() };
            document.Add(element);
            return element;
        }

        public AppearanceAssetElement Duplicate(string name) => Create(Document, name, Asset);

        public Asset GetRenderingAsset() => Asset;

        public void SetRenderingAsset(Asset asset) => AssetProperties = asset.ToModel();
    }

    /// <summary>Edits an appearance asset element's asset: Start gives an editable copy, Commit writes it back.</summary>
    public partial class AppearanceAssetEditScope : IDisposable
    {
        private readonly Document document;
        private AppearanceAssetElement element;
        private Asset editing;

        public AppearanceAssetEditScope(Document document) { this.document = document; }

        public Asset Start(ElementId assetElemId)
        {
            element = document.GetElement(assetElemId) as AppearanceAssetElement ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not an appearance asset element.");
            return editing = element.GetRenderingAsset();
        }

        public void Commit(bool updateAssetElement)
        {
            if (editing == null) throw new InvalidOperationException("The edit scope was not started.");
            element.SetRenderingAsset(editing);
            editing = null;
        }

        public void Dispose() => editing = null;
    }
}

namespace Autodesk.Revit.UI.Events
{
    public partial class DialogBoxShowingEventArgs : EventArgs
    {
        /// <summary>The result the dialog box gives, as if the user had pressed that button.</summary>
        public bool OverrideResult(int resultCode)
        {
            ResultCode = resultCode;
            return true;
        }

        internal int ResultCode { get; private set; }
    }
}
