/*
 * Exposes facts about the running Revit application as Dynamo nodes: install folder, version
 * strings, user name, language and culture, plus a lookup of Revit API enum values by type and
 * member name. Most members read two static fields captured from the document manager's current UI
 * application when the type is first initialised.
 */
using System;

using Dynamo.Graph.Nodes;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Revit.Runtime;
using RevitServices.Persistence;
using Orchid.Common.Global;
using Orchid.Internals;

namespace Orchid.AdeskApp
{
    /// <summary>
    /// Orchid Revit application operations
    /// </summary>
    public class Revit
    {
        #region Constructors
        private Revit() { }
        #endregion

        #region Node Methods
        [NodeCategory("Query")]
        public static string ApplicationFolder()
        {
            var proc = System.Diagnostics.Process.GetCurrentProcess();
            // Folder of the host process's main executable.
            return System.IO.Path.GetDirectoryName(proc.MainModule.FileName);
        }
        #endregion

        #region Properties
        public static string Format => _uiapp.Application.VersionNumber;
        public static string Version => _uiapp.Application.SubVersionNumber;
        public static string VersionBuild => _uiapp.Application.VersionBuild;
        public static string Username => _uiapp.Application.Username;

        [NodeCategory("Query")]
        public static Culture Culture
        {
            get
            {
                string langPatch = Services.PatchCulture(_app.Language);

                return new Culture(System.Globalization.CultureInfo.GetCultureInfo(langPatch));
            }
        }
        #endregion


        [NodeCategory("Query")]
        public static LanguageType Language()
        {
            return _app.Language;
        }

        [NodeCategory("Query")]
        public static object
            EnumByName(string enumType, string valueName)
        {
            // Resolves the named type inside the RevitAPI assembly, then the named member of that
            // type.
            var revitAssembly = Util.AssemblyByName("RevitAPI");
            var enumAssembly = Util.TypeByName(enumType, revitAssembly);
            var enumValue = Util.EnumByName(valueName, enumAssembly);
            return enumValue;
        }

        #region Private Members
        /// <summary>
        /// Declared before _app because static initialisers run in textual order and _app reads
        /// this field.
        /// </summary>
        private static readonly UIApplication _uiapp =
            DocumentManager.Instance.CurrentUIApplication;
        private static readonly Autodesk.Revit.ApplicationServices.Application _app =
            _uiapp.Application;
        #endregion

    }
}
