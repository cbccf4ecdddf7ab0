/*
 * Converts models among JSON text, untyped JSON objects and XML with Json.NET. XML is never built
 * straight from a model: the model is serialized to JSON and that JSON is mapped to an XElement,
 * and XML input comes back through JSON the same way.
 */
using Newtonsoft.Json;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection
{
    public static class QFServiceSerializer
    {
        public static string SerializeToJson(object model)
        {
            return JsonConvert.SerializeObject(model);
        }

        public static string SerializeToJson<T>(T model)
        {
            return JsonConvert.SerializeObject(model);
        }

        public static object DeserializeFromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject(jsonString);
        }

        /// <summary>
        /// Round-trips through JSON text, so the result is Json.NET's untyped token tree (such as a
        /// JObject), not the model itself.
        /// </summary>
        public static object SerializeToJsonObject<T>(T model)
        {
            return DeserializeFromJson(SerializeToJson(model));
        }

        public static T DeserializeFromJson<T>(string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }

        public static string SerializeToXml(object model)
        {
            return SerializeToXElement(model).ToString();
        }

        public static XElement SerializeToXElement(object model)
        {
            return ConvertJsonToXElement(SerializeToJson(model));
        }

        public static string SerializeToXml<T>(T model)
        {
            return SerializeToXElement(model).ToString();
        }

        public static object DeserializeFromXml(string xmlString)
        {
            return DeserializeFromXElement(XElement.Parse(xmlString));
        }

        public static object DeserializeFromXElement(XElement element)
        {
            return DeserializeFromJson(ConvertXElementToJson(element));
        }

        public static XElement ConvertJsonToXElement(string jsonString)
        {
            try
            {
                // Without a root name, DeserializeXNode needs JSON with a single top-level
                // property; otherwise it throws and the fallback wraps everything in a "root"
                // element.
                return JsonConvert.DeserializeXNode(jsonString).Root;
            }
            catch
            {
                return JsonConvert.DeserializeXNode(jsonString, "root").Root;
            }
        }
        public static string ConvertXElementToJson(XElement element)
        {
            // Omitting the root object for elements named "root" undoes the wrapper added by the
            // fallback in ConvertJsonToXElement.
            return JsonConvert.SerializeXNode(element, Formatting.None, element.Name.LocalName == "root");
        }

        public static string ConvertXmlToJson(string xmlString)
        {
            return ConvertXElementToJson(XElement.Parse(xmlString));
        }
    }
}
