using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

namespace Galmeria.Common.StringFormatUtils {
    [PublicAPI]
    public static class StringFormatUtils {
        // A named placeholder is "{name}", with the ",alignment" and ":format" of string.Format
        // kept in "rest". Doubled braces are matched first so that "{{name}}" stays literal text.
        private static readonly Regex Placeholder =
            new Regex(@"\{\{|\}\}|\{(?<name>[\p{L}_]\w*)(?<rest>(,[^:{}]*)?(:[^{}]*)?)\}");

        /// <summary>
        /// The distinct placeholder names of the format, in the order they first appear.
        /// </summary>
        public static IReadOnlyCollection<string> GetArguments(string format) {
            return Placeholder.Matches(format).Cast<Match>()
                .Where(match => match.Groups["name"].Success)
                .Select(match => match.Groups["name"].Value)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Replaces each placeholder name by its index, so that string.Format can take the result.
        /// </summary>
        public static string ReplaceNamedArgumentsByDigits(string format, IDictionary<string, int> arguments) {
            return Placeholder.Replace(format, match => match.Groups["name"].Success
                ? $"{{{arguments[match.Groups["name"].Value]}{match.Groups["rest"].Value}}}"
                : match.Value);
        }
    }
}
