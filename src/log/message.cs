/*
 * Appends a timestamped message to a JSON array file under Application.persistentDataPath, keeping
 * only the newest 100 entries, and also stores the latest line in PlayerPrefs under "message".
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace log
{
    public static class message
    {
        public static void log(string message)
        {
            string timestamp = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Newtonsoft writes each pair as an object with Key (the timestamp) and Value (the
            // text).
            KeyValuePair<string, string> logMessage = new KeyValuePair<string, string>(timestamp, message);
            PlayerPrefs.SetString("message", timestamp + ": " + message);

            string path = Application.persistentDataPath + "/log.json";

            if (File.Exists(path))
            {
                // File content that deserializes to null yields an empty list; the loop drops the
                // oldest entries until a slot is free, so 100 stored entries become 99 plus the
                // new one.
                List<object> data = JsonConvert.DeserializeObject<List<object>>(File.ReadAllText(path)) ?? new List<object>();
                while (data.Count >= 100)
                {
                    data.RemoveAt(0);
                }
                data.Add(logMessage);
                string serializedData = JsonConvert.SerializeObject(data, Formatting.Indented);
                File.WriteAllText(path, serializedData);
            }
            else
            {
                List<object> data = new List<object>
                {
                    logMessage
                };
                string serializedData = JsonConvert.SerializeObject(data, Formatting.Indented);
                File.WriteAllText(path, serializedData);
            }
        }
    }
}
