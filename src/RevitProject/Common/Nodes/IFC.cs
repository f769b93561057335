/*
 * Supplies IFC export helpers. About returns fixed text on what to install for full IFC export
 * coverage. GetDefaultView collects every View3D in the given document and returns the first one
 * named "{3D}".
 */
namespace Orchid.RevitProject.Common
{
    #region Namespaces

    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Dynamo.Graph.Nodes;
    using Revit.Elements;
    using Newtonsoft.Json;
    using System;
    using System.Linq;

    #endregion


    /// <summary>
    /// Provides methods to export defined Revit elements to IFC
    /// </summary>
    public class IFC
    {
        #region Private Constructors

        /// <summary>
        /// The private constructor means the class is used only through its static members.
        /// </summary>
        private IFC()
        {
        }

        #endregion
    
        #region Query

        #region About

        /// <summary>
        /// Gets information of installation process 
        /// </summary>
        public static string About()
        {
            string message =
                "To get full coverage for IFC exporting, \n" +
                "please ensure the plugin \"IFC for Revit\"\n" +
                "is installed!\n\n" +
                "Please visit: \n" +
                "https://github.com/Autodesk/revit-ifc/releases";

            return message;
        }

        #endregion

        #endregion

        #region PRIVATE Methods

        #region GetView

        internal static View3D GetDefaultView(Autodesk.Revit.DB.Document document)
        {
            UIApplication uiapp = null;
            try
            {
                RevitCommandId commandId = RevitCommandId
                    .LookupPostableCommandId(PostableCommand.GraphicalDisplayModeWireframe);
                uiapp.PostCommand(commandId);
            }
            catch (Exception)
            {
            }

            // The class filter limits the collector to View3D elements before any name check.
            var collector = new ElementClassFilter(typeof(View3D));

            var element = new FilteredElementCollector(document)
                .WherePasses(collector);

            // The name match is exact. When no 3D view has that name, FirstOrDefault yields null,
            // so callers must handle a null result.
            var elements = element.OfType<View3D>().FirstOrDefault(x => x.Name == "{3D}");

            return elements;
        }

        #endregion

        #endregion

    }
}
