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
            _KYDEVICE_EVENT* t;
            object t0;
            object t1;
            t = null;
            t0 = null;
            t1 = null;
            _KYDEVICE_EVENT_CAMERA_CONNECTION_LOST* t2 = null;
            _KYDEVICE_EVENT_SYSTEM_TEMPERATURE* t3 = null;
            _KYDEVICE_EVENT_CXP2_HEARTBEAT* t4 = null;
            _KYDEVICE_EVENT_CXP2_EVENT* t5 = null;
            _KYDEVICE_EVENT_GENCP_EVENT* t6 = null;
            _KYDEVICE_EVENT_GIGE_EVENTDATA* t7 = null;
            t = pEvent;
            t1 = null;
            // Ids 0 to 6 choose the native event layout to cast to, so each case must match the
            // struct the driver sends for that id. Any other id yields a null event object, and
            // the callback is still invoked with it.
            switch(pEvent->id)
            {
                case 0:
                    _KYDEVICE_EVENT_CAMERA_START* t8;
                    t8 = (_KYDEVICE_EVENT_CAMERA_START*)t;
                    t1 = new DEVICE_EVENT_CAMERA_START(t8);
                    break ;
                case 1:
                    t2 = (_KYDEVICE_EVENT_CAMERA_CONNECTION_LOST*)t;
                    t1 = new DEVICE_EVENT_CAMERA_CONNECTION_LOST(t2);
                    break ;
                case 2:
                    t3 = (_KYDEVICE_EVENT_SYSTEM_TEMPERATURE*)t;
                    t1 = new DEVICE_EVENT_SYSTEM_TEMPERATURE(t3);
                    break ;
                case 3:
                    t4 = (_KYDEVICE_EVENT_CXP2_HEARTBEAT*)t;
                    t1 = new DEVICE_EVENT_CXP2_HEARTBEAT(t4);
                    break ;
                case 4:
                    t5 = (_KYDEVICE_EVENT_CXP2_EVENT*)t;
                    t1 = new DEVICE_EVENT_CXP2_EVENT(t5);
                    break ;
                case 5:
                    t6 = (_KYDEVICE_EVENT_GENCP_EVENT*)t;
                    t1 = new DEVICE_EVENT_GENCP_EVENT(t6);
                    break ;
                case 6:
                    t7 = (_KYDEVICE_EVENT_GIGE_EVENTDATA*)t;
                    t1 = new DEVICE_EVENT_GIGE_EVENTDATA(t7);
                    break ;
                default:
                    t1 = null;
                    break ;
            }
            // A null context is passed on as null. Otherwise the pointer must come from
            // GCHandle.ToIntPtr on a handle that is still allocated when the event fires.
            if(userContext == null)
            {
                DeviceEvent_callback_delegator.Invoke(
                    null,
                    t1);
            }
            else
            {
                IntPtr aH = new IntPtr(userContext);
                System.Runtime.InteropServices.GCHandle aG =
                    System.Runtime.InteropServices.GCHandle.FromIntPtr(
                        aH);
                // The handle is only read here and never freed, so it stays owned by whoever
                // allocated it.
                t0 = aG.Target;
                DeviceEvent_callback_delegator.Invoke(
                    t0,
                    t1);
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
            _fgstatus t;
            DeviceEvent_callback_delegator = userFunc;
            Internal_DeviceEvent_callback_delegator =
                new InternalDeviceEventCallBack(DeviceEvent_callback_func);
            t = NativeMethods.KYFG_DeviceEventCallBackRegister(
                m_fghandle,
                Internal_DeviceEvent_callback_delegator,
                userContext);
            if(t != _fgstatus.KY_ERR_OK)
            {
                throw new RenvaVioException(t);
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
            _fgstatus t;
            _fgstatus t0;
            t = NativeMethods.KYFG_Close(
                m_fghandle);
            t0 = t;
            // Any status other than KY_ERR_OK is raised as a RenvaVioException carrying that
            // status.
            if(t0 != _fgstatus.KY_ERR_OK)
            {
                throw new RenvaVioException(t0);
            }
        }

        /// <summary>
        /// Execute command in remote control.
        /// </summary>
        /// <param name="paramName">Name of command. Complex
        /// names should be divided with '/' symbol.</param>
        public virtual unsafe void ExecuteCommand(string paramName)
        {
            _fgstatus t;
            _fgstatus t0;
            sbyte* t1;
            IntPtr t2;
            // The name is marshalled as a NUL-terminated ANSI copy in unmanaged memory. Characters
            // outside the system code page are replaced, and a null string yields a null pointer.
            t2 = Marshal.StringToHGlobalAnsi(
                paramName);
            t1 = (sbyte*)t2.ToPointer();
            t = NativeMethods.KYFG_GrabberExecuteCommand(
                m_fghandle,
                t1);
            // Freed before the status check so that a failing status does not leave the buffer
            // allocated.
            Marshal.FreeHGlobal(t2);
            t0 = t;
            if(t0 != _fgstatus.KY_ERR_OK)
            {
                throw new RenvaVioException(t0);
            }
        }

        /// <summary>
        /// Set discrete grabber parameter's value by name.
        /// </summary>
        /// <param name="paramName">Parameter name.</param>
        /// <param name="param">Parameter in string form.</param>
        public virtual unsafe void SetValueEnum_ByValueName(string paramName, string param)
        {
            _fgstatus t;
            _fgstatus t0;
            sbyte* t1;
            sbyte* t2;
            IntPtr t3;
            IntPtr t4;
            t3 = Marshal.StringToHGlobalAnsi(
                param);
            t1 = (sbyte*)t3.ToPointer();
            t4 = Marshal.StringToHGlobalAnsi(
                paramName);
            t2 = (sbyte*)t4.ToPointer();
            // The native call takes the parameter name first and the value second, the reverse of
            // the order in which the buffers were allocated.
            t = NativeMethods.KYFG_SetGrabberValueEnum_ByValueName(
                m_fghandle,
                t2,
                t1);
            // Both buffers are freed before the status check, in reverse order of allocation.
            Marshal.FreeHGlobal(t4);
            Marshal.FreeHGlobal(t3);
            t0 = t;
            if(t0 != _fgstatus.KY_ERR_OK)
            {
                throw new RenvaVioException(t0);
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
            _fgstatus t;
            _fgstatus t0;
            ulong t1;
            uint t2;
            t1 = 0;
            t2 = 0;
            t1 = address;
            t2 = data;
            // The address is passed through unchanged as a 64-bit offset in the register space
            // chosen by port.
            t = NativeMethods.KYFG_WritePortReg(
                m_fghandle,
                port,
                address,
                t2);
            t0 = t;
            if(t0 != _fgstatus.KY_ERR_OK)
            {
                throw new RenvaVioException(t0);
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
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool b)
        {
            // Only the disposing path releases the map; a false argument releases nothing.
            if(!b)
            {
                return;
            }
            try
            {
                ReleaseManagedResources();
            }
            finally
            {
                ((System.IDisposable)this.m_EnumParameterMap).Dispose();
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
