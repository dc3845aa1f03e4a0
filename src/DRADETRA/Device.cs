using System;
using System.Runtime.InteropServices;

namespace DRADETRA
{
    /// <summary>
    /// A class defining a grabber device object
    /// </summary>
    public class Device : IDevice, System.IDisposable
    {
        #region member declarations
        /// <summary>
        /// Frame grabber handle.
        /// </summary>
        private uint m_fghandle = 0;
        /// <summary>
        /// Parameter map to convert numeric ids to parameter
        /// names
        /// </summary>
        private readonly cliext.CloneableSortedStringTypeMap
            m_EnumParameterMap = new cliext.CloneableSortedStringTypeMap();
        /// <summary>
        /// Delegate of aux data memory copying.
        /// </summary>
        /// <remarks>
        /// Reference to the delegate prevents its garbaging.
        /// </remarks>
        private FGAuxDataCallback
            AuxData_callback_delegator;
        /// <summary>
        /// The internal delegates are kept in fields for the same reason as the public ones. A
        /// native pointer to a collected delegate would fail on the next call.
        /// </summary>
        private InternalFGAuxDataCallback
            Internal_AuxData_callback_delegator;
        /// <summary>
        /// Delegate of device events processing.
        /// </summary>
        /// <remarks>
        /// The function is intended for notifying device
        /// on events from camera and other external
        /// devices. Reference to the delegate prevents
        /// its garbaging.
        /// </remarks>
        private DeviceEventCallBack
            DeviceEvent_callback_delegator;
        private InternalDeviceEventCallBack
            Internal_DeviceEvent_callback_delegator;
        private KY_Parameters m_KY_Parameters;
        #endregion member declarations
        #region Callbacks

        /// <summary>
        /// Event dispatcher
        /// </summary>
        private unsafe void DeviceEvent_callback_func (
            void* userContext,
            _KYDEVICE_EVENT* pEvent)
        {
            object deviceEvent;
            // Ids 0 to 6 choose the native event layout to cast to, so each case must match the
            // struct the driver sends for that id. Any other id yields a null event object, and
            // the callback is still invoked with it.
            switch(pEvent->id)
            {
                case 0:
                    deviceEvent = new DEVICE_EVENT_CAMERA_START((_KYDEVICE_EVENT_CAMERA_START*)pEvent);
                    break ;
                case 1:
                    deviceEvent = new DEVICE_EVENT_CAMERA_CONNECTION_LOST((_KYDEVICE_EVENT_CAMERA_CONNECTION_LOST*)pEvent);
                    break ;
                case 2:
                    deviceEvent = new DEVICE_EVENT_SYSTEM_TEMPERATURE((_KYDEVICE_EVENT_SYSTEM_TEMPERATURE*)pEvent);
                    break ;
                case 3:
                    deviceEvent = new DEVICE_EVENT_CXP2_HEARTBEAT((_KYDEVICE_EVENT_CXP2_HEARTBEAT*)pEvent);
                    break ;
                case 4:
                    deviceEvent = new DEVICE_EVENT_CXP2_EVENT((_KYDEVICE_EVENT_CXP2_EVENT*)pEvent);
                    break ;
                case 5:
                    deviceEvent = new DEVICE_EVENT_GENCP_EVENT((_KYDEVICE_EVENT_GENCP_EVENT*)pEvent);
                    break ;
                case 6:
                    deviceEvent = new DEVICE_EVENT_GIGE_EVENTDATA((_KYDEVICE_EVENT_GIGE_EVENTDATA*)pEvent);
                    break ;
                default:
                    deviceEvent = null;
                    break ;
            }
            // A null context is passed on as null. Otherwise the pointer must come from
            // GCHandle.ToIntPtr on a handle that is still allocated when the event fires.
            if(userContext == null)
            {
                DeviceEvent_callback_delegator.Invoke(
                    null,
                    deviceEvent);
            }
            else
            {
                IntPtr contextPointer = new IntPtr(userContext);
                System.Runtime.InteropServices.GCHandle contextHandle =
                    System.Runtime.InteropServices.GCHandle.FromIntPtr(
                        contextPointer);
                // The handle is only read here and never freed, so it stays owned by whoever
                // allocated it.
                object context = contextHandle.Target;
                DeviceEvent_callback_delegator.Invoke(
                    context,
                    deviceEvent);
            }
        }

        /// <summary>
        /// Register device event callback.
        /// </summary>
        /// <param name="userFunc">Receives each event as a DEVICE_EVENT_* object.</param>
        /// <param name="userContext">Null, or a GCHandle.ToIntPtr pointer that the caller keeps
        /// allocated while events can arrive.</param>
        public virtual unsafe void DeviceEventCallBackRegister(DeviceEventCallBack userFunc, IntPtr userContext)
        {
            _fgstatus error_return_value;
            DeviceEvent_callback_delegator = userFunc;
            Internal_DeviceEvent_callback_delegator =
                new InternalDeviceEventCallBack(DeviceEvent_callback_func);
            error_return_value = NativeMethods.KYFG_DeviceEventCallBackRegister(
                m_fghandle,
                Internal_DeviceEvent_callback_delegator,
                userContext);
            if(error_return_value != _fgstatus.KY_ERR_OK)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        #endregion Callbacks

        /// <summary>
        /// Close grabber.
        /// <para>Deactivates the framegrabber. All internally
        /// allocated memories are deallocated.</para>
        /// </summary>
        public virtual void Close()
        {
            _fgstatus error_return_value;
            error_return_value = NativeMethods.KYFG_Close(
                m_fghandle);
            // Any status other than KY_ERR_OK is raised as a RenvaVioException carrying that
            // status.
            if(error_return_value != _fgstatus.KY_ERR_OK)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        /// <summary>
        /// Execute command in remote control.
        /// </summary>
        /// <param name="paramName">Name of command. Complex
        /// names should be divided with '/' symbol.</param>
        public virtual unsafe void ExecuteCommand(string paramName)
        {
            _fgstatus error_return_value;
            sbyte* paramNamePointer;
            IntPtr paramNameMemory;
            // The name is marshalled as a NUL-terminated ANSI copy in unmanaged memory. Characters
            // outside the system code page are replaced, and a null string yields a null pointer.
            paramNameMemory = Marshal.StringToHGlobalAnsi(
                paramName);
            paramNamePointer = (sbyte*)paramNameMemory.ToPointer();
            error_return_value = NativeMethods.KYFG_GrabberExecuteCommand(
                m_fghandle,
                paramNamePointer);
            // Freed before the status check so that a failing status does not leave the buffer
            // allocated.
            Marshal.FreeHGlobal(paramNameMemory);
            if(error_return_value != _fgstatus.KY_ERR_OK)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        /// <summary>
        /// Set discrete grabber parameter's value by name.
        /// </summary>
        /// <param name="paramName">Parameter name.</param>
        /// <param name="param">Parameter in string form.</param>
        public virtual unsafe void SetValueEnum_ByValueName(string paramName, string param)
        {
            _fgstatus error_return_value;
            sbyte* paramPointer;
            sbyte* paramNamePointer;
            IntPtr paramMemory;
            IntPtr paramNameMemory;
            paramMemory = Marshal.StringToHGlobalAnsi(
                param);
            paramPointer = (sbyte*)paramMemory.ToPointer();
            paramNameMemory = Marshal.StringToHGlobalAnsi(
                paramName);
            paramNamePointer = (sbyte*)paramNameMemory.ToPointer();
            // The native call takes the parameter name first and the value second, the reverse of
            // the order in which the buffers were allocated.
            error_return_value = NativeMethods.KYFG_SetGrabberValueEnum_ByValueName(
                m_fghandle,
                paramNamePointer,
                paramPointer);
            // Both buffers are freed before the status check, in reverse order of allocation.
            Marshal.FreeHGlobal(paramNameMemory);
            Marshal.FreeHGlobal(paramMemory);
            if(error_return_value != _fgstatus.KY_ERR_OK)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        /// <summary>
        /// Write data to PORT register space.
        /// </summary>
        /// <param name="port">Port number to address</param>
        /// <param name="address">Address offset</param>
        /// <param name="data">Data</param>
        /// <remarks>
        /// PORT 0 represents the internal memory space of the frame grabber.
        /// PORT1 represents the camera interface.
        /// </remarks>
        public virtual void WritePortReg(int port, ulong address, uint data)
        {
            _fgstatus error_return_value;
            // The address is passed through unchanged as a 64-bit offset in the register space
            // chosen by port.
            error_return_value = NativeMethods.KYFG_WritePortReg(
                m_fghandle,
                port,
                address,
                data);
            if(error_return_value != _fgstatus.KY_ERR_OK)
            {
                throw new RenvaVioException(error_return_value);
            }
        }

        /// <summary>
        /// Releases managed resources.
        /// </summary>
        public void ReleaseManagedResources() { }

        /// <summary>
        /// C# class destructor.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Only the disposing path releases the map; a false argument releases nothing.
            if(!disposing)
            {
                return;
            }
            try
            {
                ReleaseManagedResources();
            }
            finally
            {
                this.m_EnumParameterMap.Dispose();
            }
        }

        /// <summary>
        /// C# class disposer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
