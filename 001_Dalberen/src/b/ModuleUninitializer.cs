/*
 * Keeps one process-wide stack of EventHandler callbacks and runs them all when the application
 * domain unloads or the process exits. The single instance is created by the static field
 * initializer, and its constructor subscribes to both events. AddHandler pushes under a lock, and
 * the unload method enumerates under the same lock.
 */
using System;
using System.Collections;
using System.Configuration.Assemblies;
using System.Diagnostics.SymbolStore;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security;
using System.Threading;
namespace b
{
    internal class ModuleUninitializer : Stack
    {
        private static object _lock = new object();
        /// <summary>
        /// With the explicit static constructor, this initializer runs at first use of the class
        /// rather than at an earlier point chosen by the runtime.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool flag = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // flag becomes true only once the lock is held, so the finally block releases it
                // only when it was actually taken.
                Monitor.Enter(_lock, ref flag);
                // Prepares the handler in advance so it can run inside the constrained region at
                // unload.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(_lock);
                }
            }
        }
        [SecurityCritical]
        static ModuleUninitializer()
        {
        }
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = SingletonDomainUnload;
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool flag = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(_lock, ref flag);
                // A Stack enumerates from the top, so the handler added last runs first. A handler
                // that calls AddHandler while this loop runs changes the stack and makes MoveNext
                // throw.
                IEnumerator enumerator = GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        EventHandler eventHandler = (EventHandler)enumerator.Current;
                        eventHandler(source, arguments);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(_lock);
                }
            }
        }
    }
}
