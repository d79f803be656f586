/*
 * Reader settings used by Api.Do: $-prefixed metadata properties get no special handling,
 * date-like strings stay strings, and DateTime values without a zone are taken as UTC.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZalleTec.CyvaZa
{
    class ConverterJSON
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter
                {
                    DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal
                },
            },
        };
    }
}
