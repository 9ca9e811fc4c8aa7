/*
 * Holds process-wide string settings in a static dictionary that Initialization replaces from a
 * JSON object; Get returns null for a missing key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SmartClient.Backdoor
{
    public class SharedVariable
    {
        static Dictionary<string, string> variables = new Dictionary<string, string>();
        public static bool Initialization(string json)
        {
            variables = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            return variables != null;
        }

        public static void Set(string key, string value)
        {
            // Removing first lets Set overwrite an existing key instead of throwing.
            variables.Remove(key);
            variables.Add(key, value);
        }

        public static string Get(string key)
        {
            string value = null;
            variables.TryGetValue(key, out value);
            return value;
        }
    }
}
