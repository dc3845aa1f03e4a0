/*
 * Walks a grabber, one camera and one stream through a session in call order. It sets up the
 * grabber and an event callback, then opens and sets the camera. It then builds a stream whose
 * three buffers are announced, queued, linked, filled during a five-frame start, put back in a
 * queue, revoked and deleted. Every object given to the driver as a context or buffer pointer is
 * held by a GCHandle from Context. Those handles are freed only at the very end, after the camera
 * and grabber are closed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using DRADETRA;
using Stream = DRADETRA.Stream;

/// <summary>
/// Drives the grabber, one camera and its stream as a caller would, printing what each step gave
/// back. Creating the stream and announcing its buffers are the host's calls, taken from the
/// driver stand-in (StandIn).
/// </summary>
static class Program
{
    /// <summary>
    /// Allocates a normal GCHandle, which keeps target reachable, and gives its IntPtr form for the
    /// driver to carry. The caller owns the returned handle and must Free it once no callback or
    /// GetPtr can hand the pointer back.
    /// </summary>
    static GCHandle Context(object target, out IntPtr pointer)
    {
        GCHandle handle = GCHandle.Alloc(target);
        pointer = GCHandle.ToIntPtr(handle);
        return handle;
    }

    static void Main()
    {
        var device = new Device();
        GCHandle deviceContext = Context("grabber context", out IntPtr devicePointer);
        device.DeviceEventCallBackRegister((context, deviceEvent) =>
            Console.WriteLine("  event " + (deviceEvent == null ? "null" : deviceEvent.GetType().Name) + " with " + context), devicePointer);
        device.SetValueEnum_ByValueName("CameraSelector", "Camera0");
        Console.WriteLine("grabber: CameraSelector set to Camera0");
        device.ExecuteCommand("DeviceReset");
        Console.WriteLine("grabber: DeviceReset executed");
        device.WritePortReg(0, 0x20, 0x1);
        Console.WriteLine("grabber: register 0x20 of port 0 written");

        var camera = new Camera(1);
        try
        {
            // Opening a path that does not exist throws RenvaVioException, which the tests read as
            // the FileError status.
            camera.Open("no-such-camera.xml");
        }
        catch (RenvaVioException e)
        {
            Console.WriteLine("camera: a missing XML is refused: " + e.Message);
        }
        // camera.xml has to exist in the application's base directory for this open to succeed.
        camera.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "camera.xml"));
        Console.WriteLine("camera: opened with camera.xml");
        camera.SetValueEnum_ByValueName("PixelFormat", "Mono8");
        Console.WriteLine("camera: PixelFormat set to Mono8");
        camera.ExecuteCommand("TriggerSoftware");
        Console.WriteLine("camera: TriggerSoftware executed");

        StandIn.KYFG_StreamCreate(1, out uint streamHandle);
        var stream = new Stream(streamHandle);
        var buffers = new ulong[3];
        var bufferObjects = new GCHandle[buffers.Length];
        // Each buffer's pointer is a handle to a string, so GetPtr later gives back "frame buffer
        // 0" to "frame buffer 2".
        for (int i = 0; i < buffers.Length; i++)
        {
            bufferObjects[i] = Context("frame buffer " + i, out IntPtr bufferPointer);
            StandIn.KYFG_BufferAnnounce(streamHandle, bufferPointer, out buffers[i]);
        }
        // Set by the buffer callback, which runs while Start is executing, so after Start it holds
        // the last buffer filled.
        IStreamBuffer lastFilled = null;
        GCHandle streamContext = Context("stream context", out IntPtr streamPointer);
        stream.StreamBufferCallbackRegister((buffer, context) =>
        {
            lastFilled = buffer;
            Console.WriteLine("  buffer 0x" + ((StreamBuffer)buffer).get_handle().ToString("x") + " filled, with " + context);
        }, streamPointer);
        GCHandle cameraContext = Context("camera context", out IntPtr cameraPointer);
        camera.CameraCallbackRegister((context, frameStream) =>
            Console.WriteLine("  frame on stream 0x" + ((Stream)frameStream).get_handle().ToString("x") + ", with " + context), cameraPointer);
        stream.BufferQueueAll(KY_ACQ_QUEUE_TYPE.KY_ACQ_QUEUE_TYPE_Unqueued, KY_ACQ_QUEUE_TYPE.KY_ACQ_QUEUE_TYPE_Input);
        // With the three buffers linked, five frames fill buffers 0, 1, 2, 0, 1. lastFilled
        // therefore ends as buffer 1, and ten callback lines are printed, two per frame.
        camera.StreamLinkFramesContinuously(stream);
        Console.WriteLine("stream: 3 buffers queued and linked continuously; starting for 5 frames");
        camera.Start(stream, 5);
        for (uint i = 0; i < buffers.Length; i++)
            Console.WriteLine("stream: GetPtr(" + i + ") gives " + stream.GetPtr(i));
        lastFilled.BufferToQueue(KY_ACQ_QUEUE_TYPE.KY_ACQ_QUEUE_TYPE_Input);
        Console.WriteLine("stream: the last filled buffer put back in the input queue");
        camera.Stop();
        Console.WriteLine("camera: stopped");
        // Buffers are revoked after Stop and before Delete; once the stream is deleted its buffer
        // handles are refused.
        foreach (ulong buffer in buffers)
            stream.BufferRevoke(buffer);
        stream.Delete();
        Console.WriteLine("stream: buffers revoked, stream deleted");

        camera.Close();
        device.Close();
        device.Dispose();
        Console.WriteLine("camera and grabber closed, grabber disposed");
        foreach (GCHandle handle in bufferObjects)
            handle.Free();
        deviceContext.Free();
        streamContext.Free();
        cameraContext.Free();
    }
}
