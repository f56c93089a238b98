/*
 * Tests the resx code generation task and the named-placeholder helpers. Generate writes a .resx
 * under Res/Text, runs the task with root namespace App, and returns the Designer file written
 * next to it.
 */
using System;
using System.Globalization;
using System.IO;
using Galmeria.Common.ResxCodeGenerator;
using Galmeria.Common.StringFormatUtils;
using Microsoft.Build.Utilities;
using Xunit;

namespace ResxCodeGenerator.Tests {
    public class GenerateResxCodeTaskTests {
        /// <summary>
        /// Every call reuses the same paths relative to the working directory, so each run
        /// overwrites the last.
        /// </summary>
        private static string Generate(string data) {
            Directory.CreateDirectory("Res/Text");
            File.WriteAllText("Res/Text/Strings.resx", $"<root>{data}</root>");
            new GenerateResxCodeTask {
                InputFile = new TaskItem("Res/Text/Strings.resx"), RootNamespace = new TaskItem("App")
            }.Execute();
            return File.ReadAllText("Res/Text/Strings.Designer.cs");
        }

        [Fact]
        public void ExecuteWritesAccessorClassBesideResx() {
            var code = Generate("<data name=\"Title\"><value>Hi</value></data>"
                                + "<data name=\"Greet\"><value>Hi {name} {count:D3} {name}</value></data>");
            // The expected namespace is the root namespace plus the folder path, Res/Text becoming
            // Res.Text.
            Assert.Contains("namespace App.Res.Text {", code);
            Assert.Contains("public class Strings {", code);
            Assert.Contains("ResourceManager(\"App.Res.Text.Strings\"", code);
            Assert.Contains("public static string Title {", code);
            // The repeated name gives one parameter, and the D3 format is not part of the
            // signature.
            Assert.Contains("public static string Greet(object name, object count)", code);
        }

        [Fact]
        public void ExecuteThrowsOnEntryWithoutValue() {
            // The reader gives a null Value for a data element without a value child.
            Assert.Throws<NullReferenceException>(() => Generate("<data name=\"Empty\"></data>"));
        }

        [Fact]
        public void GeneratedClassReadsResources() {
            Assert.Equal("Plain text", Strings.Plain);
            Assert.Equal("Ann has 007 new, Ann", Strings.Inbox("Ann", 7));
            // A null argument is expected to be rejected with its parameter name.
            Assert.Equal("count", Assert.Throws<ArgumentNullException>(() => Strings.Inbox("Ann", null)).ParamName);
            Strings.Culture = new CultureInfo("de");
            Assert.Equal("Schlichter Text", Strings.Plain);
        }

        [Theory]
        [InlineData("Hi {name}, {count:D3} ({name}) {{x}}", "name,count", "Hi {0}, {1:D3} ({0}) {{x}}")]
        [InlineData("Total {0} {{{x,-5}}}", "x", "Total {0} {{{0,-5}}}")]
        [InlineData("{{name}} }}", "", "{{name}} }}")]
        public void PlaceholdersAreNamedAndNumbered(string format, string names, string numbered) {
            var arguments = StringFormatUtils.GetArguments(format);
            Assert.Equal(names, string.Join(",", arguments));
            var indices = new System.Collections.Generic.Dictionary<string, int>();
            foreach (var argument in arguments) {
                // Indices follow first appearance, so name gets 0 and count gets 1, matching {0}
                // and {1:D3}.
                indices[argument] = indices.Count;
            }
            // In the second case, {{{x,-5}}} splits into {{, then {x,-5} becoming {0,-5}, then }}.
            // The literal {0} starts with a digit, so it is not a name.
            Assert.Equal(numbered, StringFormatUtils.ReplaceNamedArgumentsByDigits(format, indices));
        }
    }
}
