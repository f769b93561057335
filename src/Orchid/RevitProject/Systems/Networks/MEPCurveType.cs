using Autodesk.Revit.DB;
using DynamoUnits = Autodesk.DesignScript.Geometry;
using Revit.Elements;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Revit;
using System;
using System.Linq;
using SystemIO = System.IO;
using static Orchid.RevitProject.Common.Document;

using static Orchid.Internals.Services;
using static Orchid.Internals.Convert;

namespace Orchid.RevitProject.Systems.Networks
{
    public class MEPCurveType
    {
        /// <summary>
        /// As the only constructor, it blocks creating or subclassing this class elsewhere;
        /// removing it restores a public default constructor.
        /// </summary>
        private MEPCurveType()
        {
            //Do not remove this, private constructor to prevent users from creating a new instance of this object in Dynamo
        }
    }
}
