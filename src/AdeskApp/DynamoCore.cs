/*
 * Exposes the running Dynamo version as Query nodes, read from the StartupParams held by the view
 * extension.
 */
using System;

using Dynamo.Extensions;
using Dynamo.Graph.Nodes;
using Revit.Elements;

namespace Orchid.AdeskApp
{
    public class DynamoCore
    {
        private DynamoCore()
        {
        }

        /// <summary>
        /// This is captured once, on first use of the class. If StartupParamsRef is still null at
        /// that point, both getters throw NullReferenceException.
        /// </summary>
        private static readonly StartupParams m_startupParams = ViewExtension.ViewExtension.StartupParamsRef;

        /// <summary>
        /// Get Dynamo version.
        /// </summary>
        [NodeCategory("Query")]
        public static String Version
        {
            get
            {
                var v = m_startupParams.DynamoVersion;
                return $"{v.Major}.{v.Minor}.{v.Build}";
            }
        }

        /// <summary>
        /// Get Dynamo version build.
        /// </summary>
        [NodeCategory("Query")]
        public static String VersionBuild => m_startupParams.DynamoVersion.ToString();
    }
}
