/*
 * Wraps Revit appearance assets for Dynamo. Queries read the application's appearance asset
 * library, not a document, and filter it by the string properties for base schema or category.
 * Matches are wrapped in Asset objects, and Category reads the category string back. Stored
 * category values carry a leading colon, which ByCategory prepends and Category strips. Purge
 * works separately: it deletes a document's purgeable assets between Services.TransactionEnsure
 * and TransactionClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB.Visual;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject;
using Orchid.RevitProject.Common;
using RevitServices.Persistence;
using RevitAsset = Autodesk.Revit.DB.Visual.Asset;

namespace Orchid.RevitMaterial.Visual
{
    public class Asset
    {
        /// <summary>
        /// Captured once when the class is first used, so every query reads the application that
        /// was current at that moment.
        /// </summary>
        private static readonly Autodesk.Revit.UI.UIApplication _uiapp = DocumentManager.Instance.CurrentUIApplication;
        private static readonly Autodesk.Revit.ApplicationServices.Application _app = _uiapp.Application;

        [IsVisibleInDynamoLibrary(false)]
        public RevitAsset WrappedType { get; private set; }

        internal Asset(RevitAsset wrappedType) => WrappedType = wrappedType;

        public string Category
        {
            get
            {
                // The first character of the stored category is dropped, so a stored ":X" comes
                // back as "X".
                AssetPropertyString category = WrappedType.FindByName(SchemaCommon.Category) as AssetPropertyString;
                return category.Value.Substring(1);
            }
        }

        public override string ToString()
        {
            return string.Format("Asset : {0}", Category);
        }

        [Obsolete("\"Asset.ToOrchidType\" is deprecated, please use \"Object.ToOrchidType\" instead.")]
        public static Asset ToOrchidType(RevitAsset asset)
        {
            return new Asset(asset);
        }

        [Obsolete("\"Asset.ToRevitType\" is deprecated, please use \"Object.ToRevitType\" instead.")]
        public static RevitAsset ToRevitType(Asset asset)
        {
            return asset.WrappedType;
        }

        /// <summary>
        /// Appearance assets come from the application, so results do not depend on the open
        /// document.
        /// </summary>
        internal static IEnumerable<RevitAsset> AppAssets() => _app.GetAssets(AssetType.Appearance);

        internal static IEnumerable<RevitAsset> BaseSchema(string schema)
        {
            // Groups by base schema property and keeps the groups whose value equals the schema,
            // then flattens them back into one sequence.
            return AppAssets()
                .GroupBy(x => x.FindByName(SchemaCommon.BaseSchema) as AssetPropertyString)
                .Where(x => x.Key.Value == schema)
                .SelectMany(x => x.Select(y => y));
        }

        public static string Purge([DefaultArgument("null")] Revit.Application.Document document)
        {
            // The transaction is named after the declaring type and method, here "Asset.Purge".
            string transactionName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Autodesk.Revit.DB.Document doc = RevitProject.Common.Document.InitGenericDocument(document);
            ICollection<Autodesk.Revit.DB.ElementId> purgeable = Internals.Purge.GetPurgeableAssets(doc);
            // Counted before deletion so the message reports how many ids were handed to Delete.
            int count = purgeable.Count();

            Services.TransactionEnsure(doc, transactionName);
            doc.Delete(purgeable);
            Services.TransactionClose();

            return string.Format("{0} asset(s) is deleted!", count);
        }

        [NodeCategory("Query")]
        public static Asset ByCategory(string category)
        {
            // Stored categories start with a colon, so passing "X" matches ":X". The first match
            // wins.
            RevitAsset found = AppAssets()
                .GroupBy(x => x.FindByName(SchemaCommon.Category) as AssetPropertyString)
                .Where(x => x.Key.Value == ":" + category)
                .SelectMany(x => x.Select(y => y))
                .FirstOrDefault();

            Asset asset = new Asset(found);
            if (found == null)
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }
            return asset;
        }

        [NodeCategory("Query")]
        public static object BySchema(string schema, bool @default = true)
        {
            IEnumerable<RevitAsset> assets = BaseSchema(schema);
            object result;

            // With @default set, returns only the first asset whose category starts with
            // ":Default", or null if there is none.
            if (@default)
            {
                RevitAsset defaultAsset = assets
                    .Where(x => (x.FindByName(SchemaCommon.Category) as AssetPropertyString).Value.StartsWith(":Default"))
                    .FirstOrDefault();
                result = defaultAsset != null ? new Asset(defaultAsset) : null;
            }
            else
            {
                // Otherwise yields one Asset per distinct category value, taking the first asset
                // of each group.
                result = assets
                    .GroupBy(x => (x.FindByName(SchemaCommon.Category) as AssetPropertyString).Value)
                    .Select(x => x.Select(y => y).FirstOrDefault())
                    .Select(x => new Asset(x));
            }

            // Only the default branch can leave result null, and in that case TypeNotFound is
            // thrown.
            if (result == null)
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }
            return Services.SingleOrSeveral(result);
        }
    }
}
