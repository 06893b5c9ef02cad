using Newtonsoft.Json;

namespace App.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Конвертирует объект в JSON строку
        /// </summary>
        /// <param name="source">Конвертируемый объект</param>
        /// <param name="formatting">Параметр, определяющий максимально читаемый выходной файл данных</param>
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
        {
            // Null yields an empty string, not the text "null" that JsonConvert would produce.
            if (source == null)
            {
                return string.Empty;
            }
            return JsonConvert.SerializeObject(source, formatting);
        }
    }
}
