using System;
using System.Collections.Generic;
using System.Linq;

using Dynamo.Graph.Nodes;
using Orchid.Internals;

using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using Dynamo.Applications.Models;
using Dynamo.Graph.Workspaces;
using Dynamo.Events;



namespace Orchid.AdeskApp
{
    /// <summary>
    /// Orchid Dynamo assigning operations
    /// </summary>
    public class Dynamo
    {
        #region Private methods

        // To acces the current workspace.
        private static WorkspaceModel GetCurrentWorkspace()
        {
            RevitDynamoModel rdModel = global::Dynamo.Applications.DynamoRevit.RevitDynamoModel;
            WorkspaceModel ws = rdModel.CurrentWorkspace;

            return ws;
        }

        #endregion



        #region Public Methods

        /// <summary>
        /// Return the current workspace's Guid.
        /// </summary>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static string GraphGuid()
        {
            var ws = GetCurrentWorkspace();
            var guid = ws.Guid.ToString();
            return guid;
        }


        private Dynamo() { }


        #endregion



        #region Private Methods

        // Gets the assembly of DynamoCore used in the AppDomain
        private static Assembly GetDynamoCore()
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(x => x.GetName().Name == "DynamoCore");

            return assembly;
        }

        #endregion



        // Get the root directory of DynamoCore used in the AppDomain
        #region Public Methods

        /// <summary>
        /// Returns the current application's folder.
        /// </summary>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static string ApplicationFolder()
        {
            return Path.GetDirectoryName(GetDynamoCore().Location);
        }

        #endregion


        // Get the versions of DynamoCore used in the AppDomain
        #region Public Methods

        // Get the version of DynamoCore used in the AppDomain
        private static Version DynamoApplicationVersion()
        {
            var assembly = GetDynamoCore();
            return assembly.GetName().Version;
        }

        /// <summary>
        /// Return the used Dynamo version.
        /// </summary>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static string Version()
        {
            var appVersion = DynamoApplicationVersion();
            var mayor = appVersion.Major;
            var minor = appVersion.Minor;
            var build = appVersion.Build;

            return string.Format("{0}.{1}.{2}", mayor, minor, build);
        }

        /// <summary>
        /// Returns the used Dynamo version and build number.
        /// </summary>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static string VersionBuild() => DynamoApplicationVersion().ToString();

        #endregion



        #region Internal Methods
        // Path values from the AppDomain
        internal static List<string> PresetDynamoPath()
        {
            // Acquires Dynamo Version number
            string assemblyVersionString = null;
            bool isSandbox = false;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.FullName.Contains("DynamoServices"))
                {
                    var v = FileVersionInfo.GetVersionInfo(assembly.Location);
                    assemblyVersionString = v.FileMajorPart.ToString() + "." + v.FileMinorPart.ToString();
                }
                if (assembly.FullName.Contains("DynamoSandbox"))
                {
                    isSandbox = true;
                }
            }

            // Acquires the Settings.xml file
            string dynamoFolder = "Dynamo\\Dynamo Revit";
            if (isSandbox)
            {
                dynamoFolder = "Dynamo\\Dynamo Core";
            }

            string appdataFolder =
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string commonFolder =
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            var locationList = new List<string>();
            var appdataLocation = new[] { appdataFolder, dynamoFolder, assemblyVersionString, "DynamoSettings.xml" };
            var commonLocation = new[] { commonFolder, dynamoFolder, assemblyVersionString, "DynamoSettings.xml" };
            locationList.Add(string.Join("\\", appdataLocation));
            locationList.Add(string.Join("\\", commonLocation));

            string settingsPath = null;
            foreach (string location in locationList)
            {
                if (File.Exists(location))
                {
                    settingsPath = location;
                    break;
                }
            }

            // Parses the XML data
            var xmlDoc = new XmlDocument();
            var xPath = new List<string>();
            xmlDoc.Load(settingsPath);
            XmlNode xmlNode = xmlDoc.DocumentElement.SelectSingleNode("CustomPackageFolders");
            foreach (XmlNode node in xmlNode)
            {
                xPath.Add(node.InnerText);
            }

            return xPath;
        }

        #endregion


        #region Public Methods
        /// <summary>
        /// Returns the active packages directories.
        /// </summary>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static List<string> PackagesPath()
        {
            var packagesPath = PresetDynamoPath().Cast<string>()
                .Select(r => r + "\\packages").ToList();

            return packagesPath;
        }

        /// <summary>
        /// Returns the active definitions directories.
        /// </summary>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static List<string> DefinitionsPath()
        {
            var definitionsPath = PresetDynamoPath().Cast<string>()
                .Select(r => r + "\\definitions").ToList();
            
            return definitionsPath;
        }
        #endregion


        // Current active definition path
        #region Public Methods
        /// <summary>
        /// Returns the current definition's path.
        /// </summary>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static string GraphPath()
        {
            return ExecutionEvents.ActiveSession.CurrentWorkspacePath;
        }

        #endregion



    }
}
