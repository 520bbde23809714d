/*
 * Marks a class, at most once, with Singleton and Multithread flags fixed at construction and
 * defaulting to false, plus a settable MacroId.
 */
using System;

namespace Jalririo.ApplicationServer.WebServices
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class JalririoMacroAttribute : Attribute
    {
        public JalririoMacroAttribute(bool singleton = false, bool multithread = false) 
        {
            Singleton = singleton;
            Multithread = multithread;
        }

        public bool Singleton { get; }
        public bool Multithread { get; }
        public string MacroId { get; set; }
    }
}
