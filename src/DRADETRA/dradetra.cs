using System;

namespace DRADETRA {

	#region ENUMS

	/// <summary>
	/// CoaXPress and CameraLink alias CXP (3) and CLHS (4), so a value of 3 reads back under either
	/// name and switches cannot list both.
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

	#endregion ENUMS

	#region CLASSES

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

		/// <summary>
		/// Fields with ValueType type hold boxed copies of the unmanaged arguments, so readers must
		/// unbox to the exact type passed, e.g. (Int32)Bus, not (UInt32)Bus.
		/// </summary>
		public unsafe DEVICE_INFO(UInt32 nVersion, SByte* device_name_native, Int32 nBus, Int32 nSlot, Int32 nFunction, UInt32 nDevicePID, byte nisVirtual, byte m_Flags, _KY_DEVICE_PROTOCOL m_Protocol, UInt32 DeviceGeneration) {
			this.Version = (nVersion);
			this.Bus = (nBus);
			this.Slot = (nSlot);
			this.Function = (nFunction);
			this.DevicePID = (nDevicePID);
			this.Flags = (m_Flags); ;
			this.DeviceGeneration = DeviceGeneration;
			// Copies the native name up to its first zero byte; the pointer must be valid and
			// zero-terminated for the call.
			this.DeviceName = new string(device_name_native);
            // Only a byte of exactly 1 counts as virtual; 2 or 255 give false.
            this.isVirtual = ((nisVirtual == 1) ? true : false);
			// A native protocol with no case here leaves Protocol at its default,
			// KY_DEVICE_PROTOCOL_Unknown (0).
			switch (m_Protocol) {
				case _KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_CoaXPress:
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
			} ;
		}
	}

	/// <summary>
	/// Each part is stored boxed as UInt16, so unbox with (UInt16)Major.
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
	/// Plain holder for a CXP 2 heartbeat: the master host connection ID and the camera's
	/// timestamp.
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
}
