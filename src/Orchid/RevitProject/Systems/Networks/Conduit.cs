using Autodesk.Revit.DB;
using DynamoUnits = Autodesk.DesignScript.Geometry;
using Revit.Elements;
using Autodesk.DesignScript.Runtime;
using Revit.GeometryConversion;
using Dynamo.Graph.Nodes;
using System;
using System.Linq;
using System.Reflection;
using SystemIO = System.IO;
using Parameter = Autodesk.Revit.DB.Parameter;

using static Orchid.Internals.Services;
using static Orchid.Internals.Convert;
using static Orchid.Internals.Specimens;

namespace Orchid.RevitProject.Systems.Networks
{
    using Element = Revit.Elements.Element;

    /// <summary>
    /// Dynamo nodes for creating and sizing conduits.
    /// </summary>
    public class Conduit
    {
        private Conduit()
        {
            //Do not remove this, private constructor to prevent users from creating a new instance of this object in Dynamo
        }

        /// <summary>
        /// Creates a Conduit element in project document using line.
        /// </summary>
        /// <param name="conduitType">Conduit Type.</param>
        /// <param name="level">Level of the conduit</param>
        /// <param name="line">Line clue of the conduit.</param>
        /// <returns>Conduit element</returns>
        [NodeCategory("Create")]
        public static Element ByLine(Element conduitType, Element level, DynamoUnits.Line line)
        {
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _systemType = conduitType.InternalElement as Autodesk.Revit.DB.Electrical.ConduitType;

            // The conduit is created in the document that owns the conduit type.
            Document _document = _systemType.Document;

            var _level = level.InternalElement as Autodesk.Revit.DB.Level;

            TransactionEnsure(_document, transName);

            // Argument order here is type, start, end, level; duct and pipe creation put the level
            // before the points.
            var _conduit = Autodesk.Revit.DB.Electrical.Conduit.Create(_document, _systemType.Id, line.StartPoint.ToXyz(true), line.EndPoint.ToXyz(true), _level.Id);

            TransactionClose();

            return _conduit.ToDynamoType();
        }

        /// <summary>
        /// Change conduit dimension (Diameter).
        /// </summary>
        /// <param name="conduit">Conduit element</param>
        /// <param name="diameter">Diameter of the conduit</param>
        public static Element Dimension(Element conduit, double diameter)
        {
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _conduit = conduit.InternalElement as Autodesk.Revit.DB.Electrical.Conduit;

            Document _document = _conduit.Document;

            TransactionEnsure(_document, transName);

            // Diameter
            Parameter _diameterParameter = _conduit.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM);

            // Set takes internal units, so the input is scaled first; with a factor of 1/304.8, a
            // diameter of 25 is stored as about 0.082.
            diameter *= _diameterParameter.Definition.ToInternalUnits();

            _diameterParameter.Set(diameter);

            TransactionClose();

            return conduit;
        }
    }
}
