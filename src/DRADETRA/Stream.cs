/*
 * Wraps one native stream handle for buffer-level work: registering a buffer callback, reading a
 * buffer's pointer, revoking buffers, moving all buffers between acquisition queues, and deleting
 * the stream. Each driver call receives the stored handle, and a status other than
 * KYFG_ERROR_SUCCESS becomes RenvaVioException. Native callbacks enter through
 * Stream_callback_func, which wraps the buffer handle in a StreamBuffer and resolves the caller's
 * GCHandle context before calling the user delegate.
 */
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;
using System;

using DRADETRA_FGSTATUS       = DRADETRA._fgstatus;

namespace DRADETRA
{
    public class Stream : IStream
    {
        uint handle;

        StreamBufferCallback Stream_callback_delegator;
        /// <summary>
        /// Kept in a field so the delegate given to native code stays reachable for as long as this
        /// Stream is.
        /// </summary>
        InternalStreamBufferCallback Internal_Stream_callback_delegator;


        unsafe void Stream_callback_func(ulong streamBufferHandle, void* userContext)
        {
            IStreamBuffer newBufferHandle = null;

            // A zero buffer handle is passed to the user as a null IStreamBuffer rather than being
            // wrapped.
            if (streamBufferHandle == 0)
                newBufferHandle = null;
            else
                
                newBufferHandle = new StreamBuffer(streamBufferHandle);


            if (userContext == null)
                Stream_callback_delegator(newBufferHandle, null);
            else
            {
                // A non-null context is read back as a GCHandle pointer, the form
                // StreamBufferCallbackRegister asks its callers to supply.
                IntPtr intptr = (IntPtr)userContext;
                System.Runtime.InteropServices.GCHandle gh = System.Runtime.InteropServices.GCHandle.FromIntPtr(intptr);
                Object context = gh.Target;



                Stream_callback_delegator(newBufferHandle, context);
            }
        }

        /// <summary>
        /// Registers the caller's buffer callback; userContext is null or a GCHandle.ToIntPtr
        /// pointer that the caller keeps allocated while callbacks can arrive.
        /// </summary>
        public virtual unsafe void StreamBufferCallbackRegister(StreamBufferCallback userFunc, IntPtr userContext)
        {
            DRADETRA_FGSTATUS error_return_value;
            // Both fields are replaced before the native call, so they hold the new delegates even
            // if registration fails.
            Stream_callback_delegator = userFunc;
            Internal_Stream_callback_delegator = new InternalStreamBufferCallback(Stream_callback_func);

            error_return_value = NativeMethods.KYFG_StreamBufferCallbackRegister(handle, Internal_Stream_callback_delegator, userContext);
            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        public Stream(uint h)
        {
            handle = h;

        }

        public uint get_handle()
        {
            return handle;
        }


        public virtual unsafe Object GetPtr(uint buffIndex)
        {
            void* ptr;
            Object buffer = null;
            // A null pointer from the driver is the only failure signal here and produces a
            // message-only exception. A non-null pointer is turned back into a GCHandle, and its
            // Target is returned.
            ptr = NativeMethods.KYFG_StreamGetPtr(handle, buffIndex);
            if (ptr == null)
                throw new RenvaVioException("RenvaVioException: Some error has occured");

            IntPtr intptr = (IntPtr)ptr;
            System.Runtime.InteropServices.GCHandle gh = System.Runtime.InteropServices.GCHandle.FromIntPtr(intptr);
            buffer = gh.Target;
            
            return buffer;
        }


        public virtual void Delete()
        {
            DRADETRA_FGSTATUS error_return_value;

            error_return_value = NativeMethods.KYFG_StreamDelete(handle);
            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        public virtual void BufferRevoke(ulong streamBufferHandle)
        {

            DRADETRA_FGSTATUS error_return_value;

            error_return_value = NativeMethods.KYFG_BufferRevoke(handle, streamBufferHandle);
            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }

        }


        public virtual void BufferQueueAll(KY_ACQ_QUEUE_TYPE srcQueue, KY_ACQ_QUEUE_TYPE dstQueue)
        {

            DRADETRA_FGSTATUS error_return_value;

            // Queue types are converted with NativeMethods.ToNative before reaching the native call.
            error_return_value = NativeMethods.KYFG_BufferQueueAll(handle, NativeMethods.ToNative(srcQueue), NativeMethods.ToNative(dstQueue));
            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

     }
}
