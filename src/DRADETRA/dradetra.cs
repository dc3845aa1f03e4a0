/*
 * Holds managed copies of values reported by a native acquisition driver: protocol and queue
 * enums, an exception that carries a driver status, and classes whose constructors read native
 * arguments or event-struct pointers into ordinary fields. Each constructor copies every value at
 * once, so the finished object holds no pointer into driver memory and can outlive the native data
 * it came from. Pointer arguments only need to be valid for the length of the constructor call.
 * Several info classes keep numbers boxed in System.ValueType fields, so readers must unbox them
 * to the exact type the constructor received.
 */
using System;

namespace DRADETRA {

	#region ENUMS

	/// <summary>
	/// Unknown is implicitly 0. CoaXPress and CameraLink share the values 3 and 4 with CXP and
	/// CLHS, so each pair names one value and compares equal.
	/// </summary>
	public enum KY_DEVICE_PROTOCOL {
		KY_DEVICE_PROTOCOL_Unknown,
		KY_DEVICE_PROTOCOL_GigE = 2,
		KY_DEVICE_PROTOCOL_CXP = 3,
		KY_DEVICE_PROTOCOL_CLHS = 4,
		KY_DEVICE_PROTOCOL_Mixed = 253,
		KY_DEVICE_PROTOCOL_Max = 65535,
		KY_DEVICE_PROTOCOL_CoaXPress = 3,
		KY_DEVICE_PROTOCOL_CameraLink = 4
	}

	/// <summary>
	/// Input holds empty buffers waiting to be filled, Output the filled ones; Unqueued buffers
	/// are announced but in no queue.
	/// </summary>
	public enum KY_ACQ_QUEUE_TYPE {
		KY_ACQ_QUEUE_TYPE_Input,
		KY_ACQ_QUEUE_TYPE_Output,
		KY_ACQ_QUEUE_TYPE_Unqueued
	}

	#endregion ENUMS

	#region CLASSES

	/// <summary>
	/// Raised for a failing driver call; Status keeps the driver's status.
	/// </summary>
	public class RenvaVioException : Exception {
		public _fgstatus Status;

		/// <summary>
		/// The message shows the status in uppercase hex, so a status whose integer value is 26
		/// reads "driver status 0x1A".
		/// </summary>
		public RenvaVioException(_fgstatus status) : base("RenvaVioException: driver status 0x" + ((int)status).ToString("X")) {
			this.Status = status;
		}

		/// <summary>
		/// This overload leaves Status at its default value.
		/// </summary>
		public RenvaVioException(string message) : base(message) {
		}
	}

	/// <summary>
	/// Version, Bus, Slot, Function, DevicePID and isVirtual are boxed and hold UInt32, Int32,
	/// Int32, Int32, UInt32 and bool respectively; unboxing any of them to another type throws
	/// InvalidCastException.
	/// </summary>
	public class DEVICE_INFO {
		public System.ValueType Version;
		public string DeviceName;
		public System.ValueType Bus;
		public System.ValueType Slot;
		public System.ValueType Function;
		public System.ValueType DevicePID;
		public System.ValueType isVirtual;
		public UInt16 Flags;
		public KY_DEVICE_PROTOCOL Protocol;
		public UInt32 DeviceGeneration;

		public unsafe DEVICE_INFO(UInt32 nVersion, SByte* device_name_native, Int32 nBus, Int32 nSlot, Int32 nFunction, UInt32 nDevicePID, byte nisVirtual, byte nFlags, _KY_DEVICE_PROTOCOL nProtocol, UInt32 DeviceGeneration) {
			this.Version = (nVersion);
			this.Bus = (nBus);
			this.Slot = (nSlot);
			this.Function = (nFunction);
			this.DevicePID = (nDevicePID);
			// The byte argument widens into the UInt16 field, so Flags is never above 255.
			this.Flags = (nFlags);
			this.DeviceGeneration = DeviceGeneration;
			// The name is read from the native pointer up to its first zero byte.
			this.DeviceName = new string(device_name_native);
            // Only a byte of exactly 1 yields true, so 2 or 255 are stored as a boxed false.
            this.isVirtual = (nisVirtual == 1);
			// Maps the native protocol onto the managed enum. Any native value without a case here
			// leaves Protocol at 0, which is KY_DEVICE_PROTOCOL_Unknown.
			switch (nProtocol) {
				case _KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_CoaXPress:
					// The stored value 3 also equals KY_DEVICE_PROTOCOL_CXP, so a check against
					// either name matches.
					this.Protocol = (KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_CoaXPress);
					break;
				case _KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_CLHS:
					this.Protocol = (KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_CLHS);
					break;
				case _KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_GigE:
					this.Protocol = (KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_GigE);
					break;
				case _KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_Mixed:
					this.Protocol = (KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_Mixed);
					break;
				case _KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_Unknown:
					this.Protocol = (KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_Unknown);
					break;
			}
		}
	}

	/// <summary>
	/// Keeps connection and identity details for one camera; link_speed keeps the native enum type
	/// unchanged.
	/// </summary>
	public class CAMERA_INFO {
		public byte master_link;
		public byte link_mask;
		public _cxp_link_speed link_speed;
		public UInt32 stream_id;
		public string deviceVersion;
		public string deviceVendorName;
		public string deviceManufacturerInfo;
		public string deviceModelName;
		public string deviceID;
		public string deviceUserID;
		public bool outputCamera;
		public bool virtualCamera;
		public string deviceFirmwareVersion;

		/// <summary>
		/// The strings are copied from the native pointers up to their first zero byte; only a
		/// byte of exactly 1 counts as true.
		/// </summary>
		public unsafe CAMERA_INFO(byte master_link_nat, byte link_mask_nat, _cxp_link_speed link_speed_nat, UInt32 stream_id_nat,
			SByte* deviceVersion_nat, SByte* deviceVendorName_nat, SByte* deviceManufacturerInfo_nat, SByte* deviceModelName_nat,
			SByte* deviceID_nat, SByte* deviceUserID_nat, byte outputCamera_nat, byte virtualCamera_nat, SByte* deviceFirmwareVersion_nat) {
			this.master_link = master_link_nat;
			this.link_mask = link_mask_nat;
			this.link_speed = link_speed_nat;
			this.stream_id = stream_id_nat;
			this.deviceVersion = new string(deviceVersion_nat);
			this.deviceVendorName = new string(deviceVendorName_nat);
			this.deviceManufacturerInfo = new string(deviceManufacturerInfo_nat);
			this.deviceModelName = new string(deviceModelName_nat);
			this.deviceID = new string(deviceID_nat);
			this.deviceUserID = new string(deviceUserID_nat);
			this.outputCamera = (outputCamera_nat == 1);
			this.virtualCamera = (virtualCamera_nat == 1);
			this.deviceFirmwareVersion = new string(deviceFirmwareVersion_nat);
		}
	}

	/// <summary>
	/// Each part of the version is a UInt16 boxed in a ValueType field, so a reader casts it back
	/// with (UInt16)Major; a direct cast to int throws InvalidCastException.
	/// </summary>
	public class SOFTWARE_VERSION {
		public System.ValueType Reserved;
		public System.ValueType Major;
		public System.ValueType Minor;
		public System.ValueType SubMinor;
		public System.ValueType Beta;
		public System.ValueType RC;
		public System.ValueType Alpha;
		public SOFTWARE_VERSION(UInt16 nReserved, UInt16 nMajor, UInt16 nMinor, UInt16 nSubMinor, UInt16 nBeta, UInt16 nRC, UInt16 nAlpha) {
			this.Reserved = (nReserved);
			this.Major = (nMajor);
			this.Minor = (nMinor);
			this.SubMinor = (nSubMinor);
			this.Beta = (nBeta);
			this.RC = (nRC);
			this.Alpha = (nAlpha);
		}
	}

	/// <summary>
	/// Pairs a master host connection id with the camera's 64-bit time exactly as the driver passed
	/// them.
	/// </summary>
	public class CXP2_HEARTBEAT {
		public UInt32 masterHostConnectionID;
		public UInt64 cameraTime;

		public CXP2_HEARTBEAT(UInt32 connectionID, UInt64 cameraTime) {
			this.masterHostConnectionID = connectionID;
			this.cameraTime = cameraTime;
		}
	}
	#endregion

	#region DEVICE EVENTS

	public class DEVICE_EVENT_CAMERA_START {
		public UInt32 camHandle;

		/// <summary>
		/// The handle is read through the pointer at once, so pEvent must be non-null and valid
		/// only during this call.
		/// </summary>
		public unsafe DEVICE_EVENT_CAMERA_START(_KYDEVICE_EVENT_CAMERA_START* pEvent) {
			this.camHandle = pEvent->camHandle;
		}
	}

	public class DEVICE_EVENT_CAMERA_CONNECTION_LOST {
		public UInt32 camHandle;

		public unsafe DEVICE_EVENT_CAMERA_CONNECTION_LOST(_KYDEVICE_EVENT_CAMERA_CONNECTION_LOST* pEvent) {
			this.camHandle = pEvent->camHandle;
		}
	}

	public class DEVICE_EVENT_SYSTEM_TEMPERATURE {
		public Int32 temperatureThresholdId;

		public unsafe DEVICE_EVENT_SYSTEM_TEMPERATURE(_KYDEVICE_EVENT_SYSTEM_TEMPERATURE* pEvent) {
			// Unlike the camera handles in the other events, this id is a signed Int32, copied
			// unchanged.
			this.temperatureThresholdId = pEvent->temperatureThresholdId;
		}
	}

	public class DEVICE_EVENT_CXP2_HEARTBEAT {
		public UInt32 camHandle;
		public CXP2_HEARTBEAT heartBeat;

		public unsafe DEVICE_EVENT_CXP2_HEARTBEAT(_KYDEVICE_EVENT_CXP2_HEARTBEAT* pEvent) {
			this.camHandle = pEvent->camHandle;
			// Both heartbeat values are copied into a new CXP2_HEARTBEAT, so the event keeps no
			// reference to the native struct.
			this.heartBeat = new CXP2_HEARTBEAT(pEvent->masterHostConnectionID, pEvent->cameraTime);
		}
	}

	public class DEVICE_EVENT_CXP2_EVENT {
		public UInt32 camHandle;
		public UInt32 eventId;

		public unsafe DEVICE_EVENT_CXP2_EVENT(_KYDEVICE_EVENT_CXP2_EVENT* pEvent) {
			// The handle and event id are copied as the driver reports them, with no check on
			// either.
			this.camHandle = pEvent->camHandle;
			this.eventId = pEvent->eventId;
		}
	}

	public class DEVICE_EVENT_GENCP_EVENT {
		public UInt32 camHandle;
		public UInt32 eventId;

		public unsafe DEVICE_EVENT_GENCP_EVENT(_KYDEVICE_EVENT_GENCP_EVENT* pEvent) {
			// The event id is passed on without being interpreted.
			this.camHandle = pEvent->camHandle;
			this.eventId = pEvent->eventId;
		}
	}

	public class DEVICE_EVENT_GIGE_EVENTDATA {
		public UInt32 camHandle;
		public UInt32 eventId;

		public unsafe DEVICE_EVENT_GIGE_EVENTDATA(_KYDEVICE_EVENT_GIGE_EVENTDATA* pEvent) {
			// As in the other event classes, only the handle and id are taken from the native
			// struct.
			this.camHandle = pEvent->camHandle;
			this.eventId = pEvent->eventId;
		}
	}

	#endregion DEVICE EVENTS
}
