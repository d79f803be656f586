/*
 * Request and reply for switching camera: ID picks the camera and the optional mode its
 * resolution; the reply has no data.
 */
using Newtonsoft.Json;

namespace ZalleTec.CyvaZa
{
    public class CameraChangeParams
    {
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ID;

        [JsonProperty("resolutionInfo", NullValueHandling = NullValueHandling.Ignore)]
        public CameraConfigInfo CameraConfigInfo;
    }

    public class CameraChangeReply : Response<object>
    {
    }
}
