/*
 * Turns loose inputs (names or Dynamo element wrappers) into Revit database objects for the
 * material nodes, checks the running Revit version, duplicates elements under a free name and
 * moves parameter values between Dynamo and Revit internal units. Each lookup helper fetches the
 * generic document, then branches on the input: a string is matched against element names, and the
 * first exact match wins, while a Revit.Elements.Element is resolved through its InternalElement
 * id. Inputs of any other type fall through the switch, so the helper returns null or an invalid
 * id. Duplicate opens a transaction through Services, retries with numbered suffixes when a name
 * is taken, and closes the transaction on every attempt.
 */
using System;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DSCore;
using Orchid.Internals;
using Orchid.Notifications;
using Revit.Elements;
using RevitServices.Persistence;
using DBColor = Autodesk.Revit.DB.Color;
using DSColor = DSCore.Color;
using Material = Autodesk.Revit.DB.Material;
using FillPatternElement = Autodesk.Revit.DB.FillPatternElement;
using Specimens = Orchid.Internals.Specimens;
using Parameter = Autodesk.Revit.DB.Parameter;
using Convert = System.Convert;
using Element = Revit.Elements.Element;
using Services = Orchid.Internals.Services;

namespace Orchid.RevitMaterial
{
    [IsVisibleInDynamoLibrary(false)]
    internal class MaterialServices
    {
        private static readonly UIApplication _uiapp = DocumentManager.Instance.CurrentUIApplication;
        /// <summary>
        /// Shared static holding the version read by AbortBeforeVersion2018; only that method
        /// writes it.
        /// </summary>
        private static double _rvtVer;


        /// <summary>
        /// Prefers Services.RevitSubVersion and falls back to the major RevitVersion when reading
        /// the sub-version throws, then aborts the calling node on anything below 2018.
        /// </summary>
        internal static void AbortBeforeVersion2018()
        {
            try {
                _rvtVer = Services.RevitSubVersion;
            }
            catch (Exception) {
                _rvtVer = Services.RevitVersion;
            }
            if (_rvtVer < 2018) throw new Exception(OrchidBase.VersionNotSupported);
        }


        /// <summary>
        /// Checks only the major version, with no sub-version lookup, and throws for anything below
        /// 2019.
        /// </summary>
        internal static void AbortBeforeVersion2019()
        {
            if (Services.RevitVersion < 2019) throw new Exception(OrchidBase.VersionNotSupported);
        }


        /// <summary>
        /// When attached to a DialogBoxShowing event, answers each dialog with result code 0 so
        /// that it closes without user input.
        /// </summary>
        private static void AppDialogShowing(object sender, Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs args)
        {
            args.OverrideResult(0);
        }


        internal static Autodesk.Revit.DB.Material MaterialCheck(object item)
        {
            var document = RevitProject.Common.Document.InitGenericDocument(null);
            Autodesk.Revit.DB.Material material = null;

            // The string comparison uses ==, so matching is exact and case-sensitive, and
            // duplicate names resolve to whichever element the collector yields first.
            switch (item) {
                case string _:
                {
                    var filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Material));
                    var elem = new FilteredElementCollector(document).WherePasses(filter)
                        .Where(x => x.Name == item.ToString()).FirstOrDefault();
                    material = elem as Autodesk.Revit.DB.Material;
                    break;
                }
                case Element _: {
                    var eItem = item as Element;
                    // Reloads the element through the document so the result comes from the same
                    // document as the string branch, and the as cast yields null when the id is
                    // not a Material.
                    material = document.GetElement(eItem.InternalElement.Id) as Autodesk.Revit.DB.Material;
                    break;
                }
            }

            return material;
        }


        internal static ElementId FillPatternCheck(object item)
        {
            var document = RevitProject.Common.Document.InitGenericDocument(null);
            var patternElementId = ElementId.InvalidElementId;

            switch (item) {
                case string _:
                {
                    var filter = new ElementClassFilter(typeof(FillPatternElement));
                    var elem = new FilteredElementCollector(document).WherePasses(filter)
                        .Where(x => x.Name == item.ToString()).FirstOrDefault();
                    if (elem != null) patternElementId = elem.Id;
                    break;
                }
                case Element _: {
                    var eItem = item as Element;
                    // The wrapped element's id is returned as is, without checking that it is a
                    // fill pattern.
                    patternElementId = eItem.InternalElement.Id;
                    break;
                }
            }

            return patternElementId;
        }


        /// <summary>
        /// Copies only red, green and blue, so any alpha is dropped; Convert.ToByte throws
        /// OverflowException for a channel outside 0–255.
        /// </summary>
        internal static DBColor ColorCheck(DSColor item)
        {
            return new DBColor(Convert.ToByte(item.Red), Convert.ToByte(item.Green), Convert.ToByte(item.Blue));
        }


        internal static AppearanceAssetElement AppearanceCheck(object item)
        {
            var document = RevitProject.Common.Document.InitGenericDocument(null);
            AppearanceAssetElement appearanceAssetElement = null;

            switch (item) {
                case string _:
                {
                    var filter = new ElementClassFilter(typeof(AppearanceAssetElement));
                    // OfType narrows the collector to AppearanceAssetElement before the name test,
                    // so the result needs no cast.
                    var elem = new FilteredElementCollector(document).WherePasses(filter).OfType<AppearanceAssetElement>()
                        .Where(x => x.Name == item.ToString()).FirstOrDefault();
                    appearanceAssetElement = elem;
                    break;
                }
                case Element _: {
                    var eItem = item as Element;
                    appearanceAssetElement = document.GetElement(eItem.InternalElement.Id) as AppearanceAssetElement;
                    break;
                }
            }

            return appearanceAssetElement;
        }


        internal static ElementId AppearanceIdCheck(object item)
        {
            var document = RevitProject.Common.Document.InitGenericDocument(null);
            ElementId elementId = null;

            switch (item) {
                case string _:
                {
                    // Unlike AppearanceCheck, this returns only the id, so callers can pass it
                    // straight to APIs that take an ElementId.
                    var filter = new ElementClassFilter(typeof(AppearanceAssetElement));
                    var elem = new FilteredElementCollector(document).WherePasses(filter)
                        .Where(x => x.Name == item.ToString()).FirstOrDefault();
                    elementId = elem.Id;
                    break;
                }
                case Element _: {
                    var eItem = item as Element;
                    elementId = eItem.InternalElement.Id;
                    break;
                }
            }

            return elementId;
        }


        /// <summary>
        /// Property sets are split by whether their analysis-type parameter can be read: when
        /// structural is true, the first same-named set whose read succeeds is returned, otherwise
        /// the first whose read throws, which happens when get_Parameter yields null.
        /// </summary>
        internal static PropertySetElement PropertySetCheck(object item, bool structural)
        {
            var document = RevitProject.Common.Document.InitGenericDocument(null);
            PropertySetElement property = null;

            switch (item) {
                case string _:
                {
                    var filter = new ElementClassFilter(typeof(PropertySetElement));
                    var collection = new FilteredElementCollector(document).WherePasses(filter)
                        .OfType<PropertySetElement>().Where(x => x.Name == item.ToString());
                    if (collection != null) {
                        if (structural)
                            property = collection
                                .Select(x => {
                                    try {
                                        x.get_Parameter(BuiltInParameter.PROPERTY_SET_ANALYSIS_TYPE_PARAM)
                                            .AsInteger();
                                        return x;
                                    }
                                    catch {
                                        // Returning null removes this candidate, because OfType
                                        // below drops null entries.
                                        return null;
                                    }
                                }).OfType<PropertySetElement>().FirstOrDefault();
                        else
                            property = collection
                                .Select(x => {
                                    try {
                                        x.get_Parameter(BuiltInParameter.PROPERTY_SET_ANALYSIS_TYPE_PARAM)
                                            .AsInteger();
                                        return null;
                                    }
                                    catch {
                                        return x;
                                    }
                                }).OfType<PropertySetElement>().FirstOrDefault();
                    }

                    break;
                }
                case Element _: {
                    var eItem = item as Element;
                    property = eItem.InternalElement as PropertySetElement;
                    break;
                }
            }

            return property;
        }


        /// <summary>
        /// Creates a property set from a ThermalAsset or StructuralAsset, and if Create throws,
        /// falls back to the first existing property set carrying the asset's name. The type test
        /// is an exact match, so subclasses and any other type give null.
        /// </summary>
        internal static PropertySetElement GetPropertySetElement(Document document, object asset)
        {
            string assetName = null;
            PropertySetElement element = null;
            var assetType = asset.GetType();

            try {
                if (assetType == typeof(ThermalAsset)) {
                    var thermalAsset = asset as ThermalAsset;
                    // The name is captured before Create runs so that the catch block can still
                    // search by it after a failure.
                    assetName = thermalAsset.Name;
                    element = PropertySetElement.Create(document, thermalAsset);
                }

                if (assetType == typeof(StructuralAsset)) {
                    var structuralAsset = asset as StructuralAsset;
                    assetName = structuralAsset.Name;
                    element = PropertySetElement.Create(document, structuralAsset);
                }
            }
            catch (Exception) {
                var filter = new ElementClassFilter(typeof(PropertySetElement));
                element = new FilteredElementCollector(document).WherePasses(filter).OfType<PropertySetElement>().Where(
                    x => {
                        if (assetType == typeof(ThermalAsset)) return x.Name == assetName;
                        if (assetType == typeof(StructuralAsset)) return x.Name == assetName;
                        return false;
                    }
                ).FirstOrDefault();
            }

            return element;
        }


        /// <summary>
        /// Calls Duplicate(string) on item by late binding, so any object with that method works.
        /// An ArgumentException triggers a retry only when an element of the same class already
        /// holds the attempted name; any other failure is rethrown. Example: with "Brick" and
        /// "Brick (1)" taken, the third pass creates "Brick (2)".
        /// </summary>
        internal static Element Duplicate(object item, string name)
        {
            // The declaring type and method name become the transaction name.
            var method = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var document = RevitProject.Common.Document.InitGenericDocument(null);

            for (var i = 0;; i++) {
                var nameNew = name;
                // Pass 0 tries the plain name, and pass i tries "name (i)".
                if (i > 0) nameNew = $"{name} ({i})";
                try {
                    Services.TransactionEnsure(document, method);
                    dynamic result = ((dynamic)item).Duplicate(nameNew);
                    Services.TransactionClose();
                    return Internals.Convert.ToDynamoType(result as Autodesk.Revit.DB.Element);
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException) {
                    // Closing on failure as well leaves no transaction open before the next
                    // attempt opens a fresh one.
                    Services.TransactionClose();
                    // OfClass needs item's runtime type to be a Revit Element class for this name
                    // check to run.
                    if (!new FilteredElementCollector(document).OfClass(item.GetType()).Any(x => x.Name == nameNew)) throw;
                }
            }
        }


        /// <summary>
        /// Same retry loop as the overload above, but it takes an explicit document and calls
        /// Duplicate(document, name), which suits item types whose copy is placed into a given
        /// document.
        /// </summary>
        internal static Element Duplicate(Document document, object item, string name)
        {
            var method = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            for (var i = 0;; i++) {
                var nameNew = name;
                if (i > 0) nameNew = $"{name} ({i})";
                try {
                    Services.TransactionEnsure(document, method);
                    dynamic result = ((dynamic)item).Duplicate(document, nameNew);
                    Services.TransactionClose();
                    return Internals.Convert.ToDynamoType(result as Autodesk.Revit.DB.Element);
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException) {
                    Services.TransactionClose();
                    if (!new FilteredElementCollector(document).OfClass(item.GetType()).Any(x => x.Name == nameNew)) throw;
                }
            }
        }


        /// <summary>
        /// Converts a Revit parameter value into a Dynamo-friendly value by storage type: ids
        /// become Dynamo elements, and doubles are scaled out of internal units by the factor
        /// Specimens derives from the parameter definition. A parameter with no storage type
        /// throws.
        /// </summary>
        internal static object GetParameterValue(Parameter parameter)
        {
            switch (parameter.StorageType) {
                case StorageType.ElementId:
                    return Internals.Convert.ToDynamoType(parameter.AsElementId());
                case StorageType.Integer:
                    return parameter.AsInteger();
                case StorageType.Double:
                    // Multiplies by the factor rather than dividing, so FromInternalUnits must
                    // return the internal-to-display multiplier.
                    return parameter.AsDouble() * Specimens.FromInternalUnits(parameter.Definition);
                case StorageType.String:
                    return parameter.AsString();
                default:
                    throw new Exception(string.Format(DynamoBase.ParameterWithoutStorageType, parameter));
            }
        }


        /// <summary>
        /// Inverse of GetParameterValue. Doubles are multiplied by the ToInternalUnits factor, so
        /// an input of 3 with factor f is stored as 3·f. A parameter with no storage type is
        /// silently left unchanged. Revit accepts Set only inside an open transaction, which this
        /// method does not open.
        /// </summary>
        internal static void SetParameterValue(Parameter parameter, object value)
        {
            switch (parameter.StorageType) {
                case StorageType.ElementId:
                    // A value that is not an ElementId reaches Set as null through the as cast.
                    parameter.Set(value as ElementId);
                    break;
                case StorageType.Integer:
                    // Convert.ToInt32 accepts numbers, numeric strings and booleans, and throws
                    // FormatException or OverflowException on values it cannot turn into an int.
                    parameter.Set(Convert.ToInt32(value));
                    break;
                case StorageType.Double:
                    var v = Convert.ToDouble(value) * Specimens.ToInternalUnits(parameter.Definition);
                    parameter.Set(v);
                    break;
                case StorageType.String:
                    parameter.Set(Convert.ToString(value));
                    break;
            }
        }
    }
}
