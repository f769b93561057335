using System;
using System.IO;
using Orchid.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Orchid.Tests
{
    /// <summary>Starts the host once, on the sample model, with Dynamo's settings in a folder of the test's own.</summary>
    public static class Start
    {
        /// <summary>
        /// One temporary folder per test run, shared by every test.
        /// </summary>
        public static readonly string AppData = Directory.CreateTempSubdirectory("orchid").FullName;

        /// <summary>
        /// Lazy starts the host only once, however many test classes ask for it.
        /// </summary>
        private static readonly Lazy<bool> Started = new Lazy<bool>(() =>
        {
            // This must be set before the host starts, so Dynamo's settings land in the test
            // folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            DynamoRevitHost.Start(Path.Combine(AppContext.BaseDirectory, "Sample", "Model.json"));
            return true;
        });

        /// <summary>
        /// Reading Value is what forces the one-time start.
        /// </summary>
        public static void Host() => _ = Started.Value;

        /// <summary>Starts the host and makes a sample model the active document, as a user opening it in Revit.</summary>
        public static Autodesk.Revit.DB.Document Open(string model)
        {
            Host();
            var uiapp = RevitServices.Persistence.DocumentManager.Instance.CurrentUIApplication;
            var document = uiapp.Application.OpenDocumentFile(Path.Combine(AppContext.BaseDirectory, "Sample", model));
            // The opened model becomes the active document, which the nodes act on.
            uiapp.ActiveUIDocument = new Autodesk.Revit.UI.UIDocument(document);
            return document;
        }
    }
}
