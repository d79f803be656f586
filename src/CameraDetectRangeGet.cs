/*
 * Types for reading the detection polygon: the request gives the largest render size wanted, and
 * the reply returns a render size with the polygon's points.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZalleTec.CyvaZa
{
    public class CameraDetectRangeGetParams
    {
        /// <summary>
        /// DefaultValueHandling.Ignore drops a width or height of 0, so a 0 leaves that field out
        /// of the request JSON entirely.
        /// </summary>
        [JsonProperty("maxRenderWidth", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MaxRenderWidth;

        [JsonProperty("maxRenderHeight", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MaxRenderHeight;

        public CameraDetectRangeGetParams(int width,int height){
            this.MaxRenderHeight = height;
            this.MaxRenderWidth = width;
        }
    }

    /// <summary>
    /// One polygon point as x and y integers; used both in the get reply and in the set request.
    /// </summary>
    public class Dot
    {
        [JsonProperty("x", NullValueHandling = NullValueHandling.Ignore)]
        public int X;

        [JsonProperty("y", NullValueHandling = NullValueHandling.Ignore)]
        public int Y;

        public Dot(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }
    }

    public class CameraDetectRangeGetReplyData
    {
        [JsonProperty("renderWidth", NullValueHandling = NullValueHandling.Ignore)]
        public int RenderWidth;

        [JsonProperty("renderHeight", NullValueHandling = NullValueHandling.Ignore)]
        public int RenderHeight;

        [JsonProperty("dotList", NullValueHandling = NullValueHandling.Ignore)]
        public List<Dot> Dots;
    }

    public class CameraDetectRangeGetReply : Response<CameraDetectRangeGetReplyData>
    {
        
    }
}
