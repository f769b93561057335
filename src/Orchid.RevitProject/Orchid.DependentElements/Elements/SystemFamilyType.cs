/*
 * Dynamo nodes that read and edit the thermal data and layered composition of Revit wall, floor,
 * roof, ceiling and stairs types. Every node first passes the wrapped element's InternalElement
 * through VerifyType, which rejects any other type, then uses dynamic calls to reach
 * ThermalProperties or Get/SetCompoundStructure on the concrete type. Editing nodes change the
 * CompoundStructure returned by GetCompoundStructure, then open a transaction named after the
 * method, write the structure back and close the transaction. Values are converted between display
 * units and internal units only when the document's display unit system is METRIC. List arguments
 * are paired by position with the index list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;

namespace Orchid.RevitProject.Elements
{
    public class SystemFamilyType
    {
        /// <summary>
        /// Private constructor, so the class cannot be instantiated and its nodes are reached only
        /// through the static methods.
        /// </summary>
        private SystemFamilyType()
        {
        }

        /// <summary>
        /// Exact runtime types accepted by VerifyType; List.Contains compares Type objects by
        /// equality, so only these exact classes match, not types derived from them.
        /// </summary>
        internal static IReadOnlyList<Type> types = new List<Type>()
        {
            typeof(Autodesk.Revit.DB.WallType),
            typeof(Autodesk.Revit.DB.FloorType),
            typeof(RoofType),
            typeof(CeilingType),
            typeof(StairsType),
        };

        /// <summary>
        ///     Verify family type and return related type pointer
        /// </summary>
        /// <param name="element"></param>
        /// <returns>Object</returns>
        internal static object VerifyType(Autodesk.Revit.DB.Element element)
        {
            // Takes the runtime type, not the declared Element type, so the whitelist check and
            // the conversion both work on the concrete class.
            Type castType = element.GetType();
            // Any other element, such as a loadable family symbol, stops the node here with the
            // shared invalid-type message.
            if (!types.Contains(castType)) throw new Exception(OrchidBase.InvalidType);
            // Callers use this result through dynamic, so members like GetCompoundStructure are
            // bound on the concrete type at run time; a type without such a member fails at that
            // call, not at compile time.
            return System.Convert.ChangeType(element, castType);
        }

        #region Thermal Properties

        /// <summary>
        ///     Thermal properties of the element.
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        [MultiReturn(new[]
            { "d0", "d1", "d2", "d3" , "d4"})]
        public static Dictionary<string, object> ThermalProperties
            (Revit.Elements.Element elementType)
        {
            // This document is used only to read the display unit system; the thermal values
            // themselves come from the element.
            var document = Orchid.RevitProject.Common.Document.InitProjectDocument(null);

            var internalElement = elementType.InternalElement;

            // The enum is compared through its string name, so the METRIC checks below depend on
            // the exact spelling of that name.
            var unitSystem = document.DisplayUnitSystem.ToString();

            // Goes through VerifyType, so a non-listed element throws before any thermal value is
            // read.
            Autodesk.Revit.DB.ThermalProperties thermal = ((dynamic)VerifyType(internalElement)).ThermalProperties;

            var absorptance = thermal.Absorptance;
            var heatTransferCoefficient = thermal.HeatTransferCoefficient;
            var roughness = thermal.Roughness;
            var thermalMass = thermal.ThermalMass;
            var thermalResistance = thermal.ThermalResistance;

            // Of the five values, only thermal mass is scaled in metric documents; the other four
            // are returned exactly as Revit stores them.
            if (unitSystem == "METRIC")
            {
                thermalMass *= Specimens.FromInternalUnits("ThermalMass", ConvertBy.SpecType);
            }

            // Keys match the MultiReturn names, giving outputs in this order: d0 heat transfer
            // coefficient, d1 thermal resistance, d2 thermal mass, d3 absorptance, d4 roughness.
            var dictionary = new Dictionary<string, object>()
            {
                {"d0", heatTransferCoefficient},
                {"d1", thermalResistance},
                {"d2", thermalMass},
                {"d3", absorptance},
                {"d4", roughness}
            };

            return dictionary;
        }

        #endregion Thermal Properties

        #region Compound Layers

        /// <summary>
        ///     Create structural composition of a type (wall, floor, roof or ceiling).
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="function"></param>
        /// <param name="material"></param>
        /// <param name="thickness"></param>
        /// <param name="wrapping"></param>
        /// <param name="variable"></param>
        /// <param name="structural"></param>
        /// <param name="placement"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        [NodeCategory("Create")]
        public static Revit.Elements.Element CreateCompoundLayer
            (Revit.Elements.Element elementType,
                [DefaultArgument("null")]
                List<string> function,
                List<Revit.Elements.Element> material,
                List<double> thickness,
                [DefaultArgument("false")]
                List<bool> wrapping, [DefaultArgument("false")]
                List<bool> variable, [DefaultArgument("false")]
                List<bool> structural, [DefaultArgument("\"Core\"")]
                List<string> placement,
                List<int> index)
        {
            // Builds a name such as "SystemFamilyType.CreateCompoundLayer", used as the
            // transaction name when the structure is written back.
            var methodName =
                $"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
            var element = elementType.InternalElement;
            var document = element.Document;
            // A null function list becomes a one-entry list holding "Structure", which is what
            // function[0] is then read from.
            if (function == null) function = new List<string>() { MaterialFunctionAssignment.Structure.ToString() };

            // Unit system.
            var unitSystem = document.DisplayUnitSystem.ToString();

            CompoundStructure compoundStructure = ((dynamic)VerifyType(element)).GetCompoundStructure();

            // Wrapping flags are copied into a list aligned with the layers, so they can be
            // shifted along with new layers and restored after SetLayers.
            var participation = new List<bool>();

            var layers = compoundStructure.GetLayers().ToList();

            for (var i = 0; i < compoundStructure.LayerCount; i++)
                participation.Add(compoundStructure.ParticipatesInWrapping(i));

            // Current exterior and interior shell counts; each new layer placed on a side adds one
            // to that side's count.
            var inA = compoundStructure.GetNumberOfShellLayers(ShellLayerType.Exterior);
            var inB = compoundStructure.GetNumberOfShellLayers(ShellLayerType.Interior);

            var i0 = 0;

            // The i-th material is paired with the i-th entry of thickness, function, wrapping,
            // placement and index.
            foreach (var mat in material)
            {
                var materialElement = mat.InternalElement as Autodesk.Revit.DB.Material;

                var thi = thickness[i0];

                if (unitSystem == "METRIC")
                {
                    // Thickness arrives in display units and is converted to internal length units
                    // before the layer is built.
                    thi *= Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                }

                // The function text must be an exact MaterialFunctionAssignment name; Enum.Parse
                // is case-sensitive here and throws on an unknown name.
                var fun = (MaterialFunctionAssignment)Enum.Parse(typeof(MaterialFunctionAssignment), function[i0]);

                var newLayer = new CompoundStructureLayer(thi, fun, materialElement.Id);

                // Each insert uses the list as changed by earlier inserts. For example, with
                // layers [A,B] and index [0,0], X goes in first to give [X,A,B], then Y gives
                // [Y,X,A,B].
                participation.Insert(index[i0], wrapping[i0]);

                layers.Insert(index[i0], newLayer);

                // "Exterior" and "Interior" widen the matching shell count; the default "Core" or
                // any other text changes neither count.
                if (placement[i0] == "Exterior") inA++;
                if (placement[i0] == "Interior") inB++;

                i0++;
            }

            // Layer list.
            compoundStructure.SetLayers(layers);

            // Side dependency.
            compoundStructure.SetNumberOfShellLayers(ShellLayerType.Exterior, inA);
            // Shell counts are set after SetLayers, so they apply to the new, longer layer list.
            compoundStructure.SetNumberOfShellLayers(ShellLayerType.Interior, inB);

            // Participation.
            for (var j = 0; j < compoundStructure.LayerCount; j++)
                if (j < compoundStructure.GetFirstCoreLayerIndex() || j > compoundStructure.GetLastCoreLayerIndex())
                    compoundStructure.SetParticipatesInWrapping(j, participation[j]);

            // Properties.
            for (var j = 0; j < index.Count; j++)
            {
                // The index list, not the material list, controls this loop, so variable and
                // structural must have at least as many entries as index.
                if (variable[j])
                    compoundStructure.VariableLayerIndex = index[j];
                if (structural[j])
                    compoundStructure.StructuralMaterialIndex = index[j];
            }

            // Every earlier change is made before the transaction opens; only this write-back runs
            // inside it.
            Services.TransactionEnsure(document, methodName);
            ((dynamic)VerifyType(element)).SetCompoundStructure(compoundStructure);
            Services.TransactionClose();

            return elementType;
        }

        /// <summary>
        ///     Delete one or more layers from an element compound structure.
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Revit.Elements.Element DeleteCompoundLayer
            (Revit.Elements.Element elementType, List<int> index)
        {
            // Transaction name, built the same way as in the other editing nodes.
            var methodName =
                $"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
            var element = elementType.InternalElement;
            var document = element.Document;

            CompoundStructure compoundStructure = ((dynamic)VerifyType(element)).GetCompoundStructure();

            // Wrapping flags are recorded per layer so that entries can be removed in step with
            // the deleted layers.
            var participation = new List<bool>();

            for (var i = 0; i < compoundStructure.LayerCount; i++)
                participation.Add(compoundStructure.ParticipatesInWrapping(i));

            // Core bounds are read before any deletion, so each index is classed as exterior, core
            // or interior by the original layout.
            var coreFirst = compoundStructure.GetFirstCoreLayerIndex();
            var coreLast = compoundStructure.GetLastCoreLayerIndex();

            var inA = compoundStructure.GetNumberOfShellLayers(ShellLayerType.Exterior);
            var inB = compoundStructure.GetNumberOfShellLayers(ShellLayerType.Interior);

            // Indices are deleted from highest to lowest so earlier deletions do not shift later
            // targets. For example, [1,3] deletes layer 3 and then layer 1.
            foreach (var i in index.OrderByDescending(x => x))
            {
                participation.RemoveAt(i);
                compoundStructure.DeleteLayer(i);
                // A deleted exterior shell layer lowers the exterior count, and an interior one
                // lowers the interior count; a deleted core layer changes neither count.
                if (i < coreFirst) inA--;
                if (i > coreLast) inB--;
            }

            // Reapplies the remaining layers before the new shell counts are set.
            compoundStructure.SetLayers(compoundStructure.GetLayers());

            // Side dependency.
            compoundStructure.SetNumberOfShellLayers(ShellLayerType.Exterior, inA);
            compoundStructure.SetNumberOfShellLayers(ShellLayerType.Interior, inB);

            // Participation.
            for (var j = 0; j < compoundStructure.LayerCount; j++)
                if (j < compoundStructure.GetFirstCoreLayerIndex() || j > compoundStructure.GetLastCoreLayerIndex())
                    compoundStructure.SetParticipatesInWrapping(j, participation[j]);

            Services.TransactionEnsure(document, methodName);
            ((dynamic)VerifyType(element)).SetCompoundStructure(compoundStructure);
            Services.TransactionClose();

            return elementType;
        }

        #endregion Compound Layers

        #region Compound Layer Properties

        /// <summary>
        ///     The material(s) of the layer(s) of a layered type (wall, floor, roof or ceiling).
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> GetCompoundLayerMaterial
            (Revit.Elements.Element elementType)
        {
            var element = elementType.InternalElement;

            CompoundStructure compoundStructure = ((dynamic)VerifyType(element)).GetCompoundStructure();

            // Material ids come out in layer order and are each wrapped as Dynamo elements.
            var share = compoundStructure.GetLayers().Select(x => x.MaterialId)
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x)).ToList();

            return share;
        }

        /// <summary>
        ///     The thickness of the layer(s) of a layered type (wall, floor, roof or ceiling).
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static List<double> GetCompoundLayerWidth
            (Revit.Elements.Element elementType)
        {
            // The unit system is read from this document rather than from the element's own
            // document.
            var document = Common.Document.InitProjectDocument(null);
            var element = elementType.InternalElement;

            var unitSystem = document.DisplayUnitSystem.ToString();

            CompoundStructure compoundStructure = ((dynamic)VerifyType(element)).GetCompoundStructure();

            // Widths are in internal units and are scaled to display length only in metric
            // documents, giving one value per layer in layer order.
            var value = compoundStructure.GetLayers().Select(x =>
                unitSystem == "METRIC" ? x.Width * Specimens.FromInternalUnits("Length", ConvertBy.SpecType) : x.Width).ToList();

            return value;
        }

        /// <summary>
        ///     Set material(s) to the layer(s) of a layered type (wall, floor, roof or ceiling).
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="material"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Revit.Elements.Element SetCompoundLayerMaterial
            (Revit.Elements.Element elementType, List<Revit.Elements.Element> material, List<int> index)
        {
            var methodName =
                $"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
            var element = elementType.InternalElement;
            var document = element.Document;
            // Position counter that pairs each material with the index at the same position.
            var i = 0;

            CompoundStructure compoundStructure = ((dynamic)VerifyType(element)).GetCompoundStructure();

            foreach (var mat in material)
            {
                // A non-material element gives null here, so reading its Id throws.
                var materialElement = mat.InternalElement as Autodesk.Revit.DB.Material;

                // Only the material id of the indexed layer changes; its width, function and flags
                // stay as they were.
                compoundStructure.SetMaterialId(index[i], materialElement.Id);
                i++;
            }

            Services.TransactionEnsure(document, methodName);
            ((dynamic)VerifyType(element)).SetCompoundStructure(compoundStructure);
            Services.TransactionClose();

            return elementType;
        }

        /// <summary>
        ///     Set the thickness of the layer(s) of a layered type (wall, floor, roof or ceiling).
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="thickness"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Revit.Elements.Element SetCompoundLayerWidth
            (Revit.Elements.Element elementType, List<double> thickness, List<int> index)
        {
            var methodName =
                $"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
            // Supplies the unit system used for converting the input thicknesses.
            var document = Orchid.RevitProject.Common.Document.InitProjectDocument(null);
            var element = elementType.InternalElement;

            var unitSystem = document.DisplayUnitSystem.ToString();

            var i = 0;

            CompoundStructure compoundStructure = ((dynamic)VerifyType(element)).GetCompoundStructure();

            foreach (var th in thickness)
            {
                var thickness0 = th;

                if (unitSystem == "METRIC")
                {
                    // Converts display length into internal units before the width is set,
                    // mirroring GetCompoundLayerWidth.
                    thickness0 *= Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                }

                // Widths are matched to layers by position: thickness[i] is applied to layer
                // index[i].
                compoundStructure.SetLayerWidth(index[i], thickness0);
                i++;
            }

            Services.TransactionEnsure(document, methodName);
            ((dynamic)VerifyType(element)).SetCompoundStructure(compoundStructure);
            Services.TransactionClose();

            return elementType;
        }

        /// <summary>
        ///     Set wrapping to the layer(s) of a layered type (wall, floor, roof or ceiling).
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="wrapping"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Revit.Elements.Element SetCompoundLayerWrapping
            (Revit.Elements.Element elementType, [DefaultArgument("false")]
            List<bool> wrapping,
                List<int> index)
        {
            var methodName =
                $"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
            var element = elementType.InternalElement;
            var document = element.Document;

            CompoundStructure compoundStructure = ((dynamic)VerifyType(element)).GetCompoundStructure();

            // Core layers are skipped without notice. For example, with a core of 1 to 2 and index
            // [0,1], only layer 0 changes.
            for (var i = 0; i < index.Count; i++)
                if (index[i] < compoundStructure.GetFirstCoreLayerIndex() || index[i] > compoundStructure.GetLastCoreLayerIndex())
                    compoundStructure.SetParticipatesInWrapping(index[i], wrapping[i]);

            Services.TransactionEnsure(document, methodName);
            ((dynamic)VerifyType(element)).SetCompoundStructure(compoundStructure);
            Services.TransactionClose();

            return elementType;
        }

        /// <summary>
        ///     Set variable to the layer(s) of a layered type (wall, floor, roof or ceiling).
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="variable"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Revit.Elements.Element SetCompoundLayerVariable
            (Revit.Elements.Element elementType, [DefaultArgument("false")]
            List<bool> variable,
                List<int> index)
        {
            var methodName =
                $"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
            var element = elementType.InternalElement;
            var document = element.Document;

            CompoundStructure compoundStructure = ((dynamic)VerifyType(element)).GetCompoundStructure();

            // A true entry makes that layer the variable layer; a false entry clears it to -1 only
            // if that layer is currently the variable one. For example, variable [true,false] with
            // index [2,2] sets 2 and then clears it.
            for (var i = 0; i < index.Count; i++)
                if (variable[i])
                    compoundStructure.VariableLayerIndex = index[i];
                else if (compoundStructure.VariableLayerIndex == index[i])
                    compoundStructure.VariableLayerIndex = -1;

            Services.TransactionEnsure(document, methodName);
            ((dynamic)VerifyType(element)).SetCompoundStructure(compoundStructure);
            Services.TransactionClose();

            return elementType;
        }

        /// <summary>
        /// Sets or clears the structural material layer. Only core layers can be chosen, and -1
        /// means that no layer is marked.
        /// </summary>
        public static Revit.Elements.Element SetCompoundLayerStructural
            (Revit.Elements.Element elementType, [DefaultArgument("false")]
            List<bool> structural,
                List<int> index)
        {
            var methodName =
                $"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
            var element = elementType.InternalElement;
            var document = element.Document;

            CompoundStructure compoundStructure = ((dynamic)VerifyType(element)).GetCompoundStructure();

            // A true entry takes effect only inside the core range. Any other entry, including a
            // true entry for a shell layer, clears the marker only if that layer currently holds
            // it.
            for (var i = 0; i < index.Count; i++)
                if (structural[i] && (index[i] >= compoundStructure.GetFirstCoreLayerIndex() &&
                                      index[i] <= compoundStructure.GetLastCoreLayerIndex()))
                    compoundStructure.StructuralMaterialIndex = index[i];
                else if (compoundStructure.StructuralMaterialIndex == index[i])
                    compoundStructure.StructuralMaterialIndex = -1;

            // Writes the structure back inside a transaction named after this method, the same as
            // the other editing nodes.
            Services.TransactionEnsure(document, methodName);
            ((dynamic)VerifyType(element)).SetCompoundStructure(compoundStructure);
            Services.TransactionClose();

            return elementType;
        }

        #endregion Compound Layer Properties
    }
}
