/*
 * Writes objects to disk as indented JSON. A Protobuf message is first formatted by
 * Google.Protobuf's JsonFormatter, then reparsed and re-serialized with Newtonsoft to add
 * indentation, while plain objects go straight through Newtonsoft. Both paths replace any existing
 * file.
 */
using Google.Protobuf;
using Newtonsoft.Json;
using System;
using System.IO;

namespace Torbenia.LineScan.LineView.Core
{
    public class JsonFileHelper
    {
        public static void WriteProtobufToJsonFile(IMessage messageObject, String filename)
        {
            // formatDefaultValues writes fields that hold default values such as zero or empty
            // instead of leaving them out.
            JsonFormatter.Settings settings = new(formatDefaultValues: true);
            JsonFormatter formatter = new(settings);
            string jsonString = formatter.Format(messageObject);
            // Reparsing into a generic object lets Newtonsoft re-emit the same JSON with
            // indentation.
            object jsonObj = JsonConvert.DeserializeObject(jsonString);

            string formattedJson = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
            StreamWriter sw = new(filename);
            sw.Write(formattedJson);
            sw.Close();
        }

        /// <summary>
        /// Writes value as indented JSON to filePath, replacing any existing file.
        /// </summary>
        internal void WriteJsonFile(string filePath, object value)
        {
            string formattedJson = JsonConvert.SerializeObject(value, Formatting.Indented);
            System.IO.File.WriteAllText(filePath, formattedJson);
        }
    }
}
