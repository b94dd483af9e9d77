/*
 * Exception that carries a nested exception alongside the usual inner one and keeps both through
 * serialization and ToString. GetObjectData stores the nested exception under the key
 * "NestedException", and the protected constructor reads it back under the same key, so the two
 * must change together.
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
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Four placeholders: {0} type, {1} message, {2} inner exception text and {3} nested
        /// exception text; ToString fills them in that order.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        private System.Exception _NestedException;
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Type typeFromHandle = typeof(System.Exception);
            string name = "NestedException";
            // SerializationInfo.GetValue throws if the key is absent, so data written without
            // "NestedException" cannot be deserialized by this constructor.
            NestedException = (System.Exception)info.GetValue(name, typeFromHandle);
        }
        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }
        public System.Exception NestedException
        {
            get
            {
                return _NestedException;
            }
            set
            {
                _NestedException = value;
            }
        }
        /// <summary>
        /// Null parts become empty strings. For message "load failed" with no inner or nested
        /// exception, the output holds the type name and "load failed", followed by empty sections
        /// between each start and end marker.
        /// </summary>
        public override string ToString()
        {
            object[] array = new object[4];
            Type type = GetType();
            array[0] = type;
            string s;
            if (base.Message != null)
            {
                s = base.Message;
            }
            else
            {
                s = string.Empty;
            }
            array[1] = s;
            string s2;
            if (InnerException != null)
            {
                s2 = InnerException.ToString();
            }
            else
            {
                s2 = string.Empty;
            }
            array[2] = s2;
            string s3;
            if (NestedException != null)
            {
                s3 = NestedException.ToString();
            }
            else
            {
                s3 = string.Empty;
            }
            array[3] = s3;
            return string.Format(ModuleLoadExceptionHandlerException.formatString, array);
        }
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first so the message and inner exception are stored alongside
            // the nested one.
            base.GetObjectData(info, context);
            System.Exception nestedException = NestedException;
            Type typeFromHandle = typeof(System.Exception);
            info.AddValue("NestedException", nestedException, typeFromHandle);
        }
    }
}
