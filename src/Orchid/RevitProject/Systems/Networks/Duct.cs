/*
 * Dynamo nodes that create ducts from lines and change their system type or size. Each writing
 * method takes its Revit document from an element passed in and opens work with TransactionEnsure
 * under a name built from the class and method. It then makes its change and ends with
 * TransactionClose, so model changes happen only between those two calls. Inputs arrive as Dynamo
 * Element wrappers and are cast back through InternalElement; a wrong element kind makes the as
 * cast give null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using DynamoUnits = Autodesk.DesignScript.Geometry;
using Revit.Elements;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using SystemIO = System.IO;
using Parameter = Autodesk.Revit.DB.Parameter;

using Revit.GeometryConversion;
using static Orchid.Internals.Services;
using static Orchid.Internals.Convert;
using static Orchid.Internals.Specimens;

namespace Orchid.RevitProject.Systems.Networks
{
    using Element = Revit.Elements.Element;

    public class Duct
    {
        private Duct()
        {
            //Do not remove this, private constructor to prevent users from creating a new instance of this object in Dynamo
        }

        /// <summary>
        /// Creates a Duct in project document using line.
        /// </summary>
        /// <param name="mechanicalSystem">Mechanical System</param>
        /// <param name="ductType">Duct Type.</param>
        /// <param name="level">Level of the type</param>
        /// <param name="line">Line clue of the duct.</param>
        /// <returns>Duct element</returns>
        [NodeCategory("Create")]
        public static Element ByLine(Element mechanicalSystem, Element ductType, Element level, DynamoUnits.Line line)
        {
            // Reflection yields the declaring class and method, here "Duct.ByLine", which becomes
            // the transaction name; the other methods build theirs the same way.
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _system = mechanicalSystem.InternalElement as Autodesk.Revit.DB.Mechanical.MechanicalSystem;

            // The cast system is checked before any document work starts, outside the transaction.
            SystemServices.IsMechanicalSystem(_system);

            var _systemType = ductType.InternalElement as Autodesk.Revit.DB.Mechanical.DuctType;

            // The document comes from the duct type, so the level and system are expected to
            // belong to that same document.
            Document _document = _systemType.Document;

            var _level = level.InternalElement as Autodesk.Revit.DB.Level;

            TransactionEnsure(_document, transName);

            // The system's type id, not the system's own id, fills the system type argument,
            // followed by the duct type, the level and the line's converted end points.
            var _duct = Autodesk.Revit.DB.Mechanical.Duct.Create(_document, _system.GetTypeId(), _systemType.Id, _level.Id, line.StartPoint.ToXyz(true), line.EndPoint.ToXyz(true));

            TransactionClose();

            return _duct.ToDynamoType();
        }

        /// <summary>
        /// Set System Type from nodes lists.
        /// </summary>
        /// <param name="element">Revit element.</param>
        /// <param name="systemType">Duct System Type.</param>
        /// <returns>List Element</returns>
        public static List<Element> SetSystemType(List<Element> element, Element systemType)
        {
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            // OfType keeps only ducts, so other elements are skipped without error; for example,
            // two ducts and a pipe give two ducts to change.
            var _element = element.Select(x => x.InternalElement).OfType<Autodesk.Revit.DB.Mechanical.Duct>().ToList();

            var _systemType = systemType.InternalElement as Autodesk.Revit.DB.MEPSystemType;

            Document _document = _systemType.Document;

            TransactionEnsure(_document, transName);

            // A failure on one duct is swallowed, so one rejected duct doesn't stop the rest; the
            // input list is returned unchanged either way.
            _element.ForEach(x => { try { x.SetSystemType(_systemType.Id); } catch(Exception) { /* Nothing to catch */ } });

            TransactionClose();

            return element;
        }

        [NodeCategory("Query")]
        public static Element DuctType (Element duct)
        {
            var _duct = duct.InternalElement as Autodesk.Revit.DB.Mechanical.Duct;

            return _duct.DuctType.ToDynamoType();
        }

        public static Element Dimension(Element duct, double diameter)
        {
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _duct = duct.InternalElement as Autodesk.Revit.DB.Mechanical.Duct;

            Document _document = _duct.Document;

            TransactionEnsure(_document, transName);

            // Diameter
            Parameter _diameterParameter = _duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);

            // The value is scaled by the factor from the parameter's definition before Set; with a
            // factor of 2, an input of 150 is stored as 300.
            diameter *= _diameterParameter.Definition.ToInternalUnits();

            _diameterParameter.Set(diameter);

            TransactionClose();

            return duct;
        }

        public static Element Dimension(Element duct, double height, double width)
        {
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _duct = duct.InternalElement as Autodesk.Revit.DB.Mechanical.Duct;

            Document _document = _duct.Document;

            TransactionEnsure(_document, transName);

            // Height
            Parameter _heightParameter = _duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);

            // Height and width each use their own parameter's factor and are set one after the
            // other inside the same transaction.
            height *= _heightParameter.Definition.ToInternalUnits();

            _heightParameter.Set(height);

            //Width
            Parameter _widthParameter = _duct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);

            width *= _widthParameter.Definition.ToInternalUnits();

            _widthParameter.Set(width);

            TransactionClose();

            return duct;
        }
    }
}
