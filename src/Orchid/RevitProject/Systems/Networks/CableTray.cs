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

    public class CableTray
    {
        private CableTray()
        {
            //Do not remove this, private constructor to prevent users from creating a new instance of this object in Dynamo
        }

        /// <summary>
        /// Creates a Cable Tray in project document using line.
        /// </summary>
        /// <param name="cableTrayType">Cable Tray Type.</param>
        /// <param name="level">Level of the cable tray</param>
        /// <param name="line">Line clue of the cable tray.</param>
        /// <returns>Cable Tray element</returns>
        [NodeCategory("Create")]
        public static Element ByLine(Element cableTrayType, Element level, DynamoUnits.Line line)
        {
            // Transaction name is "<class>.<method>", e.g. "CableTray.ByLine".
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _systemType = cableTrayType.InternalElement as Autodesk.Revit.DB.Electrical.CableTrayType;

            // The tray is created in the document that owns the tray type, so the level has to
            // come from that same document.
            Document _document = _systemType.Document;

            var _level = level.InternalElement as Autodesk.Revit.DB.Level;

            TransactionEnsure(_document, transName);

            // ToXyz(true) converts the line's end points from Dynamo units to Revit internal units
            // before creation.
            var _cableTray = Autodesk.Revit.DB.Electrical.CableTray.Create(_document, _systemType.Id, line.StartPoint.ToXyz(true), line.EndPoint.ToXyz(true), _level.Id);

            // Closed only after Create, so the new tray falls inside the transaction opened above.
            TransactionClose();

            return _cableTray.ToDynamoType();
        }

        /// <summary>
        /// Change cable tray dimension (Height x Width).
        /// </summary>
        /// <param name="cableTray">Cable Tray elements</param>
        /// <param name="height">Height of the cable tray</param>
        /// <param name="width">Width of the cable tray</param>
        public static Element Dimension(Element cableTray, double height, double width)
        {
            string transName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _cableTray = cableTray.InternalElement as Autodesk.Revit.DB.Electrical.CableTray;

            Document _document = _cableTray.Document;

            TransactionEnsure(_document, transName);

            // Height
            Parameter _heightParameter = _cableTray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM);

            // Scales the input by the factor from the parameter's definition; with a factor of
            // 1/304.8, a height of 300 is stored as about 0.984.
            height *= _heightParameter.Definition.ToInternalUnits();

            _heightParameter.Set(height);

            //Width
            Parameter _widthParameter = _cableTray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);

            // Width is set in the same transaction as height, so both changes go through together.
            width *= _widthParameter.Definition.ToInternalUnits();

            _widthParameter.Set(width);

            TransactionClose();

            return cableTray;
        }
    }
}
