/*
 * Declares generation from a root, an untyped context and an input string into an output string.
 */
using System;
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    public interface IGenerate
    {
        void Generate(NorvedexRoot root, Object context, string input, out string output);
    }
}
