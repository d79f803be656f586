/*
 * Sends each call to the local service and turns the answer into typed replies. Every JSON call
 * goes through Do, which posts to BaseURL plus a path, waits up to three seconds and deserializes
 * the whole body with ConverterJSON.Settings. The public wrappers catch any exception and return a
 * reply with Code 0 and the exception text in Msg. CameraFrame instead fetches raw bytes and
 * returns null on failure.
 */
using Newtonsoft.Json;
using ZalleTec.CyvaZa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace ZalleTec.CyvaZa
{
    public class Api
    {
        /// <summary>
        /// Shared by every call, and each request reads it when it is built, so changing it
        /// redirects all later requests.
        /// </summary>
        public static string BaseURL = "http://localhost:18799";

        /// <summary>
        /// Drains a stream into one array, reading up to 1000 bytes at a time until Read returns 0
        /// at end of stream.
        /// </summary>
        static byte[] ReadStream(Stream stream)
        {
            List<byte> buffer = new List<byte>();
            byte[] readBuffer = new byte[1024];
            int len = stream.Read(readBuffer, 0, 1000);
            while (len > 0)
            {
                for (int i = 0; i < len; i++)
                {
                    buffer.Add(readBuffer[i]);
                }
                len = stream.Read(readBuffer, 0, 1000);
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// T is the request body type and F the reply type. A null body sends no request content,
        /// as CameraEnum does. A non-success HTTP status makes GetResponse throw WebException,
        /// which the callers catch.
        /// </summary>
        static F Do<T, F>(string method, string url, T body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseURL + url);
            request.Method = method;
            request.ContentType = "application/json";
            request.Timeout = 3000;
            if (body != null)
            {
                using (var requestStream = request.GetRequestStream())
                {
                    // The body goes out as indented JSON encoded in UTF-8, so the field names come
                    // from the JsonProperty attributes of T.
                    var postBytes = (Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body, Formatting.Indented)));
                    requestStream.Write(postBytes, 0, postBytes.Length);
                }
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                var respBytes = ReadStream(response.GetResponseStream());

                return JsonConvert.DeserializeObject<F>(Encoding.UTF8.GetString(respBytes), ConverterJSON.Settings);
            }
        }

        // /rpc/camera/enum : 相机列表

        public static CameraEnumReply CameraEnum()
        {
            try
            {
                return Do<object, CameraEnumReply>("POST", "/rpc/camera/enum", null);
            }
            catch (Exception e)
            {
                return new CameraEnumReply { Code = 0, Msg = e.ToString() };
            }
        }

        public static byte[] CameraFrame()
        {
            try
            {
                // Returns the response bytes unchanged; unlike Do, it sets no timeout or content
                // type and parses nothing.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseURL + "/rpc/camera/frame");
                request.Method = "GET";
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return ReadStream(response.GetResponseStream());
                }
#pragma warning disable CA1031 // 不捕获常规异常类型
            }
            catch (Exception e)
#pragma warning restore CA1031 // 不捕获常规异常类型
            {
                Console.WriteLine(e.Message);
                // Null marks any failure, so callers must check for it before using the frame.
                return null;
            }
        }

        public static CameraChangeReply CameraChange(CameraChangeParams param)
        {
            try
            {
                return Do<CameraChangeParams, CameraChangeReply>("POST", "/rpc/camera/change", param);
            }
            catch (Exception e)
            {
                return new CameraChangeReply { Code = 0, Msg = e.ToString() };
            }
        }

        public static CameraDetectRangeGetReply CameraDetectRangeGet(CameraDetectRangeGetParams param)
        {
            try
            {
                return Do<CameraDetectRangeGetParams, CameraDetectRangeGetReply>("POST", "/rpc/camera/detect/range/get", param);
            }
            catch (Exception e)
            {
                return new CameraDetectRangeGetReply { Code = 0, Msg = e.ToString() };
            }
            
        }


        public static CameraDetectRangeSetReply CameraDetectRangeSet(CameraDetectRangeSetParams param)
        {
            try
            {
                return Do<CameraDetectRangeSetParams, CameraDetectRangeSetReply>("POST", "/rpc/camera/detect/range/set", param);
            }
            catch (Exception e)
            {
                return new CameraDetectRangeSetReply { Code = 0, Msg = e.ToString() };
            }
        }
    }
}
