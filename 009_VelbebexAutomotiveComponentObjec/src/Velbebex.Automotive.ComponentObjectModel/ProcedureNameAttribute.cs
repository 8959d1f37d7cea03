using System;

namespace Velbebex.Automotive.ComponentObjectModel
{
    /// <summary>Specifies the entry point of the function that the attributed function refers to.</summary>
    [AttributeUsage(AttributeTargets.Delegate, AllowMultiple=false)]
    internal sealed class ProcedureNameAttribute : Attribute
    {
        /// <summary>Initializes a new instance of the <see cref="ProcedureNameAttribute" /> class.</summary>
        /// <param name="entryPoint">Entry point name of the dll function.</param>
        public ProcedureNameAttribute(string entryPoint)
        {
            // AllowMultiple is false, so each delegate has at most one entry name. Delegates
            // without this attribute are bound by their own type name.
            EntryPoint = entryPoint;
        }

        /// <summary>Gets the entry point of the function.</summary>
        public string EntryPoint { get; }
    }
}
