// A sample graph: each line is a node wired the way a Dynamo graph wires it, each Watch a Watch node.
using Orchid.Common;
using Orchid.Common.Global;

// The start: Orchid's view extension renames the Orchid nodes placed in the workspace.
Watch(AddNode("Orchid.Common.Math.Addition@double[]").Name);
Watch(AddNode("Orchid.RevitProject.Common.Document.Close@Revit.Application.Document,bool").Name);
Watch(RunType);

// Numbers
Watch(Orchid.Common.Math.Subtraction(10, 3, 2));
Watch(Orchid.Common.Math.Division(100, 5, 2));
Watch(Number.IsAlmostZero(5e-7));
Watch(Number.ToInteger(2.9));

// Text
Watch(Orchid.Common.String.Concat(new List<string> { "a", "b" }, new List<string> { "c", "d" }));
Watch(Orchid.Common.String.Split("a,b;;c", ",;"));
Watch(Orchid.Common.String.Substring("x[ab]y", "[", "]"));
Watch(Orchid.Common.String.ToNumber("1.234,5", Culture.ByName("de-DE")));

// Lists
Watch(Orchid.Common.List.Clean(new List<object> { 1, null, "", new List<object>() }, null));
Watch(Orchid.Common.List.Sort(new List<object> { 3, new List<object> { 2, 1 }, 1 }));
Watch(Orchid.Common.List.SortNatural(new List<object> { "a10", "a2", "A1" }));
Watch(Orchid.Common.List.GroupByKey(new List<object> { "a", "b", "c" }, new List<object> { 2, 1, 2 }));
Watch(Orchid.Common.List.IndexOf(new List<object> { new List<object> { 1, 2 }, new List<object> { 3, 1 } }, 1));

// Culture, dates and time zones
Watch(Culture.SetNumber(Culture.Edit(Culture.ByName("de-DE")), 3, ".", ",").Name);
Watch(Orchid.AdeskApp.Language.Culture("German"));
Watch(Orchid.Common.Global.TimeZone.ById("UTC"));
Watch(Orchid.Common.Global.DateTime.Today(null).ToString("yyyy-MM-dd"));

// Flow
Watch(DataStream.Circut(new List<object> { 1, 2 }, true));

// Dynamo and Revit
Watch(Orchid.AdeskApp.Dynamo.Version());
Watch(Orchid.AdeskApp.DynamoCore.VersionBuild);
Watch(Orchid.AdeskApp.DynamoRevit.Version);
Watch(Orchid.AdeskApp.Dynamo.PackagesPath());
Watch(Orchid.AdeskApp.Dynamo.GraphPath());
Watch(Orchid.AdeskApp.Revit.Format);
Watch(Orchid.AdeskApp.Revit.Version);
Watch(Orchid.AdeskApp.Revit.EnumByName("LanguageType", "German"));
Watch(Orchid.Internals.Enums.Revit("LanguageType.French"));
Watch(Orchid.About.Info().Split('\n')[0]);
