using Autodesk.Revit.DB;
using Orchid.RevitMaterial.Visual;

namespace Orchid.Internals
{
    /// <summary>
    /// The appearance asset helpers of the older appearance asset nodes.
    /// </summary>
    internal static class MaterialServices
    {
        /// <summary>The appearance asset element given by its name or as an element.</summary>
        internal static AppearanceAssetElement AssetCheck(object item)
        {
            return RevitMaterial.MaterialServices.AppearanceCheck(item);
        }

        /// <summary>The id of the appearance asset element given by its name or as an element.</summary>
        internal static ElementId AssetIdCheck(object item)
        {
            return RevitMaterial.MaterialServices.AppearanceIdCheck(item);
        }

        /// <summary>Brings the library's default asset of a schema into the document as a new appearance asset of that name; gives its id.</summary>
        internal static int AppearanceAssetTransfer(Document document, string schema, string name)
        {
            var asset = (Asset)Asset.BySchema(schema, true);
            var element = AppearanceAssetElement.Create(document, name, asset.WrappedType);
            return element.Id.IntegerValue;
        }
    }
}
