/*
 * Returns the program's version as a fixed string literal.
 */
using System;
using System.Runtime.CompilerServices;

namespace BriroFen.Common
{
    public static class Environment
    {
        public static string Version()
        {
            return "4.18.0.0";
        }
    }
}
