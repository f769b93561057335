/*
 * Exercises the helpers that need no model: left-to-right arithmetic folds, text splitting and
 * matching, culture-aware number reading, data-flow gates, CSV round trips and the about text. The
 * constructor calls Start.Host, and xUnit builds a new class instance for each test, so every test
 * starts from a hosted environment. The CSV test writes its file under Start.AppData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Orchid.Common;
using Orchid.Common.Global;
using Xunit;

namespace Orchid.Tests
{
    public class CommonTests
    {
        public CommonTests() => Start.Host();

        [Fact]
        public void NumbersFoldLeftToRight()
        {
            // Subtraction and Division fold from the first argument: 10 - 3 - 2 = 5 and 100 / 5 /
            // 2 = 10. Folding from the right would give 9 and 40.
            Assert.Equal(5, Orchid.Common.Math.Subtraction(10, 3, 2));
            Assert.Equal(10, Orchid.Common.Math.Division(100, 5, 2));
            // The almost-zero limit lies between these two values: 5e-7 counts as zero, 1e-6 does
            // not.
            Assert.True(Number.IsAlmostZero(5e-7));
            Assert.False(Number.IsAlmostZero(1e-6));
            // Five random values, each expected between 0 and 10 inclusive.
            Assert.All(Orchid.Common.Math.RandomList(5, 10), x => Assert.InRange(x, 0, 10));
        }

        [Fact]
        public void TextNodes()
        {
            // Concat joins the two lists item by item: "a" with "c" and "b" with "d".
            Assert.Equal(new object[] { "ac", "bd" }, Orchid.Common.String.Concat(new List<string> { "a", "b" }, new List<string> { "c", "d" }).Cast<object>());
            // Each character of the second argument is a separator, and the empty piece between
            // the two semicolons is dropped.
            Assert.Equal(new[] { "a", "b", "c" }, Orchid.Common.String.Split("a,b;;c", ",;"));
            Assert.True(Orchid.Common.String.Contains("Hello", new List<string> { "ELL" }, true));
            // Without the third argument the match is case-sensitive, so "ELL" is not found in
            // "Hello".
            Assert.False(Orchid.Common.String.Contains("Hello", new List<string> { "ELL" }));
            Assert.Equal(typeof(int), Orchid.Common.String.ToType("System.Int32"));
        }

        [Fact]
        public void SubstringTakesTheEndAfterTheStart()
        {
            // The result keeps both delimiters. The end is searched only after the start, so two
            // equal quote marks enclose "hi" and do not match the same character.
            Assert.Equal("[ab]", Orchid.Common.String.Substring("x[ab]y", "[", "]"));
            Assert.Equal("\"hi\"", Orchid.Common.String.Substring("say \"hi\" now", "\"", "\""));
            // When the end delimiter is missing, the result is null rather than the rest of the
            // text.
            Assert.Null(Orchid.Common.String.Substring("x[ab", "[", "]"));
        }

        [Fact]
        public void ToNumberReadsTheCultureOrSaysWhyNot()
        {
            // In de-DE the dot groups thousands and the comma marks the decimals, so "1.234,5"
            // reads as 1234.5. A null culture still reads "7".
            Assert.Equal(1234.5, Orchid.Common.String.ToNumber("1.234,5", Culture.ByName("de-DE")));
            Assert.Equal(7, Orchid.Common.String.ToNumber("7", null));
            // Text that is not a number throws ArgumentException with this fixed message.
            var error = Assert.Throws<ArgumentException>(() => Orchid.Common.String.ToNumber("seven", null));
            Assert.Equal("The text is not a number.", error.Message);
        }

        [Fact]
        public void FlowHelpersPassOrHoldTheData()
        {
            // Circut with false holds the data back as null; with true it passes the same list on.
            Assert.Null(DataStream.Circut(new List<object> { 1, 2 }, false));
            Assert.Equal(new List<object> { 1, 2 }, DataStream.Circut(new List<object> { 1, 2 }, true));
            // With a start two seconds back, d2, the elapsed TimeSpan, is at least 2 s. The upper
            // bound of 60 allows for a slow run, and d0 echoes the input.
            var timer = DataStream.Timer("x", System.DateTime.Now.AddSeconds(-2));
            Assert.Equal("x", timer["d0"]);
            Assert.InRange(((TimeSpan)timer["d2"]).TotalSeconds, 2, 60);
        }

        [Fact]
        public void CsvReadsBackAsWrittenWithShortRowsPadded()
        {
            var table = Path.Combine(Start.AppData, "table");
            // The second row has one cell fewer than the first; reading back pads it with null to
            // the same width.
            Data.ExportCSV(table, ",", null, new[] { new object[] { "a", 1.5 }, new object[] { "b" } });
            var rows = Data.ImportCSV(table, ",", null).Cast<object[]>().ToList();
            Assert.Equal(new object[] { "a", 1.5 }, rows[0]);
            Assert.Equal(new object[] { "b", null }, rows[1]);
            // A cell holding the delimiter, a quote or a line break is quoted, and read back whole.
            Data.ExportCSV(table, ",", null, new[] { new object[] { "north, east", "say \"hi\"\nbye" } });
            Assert.Equal(new object[] { "north, east", "say \"hi\"\nbye" }, Data.ImportCSV(table, ",", null).Cast<object[]>().Single());
            // A file that does not exist throws FileNotFoundException instead of giving an empty
            // table.
            Assert.Throws<FileNotFoundException>(() => Data.ImportCSV(Path.Combine(Start.AppData, "none"), ",", null));
        }

        [Fact]
        public void AboutShowsTheLicence()
        {
            Assert.Contains("CC BY-ND 4.0", About.Info());
        }
    }
}
