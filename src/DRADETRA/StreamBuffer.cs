using DRADETRA_FGSTATUS       = DRADETRA._fgstatus;

namespace DRADETRA
{
    /// <summary>
    /// Thin wrapper over a 64-bit driver buffer handle; it owns no native memory.
    /// </summary>
    public class StreamBuffer : IStreamBuffer
    {

        ulong handle;

        public StreamBuffer(ulong h)
        {
            handle = h;

        }

        public ulong get_handle()
        {
            return handle;
        }


        public virtual void BufferToQueue(KY_ACQ_QUEUE_TYPE dstQueue)
        {
            DRADETRA_FGSTATUS error_return_value;
          
            // Moves this buffer into the target queue; a failing status from the driver is raised
            // as RenvaVioException.
            error_return_value = NativeMethods.KYFG_BufferToQueue(handle, NativeMethods.ToNative(dstQueue));
            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }

        }

    }
}
