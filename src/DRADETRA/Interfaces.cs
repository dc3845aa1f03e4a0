/*
 * Declares the callback shapes and the interfaces of the wrapper's grabber, camera, stream and
 * buffer objects. Each public callback type has an Internal twin with the native signature, which
 * takes a raw handle and a void* context instead of wrapper objects. The twin uses Cdecl calling
 * so it can be marshaled to a driver function pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace DRADETRA
{
    #region delegates

    /// <summary>
    /// Receives each acquired frame's stream with the caller's context object.
    /// </summary>
    public delegate void CameraCallback(Object userContext, IStream streamHandle);
    /// <summary>
    /// Argument order differs per pair, with the context first here and the handle first for
    /// buffers. It must match the native prototype, not the public delegate.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void InternalCameraCallback(void* context, uint stream_handle);

    /// <summary>
    /// Receives each filled buffer (null for a zero handle) with the caller's context object.
    /// </summary>
    public delegate void StreamBufferCallback(IStreamBuffer streamBufferHandle, Object userContext);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void InternalStreamBufferCallback(ulong streamBufferHandle, void* userContext);

    /// <summary>
    /// Receives a DEVICE_EVENT_* object (null for an unknown id) with the caller's context object.
    /// </summary>
    public delegate void DeviceEventCallBack(Object userContext, Object deviceEvent);
    /// <summary>
    /// The pointer addresses only the _KYDEVICE_EVENT header; its id tells which larger record it
    /// begins.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void InternalDeviceEventCallBack(void* userContext, _KYDEVICE_EVENT* pEvent);

    public delegate void FGAuxDataCallback(Object userContext, Object auxData);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void InternalFGAuxDataCallback(void* userContext, void* pData);

    #endregion delegates

    #region interfaces

    public interface IDevice
    {
        void Close();
        void ExecuteCommand(string paramName);
        void SetValueEnum_ByValueName(string paramName, string param);
        void WritePortReg(int port, ulong address, uint data);
        /// <summary>
        /// userContext travels as an opaque pointer. The tests pass GCHandle.ToIntPtr values and
        /// get the same object back, and IntPtr.Zero arrives as null.
        /// </summary>
        void DeviceEventCallBackRegister(DeviceEventCallBack userFunc, IntPtr userContext);
    }

    public interface ICamera
    {
        CAMERA_INFO CameraInfo();
        void Open(String xml_file_path);
        void Close();
        void Start(IStream streamHandle, int frames);
        void Stop();
        void SetValueEnum_ByValueName(String paramName, String param);
        void ExecuteCommand(String paramName);
        void StreamLinkFramesContinuously(IStream streamHandle);
        void CameraCallbackRegister(CameraCallback userFunc, IntPtr userContext);
    }

    public interface IStream
    {
        /// <summary>
        /// Gives back the object behind the pointer announced for that buffer index, as the tests
        /// read "buffer 2" for index 2. A revoked buffer's index throws.
        /// </summary>
        Object GetPtr(uint buffIndex);
        void Delete();
        void BufferRevoke(ulong streamBufferHandle);
        void BufferQueueAll(KY_ACQ_QUEUE_TYPE srcQueue, KY_ACQ_QUEUE_TYPE dstQueue);
        void StreamBufferCallbackRegister(StreamBufferCallback userFunc, IntPtr userContext);
    }

    public interface IStreamBuffer
    {
        void BufferToQueue(KY_ACQ_QUEUE_TYPE dstQueue);
    }

    #endregion interfaces
}
