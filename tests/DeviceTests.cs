/*
 * Checks Device's settings, register writes, closing and event delivery against the driver
 * library. StandIn_Reset runs before each test, and StandIn_RaiseDeviceEvent fires events.
 * Failures are read as the status of the thrown RenvaVioException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DRADETRA;
using Xunit;

public class DeviceTests
{
    readonly Device device = new Device();

    public DeviceTests()
    {
        StandIn.StandIn_Reset();
    }

    static void AssertStatus(int expected, Action call)
    {
        Assert.Equal((_fgstatus)expected, Assert.Throws<RenvaVioException>(call).Status);
    }

    [Fact]
    public void SetsAValueAndExecutesACommand()
    {
        device.SetValueEnum_ByValueName("TriggerMode", "On");
        device.ExecuteCommand("DeviceReset");

        AssertStatus(StandIn.InvalidArgument, () => device.SetValueEnum_ByValueName("", "On"));
        // A null command name comes back as an InvalidArgument status rather than a .NET
        // exception.
        AssertStatus(StandIn.InvalidArgument, () => device.ExecuteCommand(null));
    }

    [Fact]
    public void WritesARegisterInsideThePortSpaceOnly()
    {
        device.WritePortReg(1, 0xFFC, 0xCAFE);

        // Port 1 at 0xFFC passes, while port 2, or 0xFFD on port 0, is refused.
        AssertStatus(StandIn.InvalidArgument, () => device.WritePortReg(2, 0, 1));
        AssertStatus(StandIn.InvalidArgument, () => device.WritePortReg(0, 0xFFD, 1));
    }

    [Fact]
    public void ClosesOnceThenEveryCallFails()
    {
        device.Close();

        AssertStatus(StandIn.InvalidHandle, device.Close);
        AssertStatus(StandIn.InvalidHandle, () => device.ExecuteCommand("DeviceReset"));
        // Dispose after Close is expected not to throw.
        device.Dispose();
    }

    [Fact]
    public void DeliversEachEventAsItsTypeWithTheCallersContext()
    {
        var received = new List<object>();
        object context = new object();
        GCHandle handle = GCHandle.Alloc(context);
        device.DeviceEventCallBackRegister((userContext, deviceEvent) =>
        {
            Assert.Same(context, userContext);
            received.Add(deviceEvent);
        }, GCHandle.ToIntPtr(handle));
        // Ids 0 to 6 give the seven event types in order with source 2, and id 7 gives null. The
        // callback runs inside each raise, so the handle can be freed right after.
        for (int id = 0; id <= 7; id++)
            StandIn.StandIn_RaiseDeviceEvent(id, 2);
        handle.Free();

        Assert.Equal(2u, Assert.IsType<DEVICE_EVENT_CAMERA_START>(received[0]).camHandle);
        Assert.Equal(2u, Assert.IsType<DEVICE_EVENT_CAMERA_CONNECTION_LOST>(received[1]).camHandle);
        Assert.Equal(2, Assert.IsType<DEVICE_EVENT_SYSTEM_TEMPERATURE>(received[2]).temperatureThresholdId);
        var heartbeat = Assert.IsType<DEVICE_EVENT_CXP2_HEARTBEAT>(received[3]);
        // Heartbeat data sits in a nested heartBeat field, not on the event itself.
        Assert.Equal(new object[] { 2u, 4u, 4ul }, new object[] { heartbeat.camHandle, heartbeat.heartBeat.masterHostConnectionID, heartbeat.heartBeat.cameraTime });
        Assert.Equal(5u, Assert.IsType<DEVICE_EVENT_CXP2_EVENT>(received[4]).eventId);
        Assert.Equal(6u, Assert.IsType<DEVICE_EVENT_GENCP_EVENT>(received[5]).eventId);
        var gige = Assert.IsType<DEVICE_EVENT_GIGE_EVENTDATA>(received[6]);
        Assert.Equal(new[] { 2u, 7u }, new[] { gige.camHandle, gige.eventId });
        Assert.Null(received[7]);
    }

    [Fact]
    public void PassesANullContextOnAndRefusesAClosedGrabber()
    {
        object context = "unset";
        // IntPtr.Zero as context arrives as null.
        device.DeviceEventCallBackRegister((userContext, deviceEvent) => context = userContext, IntPtr.Zero);
        StandIn.StandIn_RaiseDeviceEvent(1, 1);
        device.Close();

        Assert.Null(context);
        // Registering on a closed grabber is refused.
        AssertStatus(StandIn.InvalidHandle, () => device.DeviceEventCallBackRegister((c, e) => { }, IntPtr.Zero));
    }
}
