/*
 * Request bodies for a grid read, serialised by Json.NET. Each class carries grid indexes and ids
 * under the JSON keys grid_index and id, and the second types them as IEnumerable.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Modbusbutton3
{
    public class grid_get_req
    {
        [JsonProperty(PropertyName = "grid_index")]
        public System.Collections.Generic.List<int> grid_index { get; set; }

        [JsonProperty(PropertyName = "id")]
        public System.Collections.Generic.List<int> id { get; set; }
    }


    public class grid_get_req2
    {
        [JsonProperty(PropertyName = "grid_index")]
        public IEnumerable<int> grid_index { get; set; }

        [JsonProperty(PropertyName = "id")]
        public IEnumerable<int> id { get; set; }
    }

}
