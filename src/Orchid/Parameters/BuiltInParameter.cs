/*
 * Translates between the integer values, enum names and display labels of Revit's BuiltInParameter
 * enumeration for Dynamo query nodes, working on the enum itself rather than any document, so
 * integers returned here can be passed back into Name, Label or ByName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;

namespace Orchid.RevitProject.Parameters
{
    public class BuiltInParameter
    {
        private BuiltInParameter() { }

        [NodeCategory("Query")]
        public static string Name(int parameterId) => ((Autodesk.Revit.DB.BuiltInParameter)Enum.Parse(typeof(Autodesk.Revit.DB.BuiltInParameter), $"{parameterId}")).ToString();

        [NodeCategory("Query")]
        public static string Label(int parameterId)
        {
            // Enum.Parse on a numeric string accepts any integer, so an undefined value still
            // parses and its name is simply the number.
            var builtInParameter = (Autodesk.Revit.DB.BuiltInParameter)Enum.Parse(typeof(Autodesk.Revit.DB.BuiltInParameter), $"{parameterId}");

            try { return LabelUtils.GetLabelFor(builtInParameter); }
            catch (Exception e) { return builtInParameter.ToString(); }
        }

        [NodeCategory("Query")]
        public static List<int> InDocument()
        {
            // Lists every enum value ordered alphabetically by name, not by numeric value.
            var builtInParameterAsIntegerList = ((Autodesk.Revit.DB.BuiltInParameter[])Enum.GetValues(typeof(Autodesk.Revit.DB.BuiltInParameter))).OfType<Autodesk.Revit.DB.BuiltInParameter>().OrderBy(x => x.ToString()).Select(x => (int)x).ToList();
            return builtInParameterAsIntegerList;
        }

        [NodeCategory("Query")]
        public static int ByName(string name)
        {
            // With no matching name, FirstOrDefault yields the enum's default, so the method
            // returns 0 instead of failing.
            var builtInParameter = ((Autodesk.Revit.DB.BuiltInParameter[])Enum.GetValues(typeof(Autodesk.Revit.DB.BuiltInParameter))).OfType<Autodesk.Revit.DB.BuiltInParameter>().FirstOrDefault(x => x.ToString() == name);
            return (int)builtInParameter;
        }
    }
}
