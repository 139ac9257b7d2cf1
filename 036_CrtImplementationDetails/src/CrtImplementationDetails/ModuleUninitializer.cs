/*
 * Singleton stack of cleanup handlers that all run when the current AppDomain unloads or the
 * process exits. The static constructor creates the lock and then the single instance, and that
 * instance subscribes SingletonDomainUnload to both events. AddHandler pushes a handler under the
 * lock. On unload, the handlers run under the same lock, so no handler can be added while the
 * stack is being walked.
 */
using System;
using System.Collections;
using System.Reflection.Emit;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
    internal class ModuleUninitializer : Stack
    {
        // Private Static Fields
        private static object @lock;

        // Internal Static Fields
        internal static ModuleUninitializer _ModuleUninitializer;

        // Methods
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            // Passing lockTaken to Monitor.Enter lets the finally block release the lock only if
            // it was actually acquired, even when an exception interrupts the call.
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // The delegate is prepared now so that it can run later inside a constrained
                // region during unload without first being compiled.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        // Static Constructor
        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock must exist before any caller can reach AddHandler through the instance
            // created next.
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        // Constructor
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // A single delegate serves both events.
            EventHandler handler = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        // Methods
        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // A Stack enumerates from the top, so handlers run in reverse order of
                // registration: the handler added last runs first.
                var enumerator = GetEnumerator();
                try
                {
                    // If a handler throws, the remaining handlers are skipped, and the finally
                    // blocks still dispose the enumerator and release the lock.
                    while (enumerator.MoveNext())
                    {
                        ((EventHandler)enumerator.Current)(source, arguments);
                    }
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}
