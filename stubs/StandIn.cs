// Driver stand-in's host calls (stubs/renvavio.c), not the driver's: the library does not wrap
// creating a stream or announcing a buffer, so the example and the tests call these.
using System;
using System.Runtime.InteropServices;

static class StandIn
{
    public const int InvalidHandle = 0x3001, InvalidArgument = 0x3002, CameraClosed = 0x3003, FileError = 0x3004;

    [DllImport("RenvaVio")] public static extern int KYFG_StreamCreate(uint camHandle, out uint streamHandle);
    [DllImport("RenvaVio")] public static extern int KYFG_BufferAnnounce(uint streamHandle, IntPtr pointer, out ulong bufferHandle);
    [DllImport("RenvaVio")] public static extern void StandIn_RaiseDeviceEvent(int id, uint source);
    [DllImport("RenvaVio")] public static extern void StandIn_Reset();
}
