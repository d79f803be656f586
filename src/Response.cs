/*
 * Generic envelope for every service reply: a numeric code, a message text, and a payload whose
 * type each reply class fixes through T.
 */
using Newtonsoft.Json;

namespace ZalleTec.CyvaZa
{
    public class Response<T>
    {
        // 错误码
        [JsonProperty("code",
            NullValueHandling = NullValueHandling.Ignore)
        ]
        public int Code;

        // 信息
        [JsonProperty("msg",
            NullValueHandling = NullValueHandling.Ignore)
        ]
        public string Msg;

        // 数据
        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public T Data;
    }
}
