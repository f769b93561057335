/*
 * Dynamo nodes that list, create, duplicate, edit and read Revit appearance asset elements. Each
 * node resolves the Revit document or the element through helpers. Nodes that write open a
 * transaction through the Dynamo TransactionManager, make the change, force-close the transaction
 * and return the element wrapped for Dynamo. Property edits go through an AppearanceAssetEditScope
 * that is started on the element id and committed before the transaction closes. Asset properties
 * are read through two internal helpers that choose, by Revit version, between indexer access and
 * named lookup methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Dynamo.Graph.Nodes;
using DSCore;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using Revit.Elements;
using RevitServices.Transactions;
using static Orchid.Internals.Services;

namespace Orchid.RevitMaterial
{
    public class AppearanceAsset
    {
        /// <summary>
        /// Every node except Duplicate overwrites this shared static field before using it, so it
        /// holds the document that the most recent such call resolved.
        /// </summary>
        private static Autodesk.Revit.DB.Document _document;
        /// <summary>
        /// The private constructor means the class is never instantiated and every member is used
        /// statically.
        /// </summary>
        private AppearanceAsset() { }

        /// <summary>
        /// Returns the property at position i. Before 2019 it reads the int indexer Item of
        /// AssetProperties, and from 2019 on it invokes Get. Both members are found by reflection
        /// at run time rather than bound directly.
        /// </summary>
        internal static AssetProperty GetAssetProperty(Asset asset, int i)
        {
            if (RevitVersion < 2019)
            {
                var property = typeof(AssetProperties).GetProperty("Item", new Type[] { typeof(int) });
                return (AssetProperty)property.GetValue(asset, new object[] { i });
            }
            else
            {
                var method = typeof(AssetProperties).GetMethod("Get");
                return (AssetProperty)method.Invoke(asset, new object[] { i });
            }
        }
        /// <summary>
        /// This is the by-name counterpart of the helper above. The cutoff here is 2018.1 instead
        /// of 2019, and the newer path invokes FindByName.
        /// </summary>
        internal static AssetProperty GetAssetProperty(Asset asset, string s)
        {
            if (RevitVersion < 2018.1)
            {
                var property = typeof(AssetProperties).GetProperty("Item", new Type[] { typeof(string) });
                return (AssetProperty)property.GetValue(asset, new object[] { s });
            }
            else
            {
                var method = typeof(AssetProperties).GetMethod("FindByName");
                return (AssetProperty)method.Invoke(asset, new object[] { s });
            }
        }

        [NodeCategory("Query")]
        public static IEnumerable All()
        {
            // The result is a deferred LINQ query, so the collector runs only when Dynamo
            // enumerates it, and each element found is converted to its Dynamo wrapper.
            _document = Orchid.RevitProject.Common.Document.Current.ToRevitType();

            return new FilteredElementCollector(_document)
                .WherePasses(new ElementClassFilter(typeof(AppearanceAssetElement)))
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x));
        }

        [NodeCategory("Actions")]
        public static object Duplicate(object appearanceAsset, [DefaultArgument("null")] string name)
        {
            // AssetCheck turns the Dynamo input into the Revit element. When name is null, the
            // copy takes the source element's name.
            var appearanceAssetElement = Orchid.Internals.MaterialServices.AssetCheck(appearanceAsset);

            name = name ?? appearanceAssetElement.Name;

            object newAssetAppearance = null;

            TransactionManager.Instance.EnsureInTransaction(appearanceAssetElement.Document);
            // Any exception from Duplicate or from the conversion is swallowed, so the node
            // returns null in that case. The transaction is still closed afterwards.
            try
            {
                var duplicatedElem = appearanceAssetElement.Duplicate(name);
                newAssetAppearance = Orchid.Internals.Convert.ToDynamoType(duplicatedElem);
            }
            catch (Exception)
            {
            }
            TransactionManager.Instance.ForceCloseTransaction();
            return newAssetAppearance;
        }

        [NodeCategory("Create")]
        public static object Create(string name, string schema, bool uniqueName = true)
        {
            _document = Orchid.RevitProject.Common.Document.Current.ToRevitType();
            string assetName = null;
            // With uniqueName true, "Brick" becomes "Brick (appearance)". With false, the name is
            // used exactly as given.
            if (uniqueName)
            {
                assetName = $"{name} (appearance)";
            }
            else
            {
                assetName = name;
            }
            TransactionManager.Instance.EnsureInTransaction(_document);

            // If an asset with exactly this name already exists, that asset is returned unchanged
            // and schema is ignored.
            AppearanceAssetElement appAsset = new FilteredElementCollector(_document)
                .WherePasses(new ElementClassFilter(typeof(AppearanceAssetElement)))
                .Cast<AppearanceAssetElement>()
                .Where(x => x.Name == assetName)
                .FirstOrDefault();

            if (appAsset == null)
            {
                // AppearanceAssetTransfer creates the asset from the schema and returns an integer
                // id, which is wrapped in an ElementId to fetch the new element.
                var id = Orchid.Internals.MaterialServices.AppearanceAssetTransfer(_document, schema, assetName);
                appAsset = _document.GetElement(new ElementId(id)) as AppearanceAssetElement;
            }
            TransactionManager.Instance.ForceCloseTransaction();
            return Orchid.Internals.Convert.ToDynamoType(appAsset);
        }

        [NodeCategory("Actions")]
        public static object SetInformation(
             object appearanceAsset,
            [DefaultArgument("null")]string description,
            [DefaultArgument("null")]string keywords
            )
        {
            _document = Orchid.RevitProject.Common.Document.Current.ToRevitType();
            var elementId = Orchid.Internals.MaterialServices.AssetIdCheck(appearanceAsset);
            var appAsset = (_document.GetElement(elementId) as AppearanceAssetElement);
            TransactionManager.Instance.EnsureInTransaction(_document);

            // Start yields an editable asset. Changes become visible only after Commit, and the
            // using block disposes the scope.
            using (var changeAssetPropertyScope = new AppearanceAssetEditScope(_document))
            {
                var editableAppearanceAsset = changeAssetPropertyScope.Start(appAsset.Id);

                // Each null argument leaves its property untouched, so one property can be set
                // without the other.
                if (description != null)
                {
                    // The property name is the singular "keyword" even though the parameter is
                    // keywords. If the lookup or the cast yields null, the assignment throws
                    // inside the try and is reported as VersionNotSupported.
                    var prop = GetAssetProperty(editableAppearanceAsset, "description") as AssetPropertyString;
                    try
                    {
                        prop.Value = description;
                    }
                    catch (Exception)
                    {
                        throw new Exception(OrchidBase.VersionNotSupported);
                    }
                }

                if (keywords != null)
                {
                    var prop = GetAssetProperty(editableAppearanceAsset, "keyword") as AssetPropertyString;
                    try
                    {
                        prop.Value = keywords;
                    }
                    catch (Exception)
                    {
                        throw new Exception(OrchidBase.VersionNotSupported);
                    }
                }
                // The commit has to happen inside the open transaction, before
                // ForceCloseTransaction runs.
                changeAssetPropertyScope.Commit(true);
            }

            TransactionManager.Instance.ForceCloseTransaction();
            return Orchid.Internals.Convert.ToDynamoType(appAsset);
        }

        [NodeCategory("Actions")]
        public static object SetGeneric(
             object appearanceAsset,
            DSCore.Color color
            )
        {
            _document = Orchid.RevitProject.Common.Document.Current.ToRevitType();
            var elementId = Orchid.Internals.MaterialServices.AssetIdCheck(appearanceAsset);
            var appAsset = (_document.GetElement(elementId) as AppearanceAssetElement);

            TransactionManager.Instance.EnsureInTransaction(_document);

            using (var changeAssetPropertyScope = new AppearanceAssetEditScope(_document))
            {
                var editableAppearanceAsset = changeAssetPropertyScope.Start(appAsset.Id);
                if (color != null)
                {
                    // The enum member's name is used as the property name. ColorCheck converts the
                    // Dynamo color into the form SetValueAsColor accepts.
                    var prop = GetAssetProperty(editableAppearanceAsset, Generic.GenericDiffuse.ToString()) as AssetPropertyDoubleArray4d;

                    try
                    {
                        prop.SetValueAsColor(MaterialServices.ColorCheck(color));
                    }
                    catch (Exception)
                    {
                        throw new Exception(OrchidBase.VersionNotSupported);
                    }
                }
                changeAssetPropertyScope.Commit(true);
            }
            TransactionManager.Instance.ForceCloseTransaction();
            return Orchid.Internals.Convert.ToDynamoType(appAsset);
        }

        [NodeCategory("Actions")]
        public static object SetBump(
            object appearanceAsset,
            string imagePath
            )
        {
            _document = Orchid.RevitProject.Common.Document.Current.ToRevitType();
            var elementId = Orchid.Internals.MaterialServices.AssetIdCheck(appearanceAsset);
            var appAsset = (_document.GetElement(elementId) as AppearanceAssetElement);

            TransactionManager.Instance.EnsureInTransaction(_document);

            using (var changeAssetPropertyScope = new AppearanceAssetEditScope(_document))
            {
                var editableAppearanceAsset = changeAssetPropertyScope.Start(appAsset.Id);

                var prop = GetAssetProperty(editableAppearanceAsset, Generic.GenericBumpMap);

                // The bump map is a slot that can hold a connected asset. If the slot is empty and
                // a path was given, a UnifiedBitmapSchema asset is attached first and then read
                // back.
                var BumpMapAssetProperty = prop.GetSingleConnectedAsset();

                if (BumpMapAssetProperty == null && imagePath != null)
                {
                    prop.AddConnectedAsset("UnifiedBitmapSchema");
                    BumpMapAssetProperty = prop.GetSingleConnectedAsset();
                }

                // When imagePath is null, nothing is changed, but the scope is still committed.
                if (BumpMapAssetProperty != null && imagePath != null)
                {
                    var BumpMap = GetAssetProperty(BumpMapAssetProperty, UnifiedBitmap.UnifiedbitmapBitmap.ToString()) as AssetPropertyString;
                    try
                    {
                        // A path that IsValidValue rejects is skipped silently without raising an
                        // error.
                        if (BumpMap.IsValidValue(imagePath))
                        {
                            BumpMap.Value = imagePath;
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception(OrchidBase.VersionNotSupported);
                    }
                }
                changeAssetPropertyScope.Commit(true);
            }
            TransactionManager.Instance.ForceCloseTransaction();
            return Orchid.Internals.Convert.ToDynamoType(appAsset);
        }

        [NodeCategory("Query")]
        [MultiReturn("Description", "Keywords")]
        public static IDictionary GetInformation(Object appearanceAsset)
        {
            _document = Orchid.RevitProject.Common.Document.Current.ToRevitType();
            var elementId = Orchid.Internals.MaterialServices.AssetIdCheck(appearanceAsset);
            var appAsset = (_document.GetElement(elementId) as AppearanceAssetElement);
            // The rendering asset is only read here, so this node opens no transaction or edit
            // scope.
            Asset asset = appAsset.GetRenderingAsset();

            string description = string.Empty;
            string keyword = string.Empty;

            // Every property is scanned, and a later match overwrites an earlier one. If a name
            // never appears, its output stays an empty string.
            for (int i = 0; i < asset.Size; i++)
            {
                var prop = GetAssetProperty(asset, i);
                if (prop.Name == "description")
                {
                    var descriptionProperty = prop as AssetPropertyString;
                    description = descriptionProperty.Value;
                }
                if (prop.Name == "keyword")
                {
                    var keywordproperty = prop as AssetPropertyString;
                    keyword = keywordproperty.Value;
                }
            }

            // The keys match the MultiReturn names, which lets Dynamo map each value to its output
            // port.
            return new Dictionary<string, object>
            {
                { "Description", description },
                { "Keywords", keyword },
            };
        }
    }
}
