/*
 * Exposes the Dynamo for Revit host version as Query nodes, read from the DynamoModel held by the
 * view extension.
 */
using System;
using Dynamo.Graph.Nodes;
using Dynamo.Models;
using Revit.Elements;

namespace Orchid.AdeskApp
{
    public class DynamoRevit
    {
        private DynamoRevit()
        {
        }

        /// <summary>
        /// This is captured once, on first use of the class, so it keeps whatever DynamoModelRef
        /// held at that moment.
        /// </summary>
        private static readonly DynamoModel m_dynamoModel = ViewExtension.ViewExtension.DynamoModelRef;

        /// <summary>
        /// Get Dynamo for Revit version.
        /// </summary>
        [NodeCategory("Query")]
        public static String Version
        {
            get
            {
                var v = m_dynamoModel.HostVersion.Split('.');
                return $"{v[0]}.{v[1]}.{v[2]}";
            }
        }

        /// <summary>
        /// Get Dynamo for Revit version build.
        /// </summary>
        [NodeCategory("Query")]
        public static String VersionBuild => m_dynamoModel.HostVersion;
    }
}
