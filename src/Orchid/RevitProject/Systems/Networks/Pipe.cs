/*
 * Dynamo nodes that create pipes from lines and change their system type or size. Each writing
 * method takes its document from a passed element and opens work with TransactionEnsure under a
 * "Class.Method" name such as "Pipe.Dimension". It changes the model and then calls
 * TransactionClose. Elements come in as Dynamo wrappers and are cast back through InternalElement.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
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
using Autodesk.Revit.DB.Plumbing;

namespace Orchid.RevitProject.Systems.Networks
{
    using Element = Revit.Elements.Element;

    public class Pipe
    {
        private Pipe()
        {
            //Do not remove this, private constructor to prevent users from creating a new instance of this object in Dynamo
        }

        /// <summary>
        /// Creates a Pipe in project document using line.
        /// </summary>
        /// <param name="mechanicalSystem">Piping System</param>
        /// <param name="ductType">Pipe Type.</param>
        /// <param name="level">Level of the type</param>
        /// <param name="line">Line clue of the pipe.</param>
        /// <returns>Pipe element</returns>
        [NodeCategory("Create")]
        public static Element ByLine(Element mechanicalSystem, Element ductType, Element level, DynamoUnits.Line line)
        {
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            // The parameter named mechanicalSystem is cast to PipingSystem; any other element kind
            // gives null here.
            var _system = mechanicalSystem.InternalElement as Autodesk.Revit.DB.Plumbing.PipingSystem;

            // The system is checked before the document is read or the transaction is opened.
            SystemServices.IsPipingSystem(_system);

            var _systemType = ductType.InternalElement as Autodesk.Revit.DB.Plumbing.PipeType;

            Document _document = _systemType.Document;

            var _level = level.InternalElement as Autodesk.Revit.DB.Level;

            TransactionEnsure(_document, transName);

            // Pipe.Create takes the piping system's type id, the pipe type, the level and the
            // line's two end points converted by ToXyz.
            var _duct = Autodesk.Revit.DB.Plumbing.Pipe.Create(_document, _system.GetTypeId(), _systemType.Id, _level.Id, line.StartPoint.ToXyz(true), line.EndPoint.ToXyz(true));

            TransactionClose();

            return _duct.ToDynamoType();
        }

        /// <summary>
        /// Set System Type from nodes lists.
        /// </summary>
        /// <param name="element">Revit element.</param>
        /// <param name="systemType">Piping System Type.</param>
        /// <returns>List Element</returns>
        public static List<Element> SetSystemType(List<Element> element, Element systemType)
        {
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            // Only Pipe elements pass OfType; other entries stay in the returned list but are
            // never changed.
            var _element = element.Select(x => x.InternalElement).OfType<Autodesk.Revit.DB.Plumbing.Pipe>().ToList();

            var _systemType = systemType.InternalElement as Autodesk.Revit.DB.MEPSystemType;

            Document _document = _systemType.Document;

            TransactionEnsure(_document, transName);

            // A pipe whose SetSystemType throws is left as it was while the loop goes on to the
            // next one.
            _element.ForEach(x => { try { x.SetSystemType(_systemType.Id); } catch (Exception) { /* Nothing to catch */ } });

            TransactionClose();

            return element;
        }

        public static Element Dimension(Element pipe, double diameter)
        {
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _pipe = pipe.InternalElement as Autodesk.Revit.DB.Plumbing.Pipe;

            Document _document = _pipe.Document;

            TransactionEnsure(_document, transName);

            // Diameter
            Parameter _diameterParameter = _pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);

            // The input is multiplied by the factor from the diameter parameter's definition
            // before it is stored.
            diameter *= _diameterParameter.Definition.ToInternalUnits();

            _diameterParameter.Set(diameter);

            TransactionClose();

            return pipe;
        }

        public static Element Dimension(Element pipe, double height, double width)
        {
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _pipe = pipe.InternalElement as Autodesk.Revit.DB.Plumbing.Pipe;

            Document _document = _pipe.Document;

            TransactionEnsure(_document, transName);

            // Height
            Parameter _heightParameter = _pipe.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);

            // Unlike the diameter overload, this tolerates a missing parameter. If the pipe has no
            // curve height parameter, the null-conditional chain yields null, the factor falls
            // back to 1 and Set is skipped.
            height *= _heightParameter?.Definition.ToInternalUnits() ?? 1;

            _heightParameter?.Set(height);

            //Width
            Parameter _widthParameter = _pipe.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);

            // Width follows the same null-tolerant path; when both parameters are absent, the
            // transaction still opens and closes with nothing written.
            width *= _widthParameter?.Definition.ToInternalUnits() ?? 1;

            _widthParameter?.Set(width);

            TransactionClose();

            return pipe;
        }
    }
}
