/*
 * Checks the Dynamo host that Start.Host brings up once per run. It covers three things: startup
 * leaves the credential flag set, node names and the run mode react to nodes added to the home
 * workspace, and the sample script runs and prints. The host is static and shared by every test,
 * so any setting a test changes stays changed for the tests after it.
 */
using System;
using System.IO;
using System.Reflection;
using Dynamo.Models;
using Orchid.Host;
using Xunit;

namespace Orchid.Tests
{
    public class StartTests
    {
        public StartTests() => Start.Host();

        [Fact]
        public void StartupRunsTheAccessCheckAndLetsTheNodesRun()
        {
            // Credential is reached by reflection from the extension's assembly because Valid and
            // IsValid are non-public statics; the IsValid call only has to finish without
            // throwing.
            var credential = DynamoRevitHost.Extension.GetType().Assembly.GetType("Orchid.ViewExtension.Credential");
            var valid = credential.GetField("Valid", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.True((bool)valid.GetValue(null));
            credential.GetMethod("IsValid", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [Fact]
        public void OrchidNodesArePrefixedAndDocumentCloseTurnsTheRunToManual()
        {
            Assert.Equal("o|Math.Addition", DynamoRevitHost.AddNode("Orchid.Common.Math.Addition@double[]").Name);
            Assert.Equal("List.Sort", DynamoRevitHost.AddNode("DSCore.List.Sort@var[]..[]").Name);
            Assert.Equal(RunType.Automatic, DynamoRevitHost.ViewModel.HomeSpace.RunSettings.RunType);

            DynamoRevitHost.AddNode("Orchid.RevitProject.Common.Document.Close@Revit.Application.Document,bool");
            Assert.Equal(RunType.Manual, DynamoRevitHost.ViewModel.HomeSpace.RunSettings.RunType);
            // Puts the run type back to Automatic, because the host is shared and the check at the
            // top of this test expects it.
            DynamoRevitHost.ViewModel.HomeSpace.RunSettings.RunType = RunType.Automatic;
        }

        [Fact]
        public void TheSampleGraphRunsFromTheHost()
        {
            var watch = new StringWriter();
            DynamoRevitHost.Run(Path.Combine(AppContext.BaseDirectory, "Sample", "Graph.csx"), watch);
            // Output lines are picked by position, so any change in what the sample graph prints
            // shifts these indexes.
            var lines = watch.ToString().Split(Environment.NewLine);
            Assert.Equal("1234.5", lines[10]);
            Assert.Equal("[A1, a2, a10]", lines[13]);
            Assert.Equal("TimeZone : UTC", lines[18]);
            Assert.EndsWith("Graph.csx", lines[26]);
        }
    }
}
