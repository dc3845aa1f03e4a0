/*
 * Exercises Camera, Stream and StreamBuffer against the driver library, with StandIn supplying
 * stream creation and buffer announcement. Each test gets a new instance whose constructor resets
 * StandIn; Dispose deletes the XML file and frees every GCHandle made by Pin. OpenStream opens the
 * camera, creates a stream, announces buffers whose pointers are handles to "buffer i", and queues
 * them all for input. Acquire registers a collecting callback and starts the camera.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DRADETRA;
using Stream = DRADETRA.Stream;
using Xunit;

public class CameraTests : IDisposable
{
    /// <summary>
    /// GetTempFileName creates an empty file, and the tests open the camera with it.
    /// </summary>
    readonly string xml = Path.GetTempFileName();
    readonly Camera camera = new Camera(1);
    /// <summary>
    /// Freed only in Dispose, so each pointer still resolves to its object in any callback or
    /// GetPtr during the test.
    /// </summary>
    readonly List<GCHandle> handles = new List<GCHandle>();

    public CameraTests()
    {
        StandIn.StandIn_Reset();
    }

    public void Dispose()
    {
        File.Delete(xml);
        handles.ForEach(h => h.Free());
    }

    static void AssertStatus(int expected, Action call)
    {
        Assert.Equal((_fgstatus)expected, Assert.Throws<RenvaVioException>(call).Status);
    }

    IntPtr Pin(object target)
    {
        handles.Add(GCHandle.Alloc(target));
        return GCHandle.ToIntPtr(handles[handles.Count - 1]);
    }

    /// <summary>Opens the camera and gives a stream with the given buffers announced and queued.</summary>
    Stream OpenStream(int buffers, List<ulong> bufferHandles = null)
    {
        camera.Open(xml);
        Assert.Equal(0, StandIn.KYFG_StreamCreate(1, out uint streamHandle));
        for (int i = 0; i < buffers; i++)
        {
            Assert.Equal(0, StandIn.KYFG_BufferAnnounce(streamHandle, Pin("buffer " + i), out ulong bufferHandle));
            bufferHandles?.Add(bufferHandle);
        }
        var stream = new Stream(streamHandle);
        stream.BufferQueueAll(KY_ACQ_QUEUE_TYPE.KY_ACQ_QUEUE_TYPE_Unqueued, KY_ACQ_QUEUE_TYPE.KY_ACQ_QUEUE_TYPE_Input);
        return stream;
    }

    /// <summary>Starts for the given frames and gives the filled buffers' handles.</summary>
    List<ulong> Acquire(Stream stream, int frames)
    {
        var filled = new List<ulong>();
        // The list is returned right after Start and already holds the buffers, so the callback
        // runs before Start returns.
        stream.StreamBufferCallbackRegister((buffer, context) => filled.Add(((StreamBuffer)buffer).get_handle()), IntPtr.Zero);
        camera.Start(stream, frames);
        return filled;
    }

    [Fact]
    public void OpensWithAReadableXmlAndClosesOnce()
    {
        AssertStatus(StandIn.FileError, () => camera.Open(xml + ".missing"));
        AssertStatus(StandIn.InvalidHandle, () => new Camera(9).Open(xml));
        camera.Open(xml);
        camera.Close();

        AssertStatus(StandIn.CameraClosed, camera.Close);
    }

    [Fact]
    public void SetsAValueAndExecutesACommandOnAnOpenCamera()
    {
        AssertStatus(StandIn.CameraClosed, () => camera.ExecuteCommand("AcquisitionStart"));
        camera.Open(xml);
        camera.SetValueEnum_ByValueName("PixelFormat", "Mono8");
        camera.ExecuteCommand("AcquisitionStart");

        AssertStatus(StandIn.InvalidArgument, () => camera.SetValueEnum_ByValueName("", "Mono8"));
    }

    [Fact]
    public void StartDeliversEachFrameToBothCallbacksUntilTheQueueIsEmpty()
    {
        Stream stream = OpenStream(3);
        var contexts = new List<object>();
        var streams = new List<IStream>();
        object context = new object();
        stream.StreamBufferCallbackRegister((buffer, userContext) => contexts.Add(userContext), Pin(context));
        camera.CameraCallbackRegister((userContext, s) => { contexts.Add(userContext); streams.Add(s); }, Pin(context));
        camera.Start(stream, 2);
        // With three unlinked buffers, Start(2) fills two and Start(5) finds one left and fills
        // it. Three frames reach two callbacks each, giving six contexts.
        camera.Start(stream, 5);
        camera.Stop();

        Assert.Equal(6, contexts.Count);
        Assert.All(contexts, c => Assert.Same(context, c));
        Assert.All(streams, s => Assert.Equal(stream.get_handle(), ((Stream)s).get_handle()));
        camera.Close();
        AssertStatus(StandIn.CameraClosed, () => camera.Start(stream, 1));
        AssertStatus(StandIn.CameraClosed, camera.Stop);
    }

    [Fact]
    public void LinkedStreamRefillsItsBuffersForEveryFrame()
    {
        var announced = new List<ulong>();
        Stream stream = OpenStream(2, announced);
        camera.StreamLinkFramesContinuously(stream);

        // Linked with two buffers, five frames fill them as 0, 1, 0, 1, 0.
        Assert.Equal(new[] { announced[0], announced[1], announced[0], announced[1], announced[0] }, Acquire(stream, 5));
        AssertStatus(StandIn.InvalidHandle, () => camera.StreamLinkFramesContinuously(new Stream(0)));
    }

    [Fact]
    public void StreamGivesBackItsBuffersAndMovesThemBetweenQueues()
    {
        var announced = new List<ulong>();
        Stream stream = OpenStream(3, announced);

        Assert.Equal("buffer 2", stream.GetPtr(2));
        // Unlinked, four frames fill the three buffers once each in announce order.
        Assert.Equal(announced, Acquire(stream, 4));
        new StreamBuffer(announced[1]).BufferToQueue(KY_ACQ_QUEUE_TYPE.KY_ACQ_QUEUE_TYPE_Input);
        // Only buffer 1 went back to the input queue, so only it fills.
        Assert.Equal(new[] { announced[1] }, Acquire(stream, 4));
        stream.BufferQueueAll(KY_ACQ_QUEUE_TYPE.KY_ACQ_QUEUE_TYPE_Output, KY_ACQ_QUEUE_TYPE.KY_ACQ_QUEUE_TYPE_Input);
        stream.BufferRevoke(announced[0]);
        // Moving output back to input and revoking buffer 0 leaves buffers 1 and 2.
        Assert.Equal(new[] { announced[1], announced[2] }, Acquire(stream, 4));

        // With the first announced buffer revoked, index 0 throws.
        Assert.Throws<RenvaVioException>(() => stream.GetPtr(0));
        AssertStatus(StandIn.InvalidHandle, () => stream.BufferRevoke(announced[0]));
        stream.Delete();
        AssertStatus(StandIn.InvalidHandle, stream.Delete);
        // Deleting the stream also invalidates its buffer handles.
        AssertStatus(StandIn.InvalidHandle, () => new StreamBuffer(announced[1]).BufferToQueue(KY_ACQ_QUEUE_TYPE.KY_ACQ_QUEUE_TYPE_Input));
    }
}
