/*
 * Prints the welcome text, then Ada's inbox line for seven.
 */
using System;

namespace Demo {
    public static class Program {
        public static void Main() {
            Console.WriteLine(Strings.Welcome);
            Console.WriteLine(Strings.Inbox("Ada", 7));
        }
    }
}
