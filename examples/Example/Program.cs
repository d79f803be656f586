/*
 * The library's one short example: points Api.BaseURL at the service named by the first argument,
 * if there is one, then calls each public call once and prints what came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalleTec.CyvaZa;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Api.BaseURL = args[0];
            }
            var cameras = PrintCameras();

            var frame = Api.CameraFrame();
            Console.WriteLine(frame == null ? "CameraFrame: none (null)" : "CameraFrame: " + frame.Length + " bytes");

            // Switch to the camera after the active one, in its last mode.
            var change = new CameraChangeParams();
            if (cameras != null && cameras.Cameras.Count > 0)
            {
                var next = cameras.Cameras[(cameras.SelectedCameraIndex + 1) % cameras.Cameras.Count];
                change.ID = next.ID;
                change.CameraConfigInfo = next.Configs?.LastOrDefault();
            }
            var changed = Api.CameraChange(change);
            Console.WriteLine("CameraChange to {0}: code {1}, msg {2}", change.ID, changed.Code, FirstLine(changed.Msg));
            PrintCameras();

            var set = Api.CameraDetectRangeSet(new CameraDetectRangeSetParams
            {
                RenderWidth = 400,
                RenderHeight = 300,
                Dots = new List<Dot> { new Dot(100, 75), new Dot(300, 75), new Dot(300, 225), new Dot(100, 225) },
            });
            Console.WriteLine("CameraDetectRangeSet at 400x300: code {0}, msg {1}", set.Code, FirstLine(set.Msg));
            var range = Api.CameraDetectRangeGet(new CameraDetectRangeGetParams(320, 240));
            Console.WriteLine("CameraDetectRangeGet up to 320x240: code {0}, msg {1}", range.Code, FirstLine(range.Msg));
            if (range.Data != null)
            {
                Console.WriteLine("  render size {0}x{1}, dots {2}", range.Data.RenderWidth, range.Data.RenderHeight,
                    string.Join(" ", range.Data.Dots.Select(d => "(" + d.X + "," + d.Y + ")")));
            }
        }

        static CameraEnumReplyData PrintCameras()
        {
            var reply = Api.CameraEnum();
            Console.WriteLine("CameraEnum: code {0}, msg {1}", reply.Code, FirstLine(reply.Msg));
            if (reply.Data != null)
            {
                foreach (var camera in reply.Data.Cameras)
                {
                    Console.WriteLine("  {0}: {1}", camera.UniqueTag, string.Join(", ", (camera.Configs ?? new List<CameraConfigInfo>()).Select(c => c.UniqueTag)));
                }
                Console.WriteLine("  active camera {0}, mode {1}", reply.Data.SelectedCameraIndex, reply.Data.SelectedCameraConfigIndex);
            }
            return reply.Data;
        }

        // A failed call's msg is a whole exception text; its first line says enough here.
        static string FirstLine(string text)
        {
            return text?.Split('\n')[0];
        }
    }
}
