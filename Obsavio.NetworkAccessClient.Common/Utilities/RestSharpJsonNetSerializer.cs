using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using RestSharp.Serializers;

namespace Obsavio.NetworkAccessClient.Common.Utilities
{
    /// <summary>
    /// Lets RestSharp write request bodies with Json.NET, property names following a naming strategy.
    /// </summary>
    public class RestSharpJsonNetSerializer : ISerializer
    {
        private readonly JsonSerializerSettings _settings;

        private RestSharpJsonNetSerializer(JsonSerializerSettings settings)
        {
            _settings = settings;
        }

        public static RestSharpJsonNetSerializer WithCustomNamingStrategy<T>() where T : NamingStrategy, new()
        {
            return new RestSharpJsonNetSerializer(new JsonSerializerSettings
                {
                    ContractResolver = new DefaultContractResolver { NamingStrategy = new T() }
                });
        }

        public string ContentType { get; set; } = "application/json";

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, _settings);
        }
    }
}
