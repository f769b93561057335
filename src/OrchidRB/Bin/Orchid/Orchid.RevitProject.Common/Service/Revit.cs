using System;

using Autodesk.Revit.UI;

using Dynamo.Graph.Nodes;

using RevitServices.Persistence;

// ReSharper disable InconsistentNaming

namespace Orchid.Common
{
    public class Revit
    {
        /// <summary>
        /// Reference to the UIApplication.
        /// </summary>
        private static readonly UIApplication _uiapp = DocumentManager.Instance.CurrentUIApplication;

        private Revit() { }

        /// <summary>
        /// Retrieves the host Revit application format.
        /// </summary>
        /// <returns>A string representing the format of Revit for example "2024"</returns>
        [NodeCategory("Query")]
        public static string Format()
            => _uiapp.Application.VersionNumber;

        /// <summary>
        /// Retrieves the version of the host Revit application.
        /// </summary>
        /// <returns>A string representing the version of Revit for example "2024.2"</returns>
        [NodeCategory("Query")]
        public static string Version()
            => _uiapp.Application.SubVersionNumber;

        /// <summary> Retrieves the build number of the host Revit application.</summary>
        /// <returns>The build number as a string.</returns>
        [NodeCategory("Query")]
        public static string VersionBuild()
            => _uiapp.Application.VersionBuild;

        /// <summary>
        /// Retrieves the username of the currently logged-in user.
        /// </summary>
        /// <returns>The username of the current user.</returns>
        [NodeCategory("Query")]
        public static string Username()
            => _uiapp.Application.Username;
    }
}
