// Stand-in for Dynamo's model, run settings, start-up parameters and execution events.
using System;

namespace Dynamo.Models
{
    public enum RunType
    {
        Manual,
        Automatic,
        Periodic
    }

    public class RunSettings
    {
        public RunType RunType { get; set; } = RunType.Automatic;
    }

    public class DynamoModel
    {
        public Dynamo.Graph.Workspaces.WorkspaceModel CurrentWorkspace { get; set; }

        /// <summary>The version of the host program Dynamo runs in.</summary>
        public string HostVersion { get; set; }
    }
}

namespace Dynamo.Extensions
{
    public class StartupParams
    {
        public StartupParams(Version dynamoVersion) { DynamoVersion = dynamoVersion; }

        public Version DynamoVersion { get; }
    }
}

namespace Dynamo.Events
{
    /// <summary>The run of a graph.</summary>
    public class ExecutionSession
    {
        public ExecutionSession(string currentWorkspacePath) { CurrentWorkspacePath = currentWorkspacePath; }

        public string CurrentWorkspacePath { get; }
    }

    public static class ExecutionEvents
    {
        /// <summary>The session of the graph that runs now; set before the graph runs.</summary>
        public static ExecutionSession ActiveSession { get; private set; }

        public static void OnGraphPreExecution(ExecutionSession session) => ActiveSession = session;

        public static void OnGraphPostExecution(ExecutionSession session) => ActiveSession = null;
    }
}
