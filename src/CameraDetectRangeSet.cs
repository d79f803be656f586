/*
 * Request for storing a new detection polygon: the dots are sent together with RenderWidth and
 * RenderHeight, the same shape the get reply returns, and the reply carries no data.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZalleTec.CyvaZa
{
    public class CameraDetectRangeSetParams
    {
        [JsonProperty("renderWidth", NullValueHandling = NullValueHandling.Ignore)]
        public int RenderWidth;

        [JsonProperty("renderHeight", NullValueHandling = NullValueHandling.Ignore)]
        public int RenderHeight;

        [JsonProperty("dotList", NullValueHandling = NullValueHandling.Ignore)]
        public List<Dot> Dots;
    }

    public class CameraDetectRangeSetReply : Response<object>
    {
        
    }
}
