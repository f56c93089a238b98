/*
 * Null checks that throw. Argument.IsNull raises ArgumentNullException carrying the parameter
 * name. Variable.IsNull raises NullReferenceException with the message "<name> is null".
 */
using System;
using JetBrains.Annotations;

namespace Galmeria.Common.Guard {
    [PublicAPI]
    public static class ThrowIf {
        public static class Argument {
            public static void IsNull(object value, string name) {
                if (null == value) {
                    throw new ArgumentNullException(name);
                }
            }
        }

        public static class Variable {
            public static void IsNull(object value, string name) {
                if (null == value) {
                    throw new NullReferenceException($"{name} is null");
                }
            }
        }
    }
}
