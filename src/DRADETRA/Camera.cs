/*
 * Gives managed code a per-camera object over the native frame-grabber calls. Every operation
 * passes the stored camera handle, or a stream's handle, to NativeMethods and raises
 * RenvaVioException when the returned status is not KYFG_ERROR_SUCCESS. Each string argument is
 * copied into unmanaged ANSI memory for the one call and freed right after it. A registered
 * callback enters through CameraCallback_func, which wraps the native stream handle in a Stream
 * and recovers the caller's context object from its GCHandle before calling the user's delegate.
 * Start and StreamLinkFramesContinuously take an IStream that must be a concrete Stream.
 */
using System;
using System.Runtime.InteropServices;

using DRADETRA_FGSTATUS       = DRADETRA._fgstatus;

namespace DRADETRA
{
    /// <summary>
    /// Wraps one driver camera handle; every call forwards that handle to the native library and
    /// turns a failing status into RenvaVioException.
    /// </summary>
    public class Camera : ICamera
    {
        /// <summary>
        /// Native camera handle passed on every call; set once by either constructor and never
        /// changed afterwards.
        /// </summary>
        uint m_camhandle;
        /// <summary>
        /// User delegate that CameraCallback_func forwards to; replaced on each
        /// CameraCallbackRegister call.
        /// </summary>
        CameraCallback CameraCallback_delegator;
        /// <summary>
        /// Holds the delegate handed to native code, so it stays reachable for as long as this
        /// Camera is, not just for the duration of the register call.
        /// </summary>
        InternalCameraCallback Internal_CameraCallback_delegator;
        CAMERA_INFO cam_info;
        KY_Parameters m_KY_Parameters;

        /// <summary>
        /// Runs on native callbacks. Each call wraps stream_handle in a new Stream, so the IStream
        /// passed on is a fresh object with no buffer callback of its own. A null context reaches
        /// the user as null; any other value is read as a GCHandle pointer and its Target is passed
        /// instead.
        /// </summary>
        unsafe void CameraCallback_func(void* context, uint stream_handle)
        {
            IStream streamHandle = new Stream(stream_handle);
            if (context == null)
                CameraCallback_delegator(null, streamHandle);
            else
            {
                    IntPtr intptr = (IntPtr)context;
                    System.Runtime.InteropServices.GCHandle gh = System.Runtime.InteropServices.GCHandle.FromIntPtr(intptr);
                    object userContext = gh.Target;  
                    CameraCallback_delegator(userContext, streamHandle);
            }


        }

        /// <summary>
        /// Registers the caller's frame callback; userContext is null or a GCHandle.ToIntPtr
        /// pointer that the caller keeps allocated while callbacks can arrive.
        /// </summary>
        public virtual unsafe void CameraCallbackRegister(CameraCallback userFunc, IntPtr userContext)
        {
            DRADETRA_FGSTATUS error_return_value;
            // Both fields are overwritten before the native call, so a failed registration still
            // leaves the new user delegate stored.
            CameraCallback_delegator = userFunc;
            Internal_CameraCallback_delegator = new InternalCameraCallback(CameraCallback_func);

            error_return_value = NativeMethods.KYFG_CameraCallbackRegister(m_camhandle, Internal_CameraCallback_delegator, userContext);
            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }
        }


        /// <summary>
        /// Builds the camera from native fields: the sbyte* strings go to CAMERA_INFO, and the
        /// handle also seeds KY_Parameters.
        /// </summary>
        public unsafe Camera(uint h, byte master_link_nat, byte link_mask_nat, _cxp_link_speed link_speed_nat, uint stream_id_nat,
            sbyte* deviceVersion_nat, 
            sbyte* deviceVendorName_nat,
            sbyte* deviceManufacturerInfo_nat,
            sbyte* deviceModelName_nat,
            sbyte* deviceID_nat,
            sbyte* deviceUserID_nat,
            byte  outputCamera_nat,
            byte  virtualCamera_nat,
            sbyte* deviceFirmwareVersion_nat)
        {
            m_camhandle = h;
            m_KY_Parameters = new KY_Parameters(m_camhandle);
            cam_info = new CAMERA_INFO(master_link_nat, link_mask_nat, link_speed_nat, stream_id_nat,
            deviceVersion_nat, 
            deviceVendorName_nat,
            deviceManufacturerInfo_nat,
            deviceModelName_nat,
            deviceID_nat,
            deviceUserID_nat,
            outputCamera_nat,
            virtualCamera_nat,
            deviceFirmwareVersion_nat);

        }


        /// <summary>
        /// Handle-only form: cam_info is left unassigned, so CameraInfo returns that field's
        /// default value for a camera made this way.
        /// </summary>
        public Camera(uint h)
        {
            m_camhandle = h;
            m_KY_Parameters = new KY_Parameters(m_camhandle);
        }



        public virtual CAMERA_INFO CameraInfo()
        {
            return cam_info;
        }


        public virtual unsafe void Open(System.String xml_file_path)
        {
            DRADETRA_FGSTATUS error_return_value;

                // An ANSI copy of the path is made for the native call; a null path gives
                // IntPtr.Zero, so the native side then receives a null pointer.
                IntPtr sIP = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(xml_file_path);

                sbyte* sb = (sbyte*)sIP.ToPointer();

            error_return_value = NativeMethods.KYFG_CameraOpen2(m_camhandle, sb);

            // Freed before the status check, so the copy is released whether the open succeeds or
            // fails.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(sIP);

            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        public virtual void Close()
        {
            DRADETRA_FGSTATUS error_return_value;
            error_return_value = NativeMethods.KYFG_CameraClose(m_camhandle);
            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        public virtual void Start(IStream streamHandle, int frames)
        {

            DRADETRA_FGSTATUS error_return_value;
            // The cast needs the concrete Stream type; any other IStream implementation throws
            // InvalidCastException here.
            uint stream_handle = ((Stream)streamHandle).get_handle();
            // frames is cast unchecked, so a negative count wraps around: -1 becomes 4294967295.
            error_return_value = NativeMethods.KYFG_CameraStart(m_camhandle, stream_handle, (uint)frames);

            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        public virtual void Stop()
        {
            DRADETRA_FGSTATUS error_return_value;
            error_return_value = NativeMethods.KYFG_CameraStop(m_camhandle);
            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        public virtual unsafe void SetValueEnum_ByValueName(System.String paramName, System.String param)
        {
            DRADETRA_FGSTATUS error_return_value;
            IntPtr paramMemory;
            IntPtr paramNameMemory;

            // Each string gets its own ANSI buffer. Both are freed below, before the status is
            // checked, so neither outlives the call on success or failure.
            paramNameMemory = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(paramName);
            
            sbyte*  paramNamePointer = (sbyte*)paramNameMemory.ToPointer();

            paramMemory = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(param);

            sbyte* paramPointer = (sbyte*)paramMemory.ToPointer();

            error_return_value = NativeMethods.KYFG_SetCameraValueEnum_ByValueName(m_camhandle, paramNamePointer, paramPointer);

            System.Runtime.InteropServices.Marshal.FreeHGlobal(paramNameMemory);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(paramMemory);

            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        public virtual unsafe void ExecuteCommand(System.String paramName)
        {
            DRADETRA_FGSTATUS error_return_value;
            // Same sequence as Open: copy the command name to ANSI, call the driver, free the
            // copy, then check the status.
            IntPtr sIP = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(paramName);

            sbyte* sb = (sbyte*)sIP.ToPointer();


            error_return_value = NativeMethods.KYFG_CameraExecuteCommand(m_camhandle, sb);

            System.Runtime.InteropServices.Marshal.FreeHGlobal(sIP);

            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }

        }

        public virtual void StreamLinkFramesContinuously(IStream streamHandle)
        {
            DRADETRA_FGSTATUS error_return_value;
            // Only the stream handle reaches the native call; this camera's own handle is not
            // passed.
            uint stream_handle = ((Stream)streamHandle).get_handle();

            error_return_value = NativeMethods.KYFG_StreamLinkFramesContinuously(stream_handle);
            if (error_return_value != DRADETRA_FGSTATUS.KYFG_ERROR_SUCCESS)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

    }
}
