/*
 * Builds DEVICE_INFO and Camera from raw discovery fields, native enums, byte flags and sbyte*
 * strings, and checks the managed values they expose.
 */
using System.Runtime.InteropServices;
using DRADETRA;
using Xunit;

public unsafe class InfoTests
{
    [Theory]
    [InlineData(_KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_CoaXPress, KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_CoaXPress)]
    [InlineData(_KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_CLHS, KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_CLHS)]
    [InlineData(_KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_GigE, KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_GigE)]
    [InlineData(_KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_Mixed, KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_Mixed)]
    [InlineData(_KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_Unknown, KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_Unknown)]
    [InlineData((_KY_DEVICE_PROTOCOL)77, KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_Unknown)]
    public void DeviceInfoMapsTheProtocol(_KY_DEVICE_PROTOCOL native, KY_DEVICE_PROTOCOL expected)
    {
        // A stack buffer holding a null-terminated name, valid only inside this method.
        sbyte* name = stackalloc sbyte[] { (sbyte)'G', (sbyte)'0', 0 };
        // The seventh argument, 1, sets isVirtual, and the third, 3, is read back as Bus.
        var info = new DEVICE_INFO(1, name, 3, 4, 5, 6, 1, 7, native, 2);

        Assert.Equal(expected, info.Protocol);
        Assert.Equal("G0", info.DeviceName);
        Assert.Equal(true, info.isVirtual);
        Assert.Equal(3, (int)info.Bus);
    }

    [Fact]
    public void OnlyAByteOfOneIsTrue()
    {
        sbyte* name = stackalloc sbyte[] { 0 };
        var device = new DEVICE_INFO(1, name, 0, 0, 0, 0, 2, 0, _KY_DEVICE_PROTOCOL.KY_DEVICE_PROTOCOL_GigE, 0);
        // The camera's last byte flags give 255 as outputCamera false and 1 as virtualCamera true,
        // since only the value 1 counts as true. For DEVICE_INFO, 2 gives false.
        var camera = new Camera(1, 0, 1, _cxp_link_speed.CXP_LINK_SPEED_1250, 0, name, name, name, name, name, name, 255, 1, name).CameraInfo();

        Assert.Equal(false, device.isVirtual);
        Assert.False(camera.outputCamera);
        Assert.True(camera.virtualCamera);
    }

    [Fact]
    public void CameraInfoGivesBackTheDiscoveryData()
    {
        var strings = new[] { "1.1", "Vendor", "Maker", "Model", "ID-7", "User", "FW 2" };
        var p = new System.IntPtr[strings.Length];
        for (int i = 0; i < p.Length; i++)
            p[i] = Marshal.StringToHGlobalAnsi(strings[i]);
        var camera = new Camera(2, 1, 0x3, _cxp_link_speed.CXP_LINK_SPEED_12500, 9,
            (sbyte*)p[0], (sbyte*)p[1], (sbyte*)p[2], (sbyte*)p[3], (sbyte*)p[4], (sbyte*)p[5], 1, 0, (sbyte*)p[6]);
        // The strings are freed before CameraInfo is read and still come back, so the constructor
        // copies them.
        foreach (var ptr in p)
            Marshal.FreeHGlobal(ptr);

        CAMERA_INFO info = camera.CameraInfo();
        Assert.Equal(new[] { info.deviceVersion, info.deviceVendorName, info.deviceManufacturerInfo, info.deviceModelName,
            info.deviceID, info.deviceUserID, info.deviceFirmwareVersion }, strings);
        Assert.Equal(1, info.master_link);
        Assert.Equal(0x3, info.link_mask);
        Assert.Equal(_cxp_link_speed.CXP_LINK_SPEED_12500, info.link_speed);
        Assert.Equal(9u, info.stream_id);
        Assert.True(info.outputCamera);
        Assert.False(info.virtualCamera);
        // A camera made from a handle alone has no discovery data.
        Assert.Null(new Camera(2).CameraInfo());
    }
}
