/*
 * Reads a .resx file and writes a sibling .Designer.cs file containing a strongly typed resource
 * class. Execute works out the namespace, class name and file path from the InputFile item spec.
 * It then drives StringsResxGenerator through one StreamWriter in a fixed order: header and
 * ResourceManager plumbing first, one member per resource entry next, and the closing braces last.
 * Entries whose value yields no format arguments become string properties. The others become
 * methods with one object parameter per argument, which map argument names to positions before
 * calling string.Format.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Galmeria.Common.Guard;
using JetBrains.Annotations;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Resx.Resources;

namespace Galmeria.Common.ResxCodeGenerator {
    /// <summary>
    /// MSBuild task; both item properties default to empty TaskItems, so the Required checks are
    /// what force callers to supply real values.
    /// </summary>
    [PublicAPI]
    public sealed class GenerateResxCodeTask : Task {
        [Required]
        public ITaskItem InputFile { get; set; } = new TaskItem();

        [Required]
        public ITaskItem RootNamespace { get; set; } = new TaskItem();

        /// <summary>
        /// Reports success only by reaching the end; null keys or values and I/O problems throw
        /// instead of returning false.
        /// </summary>
        public override bool Execute() {
            var resourceNamespace = GetResourceNamespace();
            var resourceClass = GetResourceClass();
            var resourceFile = GetResourceFile();
            // For example, "Resources/Strings.resx" becomes "Resources/Strings.Designer.cs",
            // overwriting any existing file.
            var generatedFile = Path.ChangeExtension(resourceFile, ".Designer.cs");
            ThrowIf.Variable.IsNull(generatedFile, nameof(generatedFile));

            using (var streamWriter = new StreamWriter(generatedFile))
            using (var resxReader = new ResXResourceReader(resourceFile)) {
                // Must run before any entry is written, because it opens the namespace and class
                // braces that CloseBaseCode later closes.
                StringsResxGenerator.AddBaseCode(streamWriter, resourceNamespace, resourceClass);
                foreach (DictionaryEntry entry in resxReader) {
                    ThrowIf.Variable.IsNull(entry.Value, nameof(entry.Value));
                    ThrowIf.Variable.IsNull(entry.Key, nameof(entry.Key));
                    // The argument count alone decides whether the entry becomes a property or a
                    // method.
                    var arguments = StringFormatUtils.StringFormatUtils.GetArguments(entry.Value.ToString());
                    if (arguments.Count == 0) {
                        StringsResxGenerator.AddProperty(streamWriter, entry.Key.ToString());
                    } else {
                        StringsResxGenerator.AddMethod(streamWriter, entry.Key.ToString(), arguments);
                    }
                }
                StringsResxGenerator.CloseBaseCode(streamWriter);
                return true;
            }
        }

        /// <summary>
        /// Turns the input file's directory into namespace segments appended to the root namespace.
        /// </summary>
        private string GetResourceNamespace() {
            var rootNamespace = RootNamespace.ItemSpec ?? string.Empty;
            var path = Path
                    .GetDirectoryName(InputFile.ItemSpec)
                    ?.Replace('\\', '.')
                    .Replace('/', '.')
                ;
            // For example, root "My.App" with input "Resources\Sub\Strings.resx" gives
            // "My.App.Resources.Sub", while a file with no directory gives just "My.App".
            return string.IsNullOrEmpty(path) ? rootNamespace : $"{rootNamespace}.{path}";
        }

        private string GetResourceClass() {
            // For example, "Resources/Strings.resx" gives the class name "Strings".
            return Path.GetFileNameWithoutExtension(InputFile.ItemSpec ?? string.Empty);
        }

        private string GetResourceFile() {
            return InputFile.ItemSpec ?? string.Empty;
        }
    }

    /// <summary>
    /// Writes raw C# text fragments; callers must follow the order AddBaseCode, then any
    /// AddProperty/AddMethod calls, then CloseBaseCode, or the output will not compile.
    /// </summary>
    internal static class StringsResxGenerator {
        public static void AddBaseCode(StreamWriter streamWriter, string resourceNamespace,
                                       string resourceClass) {
            // Doubled braces in this interpolated verbatim string emit literal braces, and the
            // text deliberately leaves the class and namespace open. The ResourceManager base name
            // "namespace.class" must match the embedded resource name for lookups to succeed.
            var baseCode = $@"namespace {resourceNamespace} {{
    using System;
    using System.Collections.Generic;
    using Galmeria.Common.Guard;
    using JetBrains.Annotations;
    using Galmeria.Common.StringFormatUtils;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(""System.Resources.Tools.StronglyTypedResourceBuilder"", ""16.0.0.0"")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class {resourceClass} {{
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute(""Microsoft.Performance"", ""CA1811: AvoidUncalledPrivateCode"")]
        internal {resourceClass}() {{}}

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {{
            get {{
                if (object.ReferenceEquals(resourceMan, null)) {{
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(""{resourceNamespace}.{resourceClass}"", typeof({resourceClass}).Assembly);
                    resourceMan = temp;
                }}
                return resourceMan;
            }}
        }}

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {{
            get {{
                return resourceCulture;
            }}
            set {{
                resourceCulture = value;
            }}
        }}";
            streamWriter.WriteLine(baseCode);
            streamWriter.WriteLine();
        }

        /// <summary>
        /// Closes the class first, then the namespace, matching the two braces AddBaseCode left
        /// open.
        /// </summary>
        public static void CloseBaseCode(StreamWriter streamWriter) {
            streamWriter.WriteLine("    }");
            streamWriter.WriteLine("}");
        }

        public static void AddProperty(StreamWriter streamWriter, string propertyName) {
            // The generated getter throws NullReferenceException when the key is missing for the
            // current culture, rather than returning null.
            var code = $@"        public static string {propertyName} {{
            get {{
                var value = ResourceManager.GetString(""{propertyName}"", resourceCulture);
                if (null == value)
                {{
                    throw new NullReferenceException($""Resource string {{nameof({propertyName})}} is null"");
                }}
                return value;
            }}
        }}
";
            streamWriter.WriteLine(code);
        }

        public static void AddMethod(StreamWriter streamWriter, string methodName,
                                     IReadOnlyCollection<string> arguments) {
            // Every parameter is typed object and named after the format argument, so the names
            // must be valid C# identifiers.
            streamWriter.Write($"        public static string {methodName}(");
            foreach (var argument in arguments) {
                // Writes a comma separator before each argument except the first.
                if (argument != arguments.First()) {
                    streamWriter.Write(", ");
                }
                streamWriter.Write($"object {argument}");
            }
            streamWriter.WriteLine($@")
        {{");
            foreach (var argument in arguments) {
                // The generated method rejects null for every argument before formatting.
                streamWriter.WriteLine($"            ThrowIf.Argument.IsNull({argument}, nameof({argument}));");
            }
            // The generated body converts named placeholders to numeric ones using the
            // name-to-index dictionary, then formats with the arguments in that same order.
            var code = $@"            var format = ResourceManager.GetString(""{methodName}"", resourceCulture);
            if (null == format)
            {{
                throw new NullReferenceException($""Resource string {{nameof({methodName})}} is null"");
            }}
            var arguments = new {GenerateDictionaryArguments(arguments)}
            var processedFormat = StringFormatUtils.ReplaceNamedArgumentsByDigits(format, arguments);
            return string.Format(processedFormat";
            streamWriter.Write(code);
            // Appends the arguments in the same order GenerateDictionaryArguments numbered them,
            // so index n refers to the right value.
            foreach (var argument in arguments) {
                streamWriter.Write(", ");
                streamWriter.Write(argument ?? "");
            }
            streamWriter.WriteLine($@");
        }}");
            streamWriter.WriteLine();
        }

        /// <summary>
        /// For example, arguments "name" and "count" produce Dictionary&lt;string, int&gt; {
        /// {nameof(name), 0}, {nameof(count), 1} };. The trailing semicolon ends the generated
        /// statement started in AddMethod.
        /// </summary>
        private static string GenerateDictionaryArguments(IReadOnlyCollection<string> arguments) {
            var argumentMap = new StringBuilder();
            argumentMap.Append(@"Dictionary<string, int>
            {
                ");
            var counter = 0;
            foreach (var argument in arguments) {
                if (0 != counter) {
                    argumentMap.Append(@",
                ");
                }
                argumentMap.Append($"{{nameof({argument}), {counter++}}}");
            }
            argumentMap.Append(@"
            };");
            return argumentMap.ToString();
        }
    }
}
