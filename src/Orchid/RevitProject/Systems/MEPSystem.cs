/*
 * Exposes Dynamo nodes that find MEP systems in the project document, then read or sort them. Each
 * lookup method filters a FilteredElementCollector by class over the document from
 * InitProjectDocument, then wraps each match with ToDynamoType. The query methods take those
 * wrapped elements back and read their InternalElement. Class and IsWellConnected read properties
 * through dynamic binding. Mechanical, Piping and Electrical split a list by the exact runtime
 * class of each element.
 */
using Autodesk.Revit.DB;
using DynamoUnits = Autodesk.DesignScript.Geometry;
using Revit.Elements;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using System;
using System.Linq;
using System.Collections.Generic;
using SystemIO = System.IO;
using Element = Revit.Elements.Element;
using static Orchid.RevitProject.Common.Document;
using static Orchid.Internals.Convert;

namespace Orchid.RevitProject.Systems
{
    public class MEPSystem
    {
        private MEPSystem()
        {
            //Intentionally left blank
        }

        /// <summary>
        /// Collects every element that passes the MEPSystem class filter and wraps each one, in
        /// collector order; a document with no systems yields an empty list.
        /// </summary>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> InDocument()
        {
            var _document = InitProjectDocument();

            ElementClassFilter _systemFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.MEPSystem));

            FilteredElementCollector _systemCollector = new FilteredElementCollector(_document).WherePasses(_systemFilter);

            return _systemCollector.Select(x => x.ToDynamoType()).ToList();
        }

        public static Revit.Elements.Element ByName(string name)
        {
            var _document = InitProjectDocument();

            ElementClassFilter _systemFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.MEPSystem));

            FilteredElementCollector _systemCollector = new FilteredElementCollector(_document).WherePasses(_systemFilter);

            // The name match is exact and case-sensitive. With duplicate names the first element
            // in collector order wins; with no match, null is what reaches ToDynamoType.
            var system = _systemCollector.FirstOrDefault(x => x.Name == name);

            return system.ToDynamoType();
        }

        public static List<Revit.Elements.Element> ByDiscipline(string discipline = null)
        {
            var _document = InitProjectDocument();

            // The element class to filter by comes from SystemServices.DisciplineType, so the
            // accepted discipline strings and the meaning of the null default are settled there.
            Type disciplineType = SystemServices.DisciplineType(discipline);

            ElementClassFilter _systemFilter = new ElementClassFilter(disciplineType);

            FilteredElementCollector _systemCollector = new FilteredElementCollector(_document).WherePasses(_systemFilter);

            return _systemCollector.Select(x => x.ToDynamoType()).ToList();
        }

        [NodeCategory("Query")]
        public static string Class(Revit.Elements.Element system)
        {
            // dynamic defers member lookup to run time, so any element exposing SystemType works
            // here; an element without that property throws a runtime binder exception.
            dynamic _system = system.InternalElement;

            string _discipline = _system.SystemType.ToString();

            return _discipline;
        }

        [NodeCategory("Query")]
        public static bool IsWellConnected(Revit.Elements.Element system)
        {
            dynamic _system = system.InternalElement;

            bool _result = _system.IsWellConnected;

            return _result;
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> Mechanical(List<Revit.Elements.Element> system)
        {
            // Compares exact runtime types, so a subclass of MechanicalSystem is dropped, and
            // input order is kept; Piping and Electrical below follow the same rule.
            return system.Where(x => x.InternalElement.GetType() == typeof(Autodesk.Revit.DB.Mechanical.MechanicalSystem)).ToList();
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> Piping(List<Revit.Elements.Element> system)
        {
            return system.Where(x => x.InternalElement.GetType() == typeof(Autodesk.Revit.DB.Plumbing.PipingSystem)).ToList();
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> Electrical(List<Revit.Elements.Element> system)
        {
            return system.Where(x => x.InternalElement.GetType() == typeof(Autodesk.Revit.DB.Electrical.ElectricalSystem)).ToList();
        }
    }
}
