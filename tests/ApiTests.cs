/*
 * One test a job of the library, each through Api against the stand-in camera service, started
 * on a free port of its own. Api.BaseURL is static, so the tests stay in one class and run in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Stubs;
using Xunit;
using ZalleTec.CyvaZa;

namespace Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor gives every test its own
    /// service, starting on the first camera and that camera's first mode, and Dispose stops it
    /// afterwards. The expected names, modes and sizes depend on the cameras.json the service
    /// reads. Each test goes only through Api and reads results back through CameraEnum,
    /// CameraFrame or CameraDetectRangeGet.
    /// </summary>
    public class ApiTests : IDisposable
    {
        readonly CameraService service;

        public ApiTests()
        {
            var port = FreePort();
            this.service = CameraService.Start(port);
            Api.BaseURL = "http://localhost:" + port;
        }

        public void Dispose()
        {
            this.service.Stop();
        }

        /// <summary>
        /// Port 0 lets the system pick an unused loopback port, which is read back and released at
        /// once, so nothing listens on it until a service is started there.
        /// </summary>
        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void CameraEnumListsTheCamerasTheirModesAndTheActiveOne()
        {
            var reply = Api.CameraEnum();
            Assert.Equal(200, reply.Code);
            Assert.Equal(new[] { "Front Camera(1)", "Side Camera(2)" }, reply.Data.Cameras.Select(c => c.UniqueTag));
            Assert.Equal(new[] { "MJPG 1280x720@30", "YUYV 640x480@30" }, reply.Data.Cameras[0].Configs.Select(c => c.UniqueTag));
            Assert.Equal("usb-0000:00:14.0-2 /dev/video2", reply.Data.Cameras[1].UsbPath + " " + reply.Data.Cameras[1].SysPath);
            // A fresh service is still on the first camera and its first mode, as set by its
            // constructor.
            Assert.Equal("1", reply.Data.ID);
            Assert.Equal("MJPG 1280x720@30", reply.Data.CameraConfigInfo.UniqueTag);
        }

        [Fact]
        public void SelectedIndexesFollowTheActiveCameraAndMode()
        {
            // Width and Height are left at 0, and the service compares modes by record value, so
            // this selects camera 2's mode of 0x0, MJPG at 30 fps, its second entry.
            Api.CameraChange(new CameraChangeParams { ID = "2", CameraConfigInfo = new CameraConfigInfo { FPS = 30, Format = "MJPG" } });
            var data = Api.CameraEnum().Data;
            Assert.Equal(1, data.SelectedCameraIndex);
            Assert.Same(data.Cameras[1].Configs, data.SelectedCameraConfigs);
            Assert.Equal(1, data.SelectedCameraConfigIndex);
            Assert.Equal("自动", data.SelectedCameraConfigs[1].UniqueTag);

            // Every automatic mode shares one tag, whatever its format and frame rate.
            data.CameraConfigInfo = new CameraConfigInfo { FPS = 5, Format = "YUYV" };
            Assert.Equal(1, data.SelectedCameraConfigIndex);
            data.CameraConfigInfo.Width = 1;
            // A width of 1 makes the mode no longer automatic, and no config of camera 2 matches
            // it.
            Assert.Equal(-1, data.SelectedCameraConfigIndex);

            // An active camera without a mode list has no active mode.
            data.Cameras[1].Configs = null;
            Assert.Empty(data.SelectedCameraConfigs);
            Assert.Equal(-1, data.SelectedCameraConfigIndex);

            data.ID = "9";
            Assert.Equal(-1, data.SelectedCameraIndex);
            Assert.Empty(data.SelectedCameraConfigs);
            Assert.Equal(-1, data.SelectedCameraConfigIndex);
        }

        [Fact]
        public void CameraFrameIsAPictureOfTheActiveModeSize()
        {
            var frame = Api.CameraFrame();
            var header = "P6\n1280 720\n255\n";
            Assert.Equal(header, Encoding.ASCII.GetString(frame, 0, header.Length));
            // The header is 16 ASCII bytes and each pixel takes 3 bytes, so 16 + 1280 × 720 × 3 =
            // 2,764,816 bytes.
            Assert.Equal(header.Length + 1280 * 720 * 3, frame.Length);
        }

        [Fact]
        public void CameraChangeSwitchesCameraAndModeAndAnUnknownIdChangesNothing()
        {
            // All four fields must equal one of camera 2's modes, or the service answers 400.
            var reply = Api.CameraChange(new CameraChangeParams { ID = "2", CameraConfigInfo = new CameraConfigInfo { Width = 1920, Height = 1080, FPS = 15, Format = "MJPG" } });
            Assert.Equal(200, reply.Code);
            var data = Api.CameraEnum().Data;
            Assert.Equal("2", data.ID);
            Assert.Equal("MJPG 1920x1080@15", data.CameraConfigInfo.UniqueTag);

            reply = Api.CameraChange(new CameraChangeParams { ID = "9" });
            // Handle returns before it assigns the camera or mode, so the earlier switch still
            // stands.
            Assert.Equal(400, reply.Code);
            Assert.Equal("no camera with id 9", reply.Msg);
            data = Api.CameraEnum().Data;
            Assert.Equal("2", data.ID);
            Assert.Equal("MJPG 1920x1080@15", data.CameraConfigInfo.UniqueTag);
        }

        [Fact]
        public void DetectRangeIsStoredAndReadBackAtTheRenderSize()
        {
            var set = Api.CameraDetectRangeSet(new CameraDetectRangeSetParams
            {
                RenderWidth = 1000,
                RenderHeight = 500,
                Dots = new List<Dot> { new Dot(100, 50), new Dot(900, 50), new Dot(500, 450) },
            });
            Assert.Equal(200, set.Code);

            // The 1280x720 frame fits 640x400 at half its size.
            var range = Api.CameraDetectRangeGet(new CameraDetectRangeGetParams(640, 400)).Data;
            Assert.Equal((640, 360), (range.RenderWidth, range.RenderHeight));
            Assert.Equal(new[] { (64, 36), (576, 36), (320, 324) }, range.Dots.Select(d => (d.X, d.Y)));

            // A width of 0 is left out of the request, so the height alone limits.
            range = Api.CameraDetectRangeGet(new CameraDetectRangeGetParams(0, 180)).Data;
            Assert.Equal((320, 180), (range.RenderWidth, range.RenderHeight));
            Assert.Equal(new[] { (32, 18), (288, 18), (160, 162) }, range.Dots.Select(d => (d.X, d.Y)));
        }

        [Fact]
        public void AFailedCallGivesCodeZeroWithTheExceptionTextAndAFrameOfNull()
        {
            // Nothing listens on a freshly probed port, so every call fails to connect. The
            // constructor's service keeps running on its own port until Dispose.
            Api.BaseURL = "http://localhost:" + FreePort();
            var enumReply = Api.CameraEnum();
            var changeReply = Api.CameraChange(new CameraChangeParams { ID = "2" });
            var getReply = Api.CameraDetectRangeGet(new CameraDetectRangeGetParams(640, 480));
            var setReply = Api.CameraDetectRangeSet(new CameraDetectRangeSetParams { RenderWidth = 640, RenderHeight = 480 });
            foreach (var (code, msg) in new[] { (enumReply.Code, enumReply.Msg), (changeReply.Code, changeReply.Msg), (getReply.Code, getReply.Msg), (setReply.Code, setReply.Msg) })
            {
                Assert.Equal(0, code);
                // The msg starts with the exception's type name, so it holds the exception's whole
                // text.
                Assert.StartsWith("System.Net.WebException", msg);
            }
            Assert.Null(Api.CameraFrame());
        }
    }
}
