/*
 * Collects objects in a linked list and, on Dispose, disposes each one that implements
 * IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace msclr.interop
{
    internal class marshal_context : IDisposable
    {
        /// <summary>
        /// readonly fixes only the list reference; because the field is internal, other code in the
        /// assembly can still add entries.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();
        /// <summary>
        /// Walks from the first entry to the last, skips objects that are not IDisposable, and
        /// leaves the list unchanged.
        /// </summary>
        private void DestroyContext()
        {
            LinkedList<object>.Enumerator enumerator = _clean_up_list.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    IDisposable disposable = enumerator.Current as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                while (enumerator.MoveNext());
            }
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
            {
                DestroyContext();
            }
        }
        public void Dispose()
        {
            Dispose(A_0: true);
            GC.SuppressFinalize(this);
        }
    }
}
