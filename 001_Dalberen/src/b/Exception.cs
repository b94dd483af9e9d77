/*
 * Serializable exception that adds nothing to System.Exception; each constructor passes its
 * arguments to the matching base constructor.
 */
using System;
using System.Configuration.Assemblies;
using System.Diagnostics.SymbolStore;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
namespace b
{
    [Serializable]
    internal class Exception : System.Exception
    {
        /// <summary>
        /// Deserialization constructor; the base restores the message and inner exception.
        /// </summary>
        protected Exception(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        public Exception(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
        public Exception(string message)
            : base(message)
        {
        }
    }
}
