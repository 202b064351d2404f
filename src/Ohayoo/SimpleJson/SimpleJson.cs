using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ohayoo.SimpleJson
{
    /// <summary>
    /// A JSON object: keys to values (strings, numbers, bools, null, JsonObject, JsonArray).
    /// ToString gives its JSON text.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// A JSON array.
    /// </summary>
    public class JsonArray : List<object>
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
