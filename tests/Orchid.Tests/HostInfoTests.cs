/*
 * Tests the culture, language, date, time-zone, version, folder and enum nodes against the running
 * host that Start.Host sets up. Cultures are handled as copies, so the number-format edits shown
 * here never change the culture they start from. Nodes given a null culture fall back to Revit's
 * own culture. Expected versions and folders are those of the host set up for the tests.
 */
using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Orchid.AdeskApp;
using Orchid.Common.Global;
using Revit.Runtime;
using AdeskDynamo = Orchid.AdeskApp.Dynamo;
using AdeskRevit = Orchid.AdeskApp.Revit;
using Xunit;

namespace Orchid.Tests
{
    public class HostInfoTests
    {
        /// <summary>
        /// Every test instance asks for the host before it calls any node.
        /// </summary>
        public HostInfoTests() => Start.Host();

        [Fact]
        public void CulturesAreCopiedEditedAndFoundByLanguage()
        {
            // Edit returns an editable copy of de-DE; SetNumber gives it 3 decimals, "." as
            // decimal separator and "," as group separator, so "1,234.5" reads as 1234.5.
            var culture = Culture.SetNumber(Culture.Edit(Culture.ByName("de-DE")), 3, ".", ",");
            Assert.Equal(1234.5, Orchid.Common.String.ToNumber("1,234.5", culture));
            // A culture is copied, not changed: a read-only one too.
            Assert.Equal(1234.5, Orchid.Common.String.ToNumber("1,234.5", Culture.SetNumber(Culture.ByName("de-DE"), 3, ".", ",")));
            // SetNumber returns a changed copy and leaves the culture it was given unchanged, so
            // the next parse still reads 1234.5.
            Culture.SetNumber(culture, 3, ",", ".");
            Assert.Equal(1234.5, Orchid.Common.String.ToNumber("1,234.5", culture));
            // An unknown culture name throws with this message.
            Assert.Equal("The type is not valid.", Assert.Throws<Exception>(() => Culture.ByName("not a culture!")).Message);
            // Language names are matched case-insensitively ("german"), and the LanguageType enum
            // gives the same culture.
            Assert.Equal("de-DE", Language.Culture("german").Name);
            Assert.Equal("de-DE", Language.Culture(LanguageType.German).Name);
            // An unknown language throws a different message from an unknown culture.
            Assert.Equal("The type was not found.", Assert.Throws<Exception>(() => Language.ByName("Klingon")).Message);
        }

        [Fact]
        public void CultureNodesWithoutACultureTakeRevits()
        {
            Assert.Equal(Language.Culture(AdeskRevit.Language()).Name, AdeskRevit.Culture.Name);
            // A null culture falls back to Revit's culture.
            Assert.Equal(AdeskRevit.Culture.Name, Culture.SetCurrencySymbol(null, "#").Name);
            Assert.Equal(2.5, Orchid.Common.String.ToNumber("2.5", null));
        }

        [Fact]
        public void DatesAndTimeZones()
        {
            // The given culture does not change today's date.
            Assert.Equal(System.DateTime.Today, Orchid.Common.Global.DateTime.Today(Culture.ByName("de-DE")));
            Assert.Equal(System.DateTime.Today, Orchid.Common.Global.DateTime.Now(Culture.ByName("en-US")).Date);
            Assert.Equal("UTC", Orchid.Common.Global.TimeZone.ById("UTC").Id);
            Assert.Equal("The type is not valid.", Assert.Throws<Exception>(() => Orchid.Common.Global.TimeZone.ById("Nowhere/Nothing")).Message);
        }

        [Fact]
        public void DynamoVersionsAndFolders()
        {
            Assert.Equal("3.3.0", AdeskDynamo.Version());
            Assert.Equal("3.3.0.6316", DynamoCore.VersionBuild);
            Assert.Equal("3.3.0", DynamoRevit.Version);
            // The Dynamo Revit 3.3 settings folder under AppData.
            var folder = $"{Start.AppData}\\Dynamo\\Dynamo Revit\\3.3";
            Assert.Equal(new[] { folder + "\\packages" }, AdeskDynamo.PackagesPath());
            Assert.Equal(new[] { folder + "\\definitions" }, AdeskDynamo.DefinitionsPath());
            // The graph id is the guid of the home workspace, given as a string.
            Assert.Equal(Guid.Parse(AdeskDynamo.GraphGuid()), Orchid.Host.DynamoRevitHost.ViewModel.HomeSpace.Guid);
            // The folder comes back without a trailing slash.
            Assert.Equal(AppContext.BaseDirectory.TrimEnd('/'), AdeskDynamo.ApplicationFolder());
        }

        [Fact]
        public void ScriptFileReaderReadsTheFile()
        {
            // The folder path ends with a slash, and the reader combines it with the file name.
            var folder = Directory.CreateTempSubdirectory("script").FullName + "/";
            File.WriteAllText(folder + "a.py", "print(1)");
            Assert.Equal("print(1)", Orchid.Common.Scripting.ScriptFileReader(folder, "a.py"));
        }

        [Fact]
        public void RevitVersionsAndEnumsComeFromTheApplication()
        {
            Assert.Equal("2025", AdeskRevit.Format);
            Assert.Equal("2025.3", AdeskRevit.Version);
            Assert.Equal("25.3.0.46", AdeskRevit.VersionBuild);
            Assert.Equal(Environment.UserName, AdeskRevit.Username);
            Assert.Equal(LanguageType.German, AdeskRevit.EnumByName("LanguageType", "German"));
            // Def resolves a "Type.Member" string to a Revit enum value.
            Assert.Equal(LanguageType.German, Util.Def("LanguageType.German"));
            Assert.Equal(LanguageType.French, Orchid.Internals.Enums.Revit("LanguageType.French"));
            // Dif resolves the same kind of string to one of Orchid's own enums.
            Assert.Equal(Orchid.RevitProject.Schedules.ScheduleFooter.Totals, Util.Dif("ScheduleFooter.Totals"));
            Assert.Equal("Could not find Nope among the loaded assemblies.", Assert.Throws<Exception>(() => Util.AssemblyByName("Nope")).Message);
            // The failure message names both the enum member looked for and the enum it was looked
            // up in.
            Assert.Equal("Could not find Forge in OrchidRB.", Assert.Throws<Exception>(() => Util.EnumByStringArgs("Spec", "Forge", "OrchidRB")).Message);
        }
    }
}
