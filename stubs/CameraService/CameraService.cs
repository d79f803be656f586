/*
 * Stand-in for the camera service, which drives USB cameras and is not rebuilt here. It serves the
 * same JSON calls over HTTP from a camera list read from a file, keeps the active camera and mode
 * and the detection polygon in memory, and returns a blank PPM picture as the frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Stubs
{
    /// <summary>
    /// Start reads the camera list, opens the listener and runs Serve on a background thread. Serve
    /// passes each request's path and body to Handle, which answers with a JSON envelope of code,
    /// msg and data built by Reply, or with null for an unknown path, which is sent as a 404. The
    /// active camera, its mode and the polygon are the only state kept between calls. The
    /// constructor takes the first camera and its first mode, so neither the list nor that camera's
    /// modes may be empty. Stop closes the listener, which ends Serve.
    /// </summary>
    public record Mode(int Width, int Height, int Fps, string Format);

    public record Camera(string Id, string Name, string UsbPath, string SysPath, List<Mode> ResolutionInfoList);

    public record Point(double X, double Y);

    record ChangeRequest(string Id, Mode ResolutionInfo);

    record RangeSetRequest(int RenderWidth, int RenderHeight, List<Point> DotList);

    record RangeGetRequest(int? MaxRenderWidth, int? MaxRenderHeight);

    public class CameraService
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        readonly HttpListener listener = new HttpListener();
        readonly List<Camera> cameras;
        Camera camera;
        Mode mode;
        // The polygon as fractions of the picture, so it fits any render size.
        List<Point> polygon = new List<Point>();

        CameraService(List<Camera> cameras)
        {
            this.cameras = cameras;
            this.camera = cameras[0];
            this.mode = this.camera.ResolutionInfoList[0];
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 18799;
            Start(port, args.Length > 1 ? args[1] : null);
            Console.WriteLine("Camera service stand-in listening on http://localhost:{0}/ (Ctrl+C stops it)", port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on http://localhost:port/ with the cameras of the given file (by default the
        /// cameras.json beside the program) and serves requests on a background thread.
        /// </summary>
        public static CameraService Start(int port, string camerasFile = null)
        {
            camerasFile ??= Path.Combine(AppContext.BaseDirectory, "cameras.json");
            var service = new CameraService(JsonSerializer.Deserialize<List<Camera>>(File.ReadAllText(camerasFile), Json));
            service.listener.Prefixes.Add("http://localhost:" + port + "/");
            service.listener.Start();
            new Thread(service.Serve) { IsBackground = true }.Start();
            return service;
        }

        public void Stop()
        {
            this.listener.Close();
        }

        void Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }
                try
                {
                    using (var response = context.Response)
                    {
                        // One connection a request: a kept-alive connection that HttpListener drops
                        // between two calls would fail the second call now and then.
                        response.KeepAlive = false;
                        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        byte[] bytes;
                        try
                        {
                            bytes = this.Handle(context.Request.Url.AbsolutePath, body);
                        }
                        catch (JsonException e)
                        {
                            bytes = Reply(400, "bad JSON: " + e.Message, null);
                        }
                        if (bytes == null)
                        {
                            response.StatusCode = 404;
                        }
                        else
                        {
                            response.OutputStream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A client that went away, or a request the listener refused itself, ends only that request.
                    Console.WriteLine(e.Message);
                }
            }
        }

        static byte[] Reply(int code, string msg, object data)
        {
            return JsonSerializer.SerializeToUtf8Bytes(new { code, msg, data }, Json);
        }

        static T Read<T>(string body)
        {
            return JsonSerializer.Deserialize<T>(body.Length == 0 ? "{}" : body, Json);
        }

        (int Width, int Height) FrameSize
        {
            get
            {
                return this.mode.Width == 0 && this.mode.Height == 0 ? (640, 480) : (this.mode.Width, this.mode.Height);
            }
        }

        byte[] Handle(string path, string body)
        {
            switch (path)
            {
                case "/rpc/camera/enum":
                    return Reply(200, "ok", new { cameraList = this.cameras, id = this.camera.Id, resolutionInfo = this.mode });
                case "/rpc/camera/change":
                    {
                        var request = Read<ChangeRequest>(body);
                        var camera = request.Id == null ? this.camera : this.cameras.FirstOrDefault(c => c.Id == request.Id);
                        if (camera == null)
                        {
                            return Reply(400, "no camera with id " + request.Id, null);
                        }
                        var mode = request.ResolutionInfo ?? camera.ResolutionInfoList?.FirstOrDefault();
                        if (camera.ResolutionInfoList?.Contains(mode) != true)
                        {
                            return Reply(400, "camera " + camera.Id + " has no mode " + mode, null);
                        }
                        this.camera = camera;
                        this.mode = mode;
                        return Reply(200, "ok", null);
                    }
                case "/rpc/camera/frame":
                    {
                        var (width, height) = this.FrameSize;
                        var header = Encoding.ASCII.GetBytes("P6\n" + width + " " + height + "\n255\n");
                        return header.Concat(new byte[width * height * 3]).ToArray();
                    }
                case "/rpc/camera/detect/range/set":
                    {
                        var request = Read<RangeSetRequest>(body);
                        if (request.RenderWidth == 0 || request.RenderHeight == 0)
                        {
                            return Reply(400, "renderWidth and renderHeight are required", null);
                        }
                        this.polygon = (request.DotList ?? new List<Point>())
                            .Select(d => new Point(d.X / request.RenderWidth, d.Y / request.RenderHeight)).ToList();
                        return Reply(200, "ok", null);
                    }
                case "/rpc/camera/detect/range/get":
                    {
                        var request = Read<RangeGetRequest>(body);
                        var (width, height) = this.FrameSize;
                        // A missing bound does not limit; with neither, the frame size is kept.
                        var scale = new[] { request.MaxRenderWidth / (double?)width, request.MaxRenderHeight / (double?)height }.Min() ?? 1;
                        int renderWidth = (int)Math.Round(width * scale), renderHeight = (int)Math.Round(height * scale);
                        var dots = this.polygon.Select(p => new { x = (int)Math.Round(p.X * renderWidth), y = (int)Math.Round(p.Y * renderHeight) });
                        return Reply(200, "ok", new { renderWidth, renderHeight, dotList = dots });
                    }
                default:
                    return null;
            }
        }
    }
}
