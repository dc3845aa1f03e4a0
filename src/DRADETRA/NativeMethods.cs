/*
 * Mirrors the driver's status, link-speed, protocol and queue enums and its event records, and
 * declares the entry points the wrapper calls through P/Invoke. Grabber, camera and stream handles
 * are uint, while buffer handles are ulong. Names and values cross as sbyte* null-terminated byte
 * strings, and every call except KYFG_StreamGetPtr reports a _fgstatus. All event records open
 * with the same header, so one pointer can be read first as the header and then as the record its
 * id selects.
 */
using System;
using System.Runtime.InteropServices;

namespace DRADETRA
{
    #region native enums and records

    /// <summary>
    /// Status returned by every driver call; KY_ERR_OK and KYFG_ERROR_SUCCESS are the one success
    /// value, any other value is a failure.
    /// </summary>
    public enum _fgstatus
    {
        /// <summary>
        /// Failure codes have no names here; they arrive as unnamed values of this enum, which is
        /// how the tests compare them, by casting the StandIn codes to _fgstatus.
        /// </summary>
        KY_ERR_OK = 0,
        KYFG_ERROR_SUCCESS = 0
    }

    public enum _cxp_link_speed
    {
        CXP_LINK_SPEED_UNKNOWN = 0,
        CXP_LINK_SPEED_1250 = 1,
        CXP_LINK_SPEED_2500 = 2,
        CXP_LINK_SPEED_3125 = 3,
        CXP_LINK_SPEED_5000 = 4,
        CXP_LINK_SPEED_6250 = 5,
        CXP_LINK_SPEED_10000 = 6,
        CXP_LINK_SPEED_12500 = 7
    }

    public enum _KY_DEVICE_PROTOCOL
    {
        KY_DEVICE_PROTOCOL_Unknown = 0,
        KY_DEVICE_PROTOCOL_CoaXPress = 1,
        KY_DEVICE_PROTOCOL_GigE = 2,
        KY_DEVICE_PROTOCOL_CLHS = 3,
        /// <summary>
        /// The values jump from 3 to 253; InfoTests shows an undeclared value such as 77 reaching
        /// the managed side as Unknown.
        /// </summary>
        KY_DEVICE_PROTOCOL_Mixed = 253
    }

    public enum _KY_ACQ_QUEUE_TYPE
    {
        /// <summary>
        /// Renumbering a member here without the managed enum makes ToNative send a different
        /// queue.
        /// </summary>
        KY_ACQ_QUEUE_TYPE_Input = 0,
        KY_ACQ_QUEUE_TYPE_Output = 1,
        KY_ACQ_QUEUE_TYPE_Unqueued = 2
    }

    /// <summary>
    /// Header of every native device event; id chooses the layout that follows it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _KYDEVICE_EVENT
    {
        public int id;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _KYDEVICE_EVENT_CAMERA_START
    {
        /// <summary>
        /// With sequential layout the header sits at offset 0, so a _KYDEVICE_EVENT* can be
        /// reinterpreted as this record.
        /// </summary>
        public _KYDEVICE_EVENT deviceEvent;
        public uint camHandle;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _KYDEVICE_EVENT_CAMERA_CONNECTION_LOST
    {
        public _KYDEVICE_EVENT deviceEvent;
        public uint camHandle;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _KYDEVICE_EVENT_SYSTEM_TEMPERATURE
    {
        public _KYDEVICE_EVENT deviceEvent;
        public int temperatureThresholdId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _KYDEVICE_EVENT_CXP2_HEARTBEAT
    {
        public _KYDEVICE_EVENT deviceEvent;
        public uint camHandle;
        public uint masterHostConnectionID;
        /// <summary>
        /// On 64-bit platforms sequential layout aligns this ulong to 8. That gives header 0,
        /// camHandle 4, masterHostConnectionID 8, cameraTime 16, and 24 bytes in all, which the
        /// native record must match.
        /// </summary>
        public ulong cameraTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _KYDEVICE_EVENT_CXP2_EVENT
    {
        public _KYDEVICE_EVENT deviceEvent;
        public uint camHandle;
        public uint eventId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _KYDEVICE_EVENT_GENCP_EVENT
    {
        public _KYDEVICE_EVENT deviceEvent;
        public uint camHandle;
        public uint eventId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _KYDEVICE_EVENT_GIGE_EVENTDATA
    {
        public _KYDEVICE_EVENT deviceEvent;
        public uint camHandle;
        public uint eventId;
    }

    #endregion native enums and records

    /// <summary>
    /// The native driver's functions.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        /// <summary>
        /// Given without extension; the runtime resolves it to the platform's library file.
        /// </summary>
        const string Driver = "RenvaVio";

        [DllImport(Driver)] public static extern _fgstatus KYFG_Close(uint handle);
        [DllImport(Driver)] public static extern _fgstatus KYFG_GrabberExecuteCommand(uint handle, sbyte* paramName);
        [DllImport(Driver)] public static extern _fgstatus KYFG_SetGrabberValueEnum_ByValueName(uint handle, sbyte* paramName, sbyte* paramValueName);
        [DllImport(Driver)] public static extern _fgstatus KYFG_WritePortReg(uint handle, int port, ulong address, uint data);
        /// <summary>
        /// The marshaled function pointer stays valid only while the delegate passed here is still
        /// referenced from managed code. It must be kept alive for as long as the driver may call
        /// back.
        /// </summary>
        [DllImport(Driver)] public static extern _fgstatus KYFG_DeviceEventCallBackRegister(uint handle, InternalDeviceEventCallBack userFunc, IntPtr userContext);

        [DllImport(Driver)] public static extern _fgstatus KYFG_CameraOpen2(uint camHandle, sbyte* xml_file_path);
        [DllImport(Driver)] public static extern _fgstatus KYFG_CameraClose(uint camHandle);
        /// <summary>
        /// frames is uint here while ICamera.Start takes int.
        /// </summary>
        [DllImport(Driver)] public static extern _fgstatus KYFG_CameraStart(uint camHandle, uint streamHandle, uint frames);
        [DllImport(Driver)] public static extern _fgstatus KYFG_CameraStop(uint camHandle);
        [DllImport(Driver)] public static extern _fgstatus KYFG_SetCameraValueEnum_ByValueName(uint camHandle, sbyte* paramName, sbyte* paramValueName);
        [DllImport(Driver)] public static extern _fgstatus KYFG_CameraExecuteCommand(uint camHandle, sbyte* paramName);
        [DllImport(Driver)] public static extern _fgstatus KYFG_CameraCallbackRegister(uint camHandle, InternalCameraCallback userFunc, IntPtr userContext);

        [DllImport(Driver)] public static extern _fgstatus KYFG_StreamLinkFramesContinuously(uint streamHandle);
        /// <summary>
        /// Returns the raw pointer for the frame index instead of a status.
        /// </summary>
        [DllImport(Driver)] public static extern void* KYFG_StreamGetPtr(uint streamHandle, uint frame);
        [DllImport(Driver)] public static extern _fgstatus KYFG_StreamDelete(uint streamHandle);
        [DllImport(Driver)] public static extern _fgstatus KYFG_StreamBufferCallbackRegister(uint streamHandle, InternalStreamBufferCallback userFunc, IntPtr userContext);
        [DllImport(Driver)] public static extern _fgstatus KYFG_BufferRevoke(uint streamHandle, ulong streamBufferHandle);
        [DllImport(Driver)] public static extern _fgstatus KYFG_BufferQueueAll(uint streamHandle, _KY_ACQ_QUEUE_TYPE srcQueue, _KY_ACQ_QUEUE_TYPE dstQueue);
        /// <summary>
        /// Takes no stream handle because the buffer handle alone names the buffer, and the tests
        /// see it refused once its stream is deleted.
        /// </summary>
        [DllImport(Driver)] public static extern _fgstatus KYFG_BufferToQueue(ulong streamBufferHandle, _KY_ACQ_QUEUE_TYPE dstQueue);

        /// <summary>
        /// Managed queue type to the driver's; both enums list the queues in the same order.
        /// </summary>
        public static _KY_ACQ_QUEUE_TYPE ToNative(KY_ACQ_QUEUE_TYPE queue)
        {
            // The cast keeps the numeric value with no range check, so Unqueued 2 stays 2.
            return (_KY_ACQ_QUEUE_TYPE)queue;
        }
    }
}
