// The start, a stand-in for Dynamo for Revit: opens a model file in the stand-in Revit, sets DynamoRevit's
// document manager, loads Orchid's view extension from the package's view-extension definition file
// (Startup runs Orchid's access check, Loaded hooks the workspace), runs a graph written as a C# script
// and closes the open transaction at the end of the run.
// Usage: dotnet run --project stubs/Host -- MODEL.json GRAPH.csx
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.UI;
using Dynamo.Applications.Models;
using Dynamo.Events;
using Dynamo.Graph.Nodes;
using Dynamo.Graph.Workspaces;
using Dynamo.ViewModels;
using Dynamo.Wpf.Extensions;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using RevitServices.Persistence;
using RevitServices.Transactions;

namespace Orchid.Host
{
    public static class DynamoRevitHost
    {
        public static DynamoViewModel ViewModel { get; private set; }

        public static IViewExtension Extension { get; private set; }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: OrchidHost MODEL.json GRAPH.csx");
                Environment.Exit(2);
            }
            Start(args[0]);
            Run(args[1], Console.Out);
        }

        /// <summary>Opens the model and loads Orchid, as Dynamo for Revit does when it starts.</summary>
        public static void Start(string modelPath)
        {
            var uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            uiapp.ActiveUIDocument = new UIDocument(uiapp.Application.OpenDocumentFile(modelPath));
            DocumentManager.Instance.CurrentUIApplication = uiapp;

            var model = new RevitDynamoModel
            {
                CurrentWorkspace = new HomeWorkspaceModel(),
                HostVersion = typeof(RevitDynamoModel).Assembly.GetName().Version.ToString()
            };
            Dynamo.Applications.DynamoRevit.RevitDynamoModel = model;
            ViewModel = new DynamoViewModel(model);
            WriteSettings();

            Extension = LoadViewExtension(Path.Combine(AppContext.BaseDirectory, "OrchidRB_ViewExtensionDefinition.xml"));
            Extension.Startup(new ViewStartupParams(typeof(Dynamo.Models.DynamoModel).Assembly.GetName().Version));
            Extension.Loaded(new ViewLoadedParams(new Dynamo.Controls.DynamoView { DataContext = ViewModel }));
        }

        /// <summary>Places a library node in the workspace, by its creation name.</summary>
        public static NodeModel AddNode(string creationName)
        {
            var node = new NodeModel(creationName);
            ViewModel.Model.CurrentWorkspace.AddAndRegisterNode(node);
            return node;
        }

        /// <summary>Runs a graph script; its Watch nodes print to the writer.</summary>
        public static void Run(string graphPath, TextWriter watch)
        {
            var session = new ExecutionSession(Path.GetFullPath(graphPath));
            ExecutionEvents.OnGraphPreExecution(session);
            try
            {
                var options = ScriptOptions.Default
                    .AddReferences(Extension.GetType().Assembly, typeof(Autodesk.Revit.DB.Document).Assembly,
                        typeof(NodeModel).Assembly, typeof(RevitDynamoModel).Assembly,
                        typeof(Autodesk.DesignScript.Runtime.MultiReturnAttribute).Assembly)
                    .AddImports("System", "System.Collections.Generic", "System.Linq");
                CSharpScript.RunAsync(File.ReadAllText(graphPath), options, new Graph(watch), typeof(Graph)).GetAwaiter().GetResult();
            }
            finally
            {
                TransactionManager.Instance.ForceCloseTransaction();
                ExecutionEvents.OnGraphPostExecution(session);
            }
        }

        // Dynamo keeps its preferences in <AppData>\Dynamo\Dynamo Revit\<major.minor>\DynamoSettings.xml
        // and writes them on its first start, with its own folder as the package folder.
        private static void WriteSettings()
        {
            var services = typeof(Autodesk.DesignScript.Runtime.MultiReturnAttribute).Assembly.Location;
            var version = FileVersionInfo.GetVersionInfo(services);
            var folder = string.Join("\\", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Dynamo\\Dynamo Revit", $"{version.FileMajorPart}.{version.FileMinorPart}");
            var file = folder + "\\DynamoSettings.xml";
            if (File.Exists(file)) return;
            new XDocument(new XElement("PreferenceSettings",
                new XElement("CustomPackageFolders", new XElement("string", folder)))).Save(file);
        }

        private static IViewExtension LoadViewExtension(string definitionPath)
        {
            var definition = XDocument.Load(definitionPath).Root;
            var assemblyPath = Path.Combine(Path.GetDirectoryName(definitionPath), definition.Element("AssemblyPath").Value);
            var type = Assembly.LoadFrom(assemblyPath).GetType(definition.Element("TypeName").Value, true);
            return (IViewExtension)Activator.CreateInstance(type);
        }
    }

    /// <summary>What a graph script sees: Dynamo's Watch node and the workspace.</summary>
    public class Graph
    {
        private readonly TextWriter writer;

        public Graph(TextWriter writer) { this.writer = writer; }

        /// <summary>Prints a value as Dynamo's Watch node shows it, and passes it on.</summary>
        public object Watch(object value)
        {
            writer.WriteLine(Show(value));
            return value;
        }

        public NodeModel AddNode(string creationName) => DynamoRevitHost.AddNode(creationName);

        /// <summary>The run type of the home workspace, as Dynamo's run bar shows it.</summary>
        public Dynamo.Models.RunType RunType => DynamoRevitHost.ViewModel.HomeSpace.RunSettings.RunType;

        public static string Show(object value)
        {
            switch (value)
            {
                case null: return "null";
                case string text: return text;
                case IDictionary map: return "{" + string.Join(", ", map.Keys.Cast<object>().Select(k => $"{k}: {Show(map[k])}")) + "}";
                case IEnumerable items: return "[" + string.Join(", ", items.Cast<object>().Select(Show)) + "]";
                case IFormattable number: return number.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }
    }
}
