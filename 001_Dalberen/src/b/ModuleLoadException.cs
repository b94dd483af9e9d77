/*
 * Serializable exception whose three constructors forward to System.Exception;
 * ModuleLoadExceptionHandlerException derives from it.
 */
using System;
using System.Configuration.Assemblies;
using System.Diagnostics.SymbolStore;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
namespace b
{
    [Serializable]
    internal class ModuleLoadException : System.Exception
    {
        /// <summary>
        /// Because this is a public constant, its value is compiled into any caller that uses it,
        /// so changing it requires those callers to be rebuilt.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
        /// <summary>
        /// Deserialization constructor; the base restores the message and inner exception.
        /// </summary>
        protected ModuleLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        public ModuleLoadException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
        public ModuleLoadException(string message)
            : base(message)
        {
        }
    }
}
