using Newtonsoft.Json;
using System.IO;
using System.Xml.Serialization;

namespace App.Extensions
{
    /// <summary>
    /// Содержит методы расширения для типа string.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Десериализует объект из JSON строки.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого типа.</typeparam>
        /// <param name="source">JSON строка.</param>
        public static T JsonDeserialize<T>(this string source)
        {
            // The JSON literal null deserializes to default(T).
            return JsonConvert.DeserializeObject<T>(source);
        }
        /// <summary>
        /// Десериализует объект из XML строки.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого типа.</typeparam>
        /// <param name="value">XML строка.</param>
        public static T FromXml<T>(this string value)
        {
            using (TextReader reader = new StringReader(value))
            {
                // A new XmlSerializer is built on every call. Malformed XML, or a root element not
                // matching T, throws InvalidOperationException.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
