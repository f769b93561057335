/*
 * Exposes Revit materials as Dynamo nodes for creating, duplicating, editing, purging and querying
 * materials and their appearance, physical and thermal assets. Loosely typed inputs pass through
 * MaterialServices.MaterialCheck to become Revit materials, and results go back out through
 * Convert.ToDynamoType. Apart from Duplicate, which hands its work to MaterialServices, every
 * method that changes the model names a transaction after the class and method. It opens that
 * transaction with Services.TransactionEnsure before the change and ends it with
 * Services.TransactionClose. Nodes with several outputs pack their results into dictionaries keyed
 * d0, d1 and d2, matching their MultiReturn attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.RevitProject.Common;
using Orchid.RevitProject.Parameters;
using Revit.Elements;
using Convert = Orchid.Internals.Convert;
using Document = Autodesk.Revit.DB.Document;
using Element = Revit.Elements.Element;

namespace Orchid.RevitMaterial
{
    public class Material
    {
        /// <summary>
        /// The private constructor stops instances from being made, so the class is used only
        /// through its static methods.
        /// </summary>
        private Material() { }

        [NodeCategory("Create")]
        public static object Create(string name)
        {
            // Reflection builds the transaction name from the declaring type and the method, so
            // here it reads "Material.Create"; each editing method repeats this line to get its
            // own name.
            string txName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            // Passing null leaves the choice of document to InitGenericDocument, unlike Purge and
            // InDocument, which forward a caller-supplied document.
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            Autodesk.Revit.DB.Material material = null;

            // The transaction is opened before the try, so both the creation path and the lookup
            // fallback run inside it.
            Services.TransactionEnsure(doc, txName);
            try
            {
                // Revit's Material.Create throws when the name is already taken in the document,
                // and that case lands in the catch below.
                ElementId materialId = Autodesk.Revit.DB.Material.Create(doc, name);
                material = doc.GetElement(materialId) as Autodesk.Revit.DB.Material;
            }
            catch (Exception)
            {
                // The catch takes any exception and looks for an existing material with exactly
                // the requested name, so calling Create twice with "Brick" returns the first
                // "Brick" material rather than failing.
                ElementClassFilter filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Material));
                var element = new FilteredElementCollector(doc)
                    .WherePasses(filter)
                    .Where(x => x.Name == name)
                    .FirstOrDefault();
                // If no material has that name, material stays null and null is what gets
                // converted and returned.
                material = element as Autodesk.Revit.DB.Material;
            }

            // The transaction closes after either branch, so a failed creation still ends it.
            Services.TransactionClose();

            return Convert.ToDynamoType(material);
        }

        [NodeCategory("Create")]
        public static Element Duplicate(object material, [DefaultArgument("null")] string name)
        {
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            // A null name falls back to the source material's own name, which is then handed to
            // MaterialServices.Duplicate unchanged.
            name = name is null ? material1.Name : name;

            return MaterialServices.Duplicate(material1, name);
        }

        public static object SetAppearance(object material, object appearance)
        {
            string txName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            Document doc = material1.Document;

            Services.TransactionEnsure(doc, txName);
            // The appearance input is resolved to an element id inside the open transaction and
            // then assigned to the material's appearance slot.
            ElementId id = MaterialServices.AppearanceIdCheck(appearance);
            material1.AppearanceAssetId = id;
            Services.TransactionClose();

            return Convert.ToDynamoType(material1);
        }

        public static object SetPhysical(object material, object aspect, object propertySet)
        {
            string txName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            Document doc = material1.Document;
            // The aspect input is parsed into a MaterialAspect value before the transaction opens,
            // so an input that cannot be parsed fails before any change is attempted.
            var aspect1 = (MaterialAspect)Services.ParseToEnum(typeof(MaterialAspect), aspect);

            Services.TransactionEnsure(doc, txName);
            // The id of the checked property set is bound to the chosen aspect; SetThermal differs
            // from this method only in passing false as PropertySetCheck's second argument.
            material1.SetMaterialAspectByPropertySet(aspect1, MaterialServices.PropertySetCheck(propertySet, true).Id);
            Services.TransactionClose();

            return Convert.ToDynamoType(material1);
        }

        public static object SetThermal(object material, object aspect, object propertySet)
        {
            string txName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            Document doc = material1.Document;
            var aspect1 = (MaterialAspect)Services.ParseToEnum(typeof(MaterialAspect), aspect);

            Services.TransactionEnsure(doc, txName);
            material1.SetMaterialAspectByPropertySet(aspect1, MaterialServices.PropertySetCheck(propertySet, false).Id);
            Services.TransactionClose();

            return Convert.ToDynamoType(material1);
        }

        public static object SetCategory(object material, string name)
        {
            string txName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            Document doc = material1.Document;

            Services.TransactionEnsure(doc, txName);
            // Any string is written as the category, and GetCategory reads the same property back.
            material1.MaterialCategory = name;
            Services.TransactionClose();

            return Convert.ToDynamoType(material1);
        }

        public static object SetClass(object material, string name)
        {
            string txName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            Document doc = material1.Document;

            Services.TransactionEnsure(doc, txName);
            material1.MaterialClass = name;
            Services.TransactionClose();

            return Convert.ToDynamoType(material1);
        }

        public static string Purge([DefaultArgument("null")] Revit.Application.Document document)
        {
            string txName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(document);
            // Purgeable material ids are gathered before the transaction opens.
            ICollection<ElementId> matTypes = Orchid.Internals.Purge.GetPurgeableMaterials(doc);
            // The count is taken before deletion, so the returned message reports how many ids
            // were sent to Delete.
            var count = (int)matTypes.Count();

            Services.TransactionEnsure(doc, txName);
            // All purgeable ids are deleted in one call within a single transaction.
            doc.Delete(matTypes);
            Services.TransactionClose();

            return $"{count} material(s) is deleted!";
        }

        [NodeCategory("Query")]
        public static string GetCategory(object material)
        {
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            return material1.MaterialCategory;
        }

        [NodeCategory("Query")]
        public static string GetClass(object material)
        {
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            return material1.MaterialClass;
        }

        [NodeCategory("Query")]
        public static List<Element> InDocument()
        {
            // The parameterless overload forwards null so it picks its document exactly as the
            // overload below does.
            return InDocument(null);
        }

        [NodeCategory("Query")]
        public static List<Element> InDocument([DefaultArgument("null")] Revit.Application.Document document)
        {
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(document);
            var filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Material));
            // Every Material element in the document passes the class filter and is converted in
            // collector order; no ordering is applied.
            var sortedMaterials = from x in new FilteredElementCollector(doc).WherePasses(filter)
                                  select Convert.ToDynamoType(x);
            return sortedMaterials.ToList();
        }

        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1", "d2" })]
        public static Dictionary<string, object> Properties(object material)
        {
            // Slots are filled in a fixed order (appearance, then structural, then thermal), and
            // the dictionary below relies on these indexes for d0, d1 and d2.
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            var properties = new List<object>();

            ElementId apppearanceId = material1.AppearanceAssetId;
            // An invalid asset id yields null for that output instead of a converted element, so a
            // material with no thermal asset gives d2 as null.
            if (apppearanceId == ElementId.InvalidElementId)
                properties.Add(null);
            else
                properties.Add(Convert.ToDynamoType(apppearanceId));

            ElementId structuralId = material1.StructuralAssetId;
            if (structuralId == ElementId.InvalidElementId)
                properties.Add(null);
            else
                properties.Add(Convert.ToDynamoType(structuralId));

            ElementId thermalId = material1.ThermalAssetId;
            if (thermalId == ElementId.InvalidElementId)
                properties.Add(null);
            else
                properties.Add(Convert.ToDynamoType(thermalId));

            return new Dictionary<string, object>
            {
                { "d0", properties[0] },
                { "d1", properties[1] },
                { "d2", properties[2] }
            };
        }

        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1", "d2" })]
        public static Dictionary<string, object> PropertyParameter(object material)
        {
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);

            // Asset ids go to GetParameters as they are, including InvalidElementId when a
            // material has no asset of that kind.
            return new Dictionary<string, object>
            {
                { "d0", ParameterServices.GetParameters(material1.AppearanceAssetId) },
                { "d1", ParameterServices.GetParameters(material1.StructuralAssetId) },
                { "d2", ParameterServices.GetParameters(material1.ThermalAssetId) }
            };
        }

        [NodeCategory("Query")]
        public static object Appearance(object material)
        {
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            ElementId id = material1.AppearanceAssetId;
            object appearance = null;
            // A missing appearance asset returns null; Physical and Thermal below follow the same
            // pattern for the structural and thermal asset ids.
            if (id != ElementId.InvalidElementId)
                appearance = Convert.ToDynamoType(id);
            return appearance;
        }

        [NodeCategory("Query")]
        public static object Physical(object material)
        {
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            ElementId id = material1.StructuralAssetId;
            object physical = null;
            if (id != ElementId.InvalidElementId)
                physical = Convert.ToDynamoType(id);
            return physical;
        }

        [NodeCategory("Query")]
        public static object Thermal(object material)
        {
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            ElementId id = material1.ThermalAssetId;
            object thermal = null;
            if (id != ElementId.InvalidElementId)
                thermal = Convert.ToDynamoType(id);
            return thermal;
        }

        [NodeCategory("Query")]
        public static List<object> Parameter(object material)
        {
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);
            // OfType<object> widens the parameter sequence to object so it fits the List<object>
            // return type.
            return Orchid.RevitProject.Parameters.ParameterServices.GetParameters(material1.Id).OfType<object>().ToList();
        }

        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> Density(object material)
        {
            // Asset ids below are looked up in this document, not in material1.Document.
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            var densityPhysical = new List<object>();
            var densityThermal = new List<object>();
            Autodesk.Revit.DB.Material material1 = MaterialServices.MaterialCheck(material);

            // Each output is a list of at most one value: a converted density, 0 when the asset id
            // is invalid, or empty when the id does not resolve to a PropertySetElement.
            ElementId structuralId = material1.StructuralAssetId;
            if (structuralId != ElementId.InvalidElementId)
            {
                var psElem = doc.GetElement(structuralId) as PropertySetElement;
                if (psElem != null)
                {
                    var density = psElem.GetStructuralAsset().Density;
                    // Density is stored in internal units and multiplied by the MassDensity factor
                    // from Specimens; for example, a stored value of 10 with a factor of 2 yields
                    // 20.
                    densityPhysical.Add(density * Specimens.FromInternalUnits("MassDensity", ConvertBy.SpecType));
                }
            }
            else
            {
                // 0 stands for a missing physical asset, which keeps d0 non-empty in that case.
                densityPhysical.Add(0);
            }

            ElementId thermalId = material1.ThermalAssetId;
            if (thermalId != ElementId.InvalidElementId)
            {
                var psElem = doc.GetElement(thermalId) as PropertySetElement;
                if (psElem != null)
                {
                    // The thermal density comes from the thermal asset, so it can differ from the
                    // structural density of the same material.
                    var density = psElem.GetThermalAsset().Density;
                    densityThermal.Add(density * Specimens.FromInternalUnits("MassDensity", ConvertBy.SpecType));
                }
            }
            else
            {
                densityThermal.Add(0);
            }

            return new Dictionary<string, object>
            {
                { "d0", densityPhysical },
                { "d1", densityThermal }
            };
        }
    }
}
