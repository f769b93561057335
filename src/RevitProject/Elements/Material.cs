/*
 * Computes how much of each material Revit elements use and returns the results as dictionaries
 * keyed "d0", "d1" and "d2" (Density uses only "d0" and "d1"). Quantity and SumByElement start
 * from elements: they read each element's material ids, then ask that element for the area and
 * volume of each material. Sum starts from materials: it scans every non-type element in the
 * categories that report material quantities, which GetElements gathers. Area and volume are
 * scaled from Revit internal units only when the document's display unit system reads "METRIC".
 * Each public method fetches the project document itself through Document.InitProjectDocument, and
 * no state is kept between calls.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Orchid.Internals;
using Convert = Orchid.Internals.Convert;
using Document = Orchid.RevitProject.Common.Document;
using Orchid.RevitProject.Common;
using Dynamo.Graph.Nodes;

namespace Orchid.RevitProject.Elements
{
    public class Material
    {
        /// <summary>
        /// The private constructor means the class is used only through its static methods.
        /// </summary>
        private Material()
        {
        }

        /// <summary>
        /// Builds one collector per category whose HasMaterialQuantities is set and returns them
        /// flattened into one sequence. Sum calls this once for every material it is given.
        /// </summary>
        internal static IEnumerable GetElements()
        {
            var doc = Document.InitProjectDocument();

            var catName = new List<BuiltInCategory>();

            foreach (Category cat in doc.Settings.Categories) {
                if (cat.HasMaterialQuantities) {
                    // The category id's string form is parsed as a BuiltInCategory, so a numeric
                    // id string maps to the enum member with that number.
                    var bic = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), cat.Id.ToString());
                    catName.Add(bic);
                }
            }

            var all = new List<object>();
            foreach (var item in catName) {
                var cfilter = new ElementCategoryFilter(item);
                // Excluding element types means only placed instances are measured.
                var collector = new FilteredElementCollector(doc).WherePasses(cfilter).WhereElementIsNotElementType();
                all.Add(collector);
            }
           
            // Sum casts each item of this sequence to an Element, so it relies on Flatten
            // expanding every collector into its elements.
            return Services.Flatten(all);
        }

        /// <summary>
        /// Returns nested lists with one inner list per input element. d0[i] holds the materials of
        /// element[i], and d1[i] and d2[i] hold the area and volume for those materials, in the
        /// same order.
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn("d0", "d1", "d2")]
        public static Dictionary<string, object> Quantity(List<Revit.Elements.Element> element)
        {
            var doc = Document.InitProjectDocument();

            // Any value other than "METRIC" leaves areas and volumes in Revit internal units.
            var units = doc.DisplayUnitSystem.ToString();

            var m = new List<object>();
            var ar = new List<object>();
            var vo = new List<object>();

            foreach (var i in element) {
                var revitElement = i.InternalElement;

                var matA = new List<object>();

                // Ids are read for paint materials (true) and for non-paint materials (false). An
                // element with neither ends up with empty inner lists.
                if (revitElement.GetMaterialIds(true).Count > 0 || revitElement.GetMaterialIds(false).Count > 0) {
                    matA.Add(revitElement.GetMaterialIds(true));
                    matA.Add(revitElement.GetMaterialIds(false));
                }
                // Distinct keeps a material that appears both as paint and as a regular material
                // from being measured twice.
                var mats = Services.Flatten(matA).Cast<object>().Distinct().ToList();
               
                var m1 = new List<object>();
                var ar1 = new List<double>();
                var vo1 = new List<double>();
                
                foreach (var mat in mats) {
                    var m2 = doc.GetElement((ElementId)mat) as Autodesk.Revit.DB.Material;
                    m1.Add(Convert.ToDynamoType(m2));

                    // Paint area (true) and non-paint area (false) are read in separate try
                    // blocks. If either call throws, its part stays 0 and the other part still
                    // counts. For example, paint 2.0 plus non-paint 3.5 gives 5.5.
                    var f1 = 0.0;
                    try {
                        f1 = revitElement.GetMaterialArea(m2.Id, true);
                        if(units == "METRIC") {
                            f1 = f1 * Specimens.FromInternalUnits("Area",ConvertBy.SpecType);
                        }
                    }
                    catch (Exception) {
                        // ignored
                    }

                    var f2 = 0.0;
                    try {
                        f2 = revitElement.GetMaterialArea(m2.Id, false);
                        if (units == "METRIC")
                        {
                            f2 = f2 * Specimens.FromInternalUnits("Area", ConvertBy.SpecType);
                        }
                    }
                    catch (Exception) {
                        // ignored
                    }

                    ar1.Add(f1 + f2);

                    // The volume is read outside any try block, so an exception here leaves this
                    // method.
                    var v = revitElement.GetMaterialVolume(m2.Id);
                    if (units == "METRIC")
                    {
                        v = v * Specimens.FromInternalUnits("Volume",ConvertBy.SpecType);
                    }
                    vo1.Add(v);
                }
                // Adding the inner lists once per element keeps the three outputs aligned by
                // element index.
                m.Add(m1);
                ar.Add(ar1);
                vo.Add(vo1);
            }

            Dictionary<string, object> outInfo = new Dictionary<string, object>
            {
                {"d0", m },
                {"d1", ar },
                {"d2", vo }
            };
            return outInfo;
        }

        /// <summary>
        /// Measures in the same way as Quantity, but it gathers flat lists across all elements and
        /// then totals area and volume per material. For example, suppose wall A has Concrete area
        /// 10, and wall B has Concrete area 4 and Brick area 6. Then d0 is [Concrete, Brick] and d1
        /// is [14, 6].
        /// </summary>
        [MultiReturn("d0", "d1", "d2")]
        public static Dictionary<string, object> SumByElement(List<Revit.Elements.Element> element)
        {
            var doc = Document.InitProjectDocument();

            var units = doc.DisplayUnitSystem.ToString();

            var eq = new List<object>();
            var ar = new List<double>();
            var vo = new List<double>();

            foreach (var i in element) {
                var revitElement = i.InternalElement;

                var matA = new List<object>();

                if (revitElement.GetMaterialIds(true).Count > 0 || revitElement.GetMaterialIds(false).Count > 0) {
                    matA.Add(revitElement.GetMaterialIds(true));
                    matA.Add(revitElement.GetMaterialIds(false));
                }
                var mats = Services.Flatten(matA).Cast<object>().Distinct().ToList();

                foreach (var mat in mats) {
                    var m2 = doc.GetElement((ElementId)mat) as Autodesk.Revit.DB.Material;
                    // eq, ar and vo grow together, one entry per element-material pair, so the
                    // same position in each refers to the same pair.
                    eq.Add(Convert.ToDynamoType(m2));

                    var f1 = 0.0;
                    try {
                        f1 = revitElement.GetMaterialArea(m2.Id, true);
                        if (units == "METRIC") {
                            f1 = f1 * Specimens.FromInternalUnits("Area",ConvertBy.SpecType);
                        }
                    }
                    catch (Exception) {
                        // ignored
                    }

                    var f2 = 0.0;
                    try {
                        f2 = revitElement.GetMaterialArea(m2.Id, false);
                        if (units == "METRIC")
                        {
                            f2 = f2 * Specimens.FromInternalUnits("Area",ConvertBy.SpecType);
                        }
                    }
                    catch (Exception) {
                        // ignored
                    }

                    ar.Add(f1 + f2);

                    var v = revitElement.GetMaterialVolume(m2.Id);
                    if (units == "METRIC")
                    {
                        v = v * Specimens.FromInternalUnits("Volume",ConvertBy.SpecType);
                    }
                    vo.Add(v);
                }
            }

            var em = Services.Flatten(eq);
            var a1 = Services.Flatten(ar);
            var v1 = Services.Flatten(vo);

            
            // Zip pairs each area with the material at the same position. GroupBy keeps groups in
            // the order their keys first appear, which is also the order Distinct gives the keys
            // at 195, so d1 and d2 line up with d0.
            var arSum = a1.Cast<double>().Zip(em.Cast<object>(), (item, key) => new { item, key })
                .GroupBy(x => x.key)
                .Select(x => x.Sum(y => y.item));
            
            var voSum = v1.Cast<double>().Zip(em.Cast<object>(), (item, key) => new { item, key })
                .GroupBy(x => x.key)
                .Select(x => x.Sum(y => y.item));

            // Grouping and Distinct both rely on the equality of the converted material objects,
            // so materials are merged only when those objects compare equal.
            var keys = em.Cast<object>().Distinct().ToList();

            Dictionary<string, object> outInfo = new Dictionary<string, object>
            {
                {"d0", keys },
                {"d1", arSum },
                {"d2", voSum }
            };
            return outInfo;
        }

        /// <summary>
        /// For each input material, returns the distinct elements that have a positive area of it
        /// (d0), its total area (d1) and its total volume (d2). All three are summed across every
        /// element from GetElements.
        /// </summary>
        [MultiReturn("d0", "d1", "d2")]
        public static Dictionary<string, object> Sum(List<Revit.Elements.Element> material)
        {
            var doc = Document.InitProjectDocument();

            var units = doc.DisplayUnitSystem.ToString();

            var el = new List<object>();
            var ar = new List<object>();
            var vo = new List<object>();

            Autodesk.Revit.DB.Material m;
            foreach (var mat in material) {
                m = mat.InternalElement as Autodesk.Revit.DB.Material;
                var eq = new List<object>();
                var ar1 = new List<double>();
                var vo1 = new List<double>();
                // GetElements runs again for every material, so every collector is rebuilt on each
                // pass.
                foreach (Autodesk.Revit.DB.Element elem in GetElements()) {
                    var f1 = 0.0;
                    try {
                        f1 = elem.GetMaterialArea(m.Id, true);
                        if (units == "METRIC") {
                            f1 = f1 * Specimens.FromInternalUnits("Area",ConvertBy.SpecType);
                        }
                    }
                    catch (Exception) {
                        // ignored
                    }

                    var f2 = 0.0;
                    try {
                        f2 = elem.GetMaterialArea(m.Id, false);
                        if (units == "METRIC")
                        {
                            f2 = f2 * Specimens.FromInternalUnits("Area",ConvertBy.SpecType);
                        }
                    }
                    catch (Exception) {
                        // ignored
                    }

                    var a = f1 + f2;
                    // Only a positive combined area lists the element. An element with zero area
                    // still adds its volume to the total.
                    if (a > 0) {
                        eq.Add(Convert.ToDynamoType(elem));
                    }

                    ar1.Add(a);

                    var v = elem.GetMaterialVolume(m.Id);
                    if (units == "METRIC")
                    {
                        v = v * Specimens.FromInternalUnits("Volume",ConvertBy.SpecType);
                    }
                    vo1.Add(v);
                }

                el.Add(eq.Cast<object>().Distinct().ToList());
                // Each material gets one summed area and one summed volume, in the same order as
                // the input list.
                ar.Add(ar1.Sum(x => System.Convert.ToDouble(x)));
                vo.Add(vo1.Sum(x => System.Convert.ToDouble(x)));
            }

            Dictionary<string, object> outInfo = new Dictionary<string, object>
            {
                {"d0", el },
                {"d1", ar },
                {"d2", vo }
            };
            return outInfo;

        }

        /// <summary>
        /// Returns structural asset densities as d0 and thermal asset densities as d1, one value
        /// per input material. The MassDensity factor is applied without the display-unit check
        /// used for areas and volumes.
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> Density(List<Revit.Elements.Element> material)
        {
            var doc = Document.InitProjectDocument();

            var l = new List<object>();
            var l2 = new List<object>();
            foreach (var mat in material) {
                var m = mat.InternalElement as Autodesk.Revit.DB.Material;

                var structAsset = m.StructuralAssetId;
                // InvalidElementId means no structural asset is assigned, and 0 is output in that
                // case.
                if (structAsset != ElementId.InvalidElementId) {
                    var propElement = doc.GetElement(structAsset) as PropertySetElement;
                    // An asset id that does not resolve to a PropertySetElement also gives 0, so
                    // both lists stay one entry per material.
                    if (propElement != null) {
                        var density = propElement.GetStructuralAsset().Density * Specimens.FromInternalUnits("MassDensity",ConvertBy.SpecType);
                        l.Add(density);
                    }
                    else
                    {
                        l.Add(0);
                    }
                }
                else
                {
                    l.Add(0);
                }

                var tAsset = m.ThermalAssetId;
                // The thermal asset follows the same fallback rules as the structural asset.
                if (tAsset != ElementId.InvalidElementId) {
                    var propElement = doc.GetElement(tAsset) as PropertySetElement;
                    if (propElement != null) {
                        var density = propElement.GetThermalAsset().Density * Specimens.FromInternalUnits("MassDensity",ConvertBy.SpecType);
                        l2.Add(density);
                    }
                    else
                    {
                        l2.Add(0);
                    }
                }
                else
                {
                    l2.Add(0);
                }
            }

            Dictionary<string, object> outInfo = new Dictionary<string, object>
            {
                {"d0", l },
                {"d1", l2 }
            };
            return outInfo;
        }
    }
}
