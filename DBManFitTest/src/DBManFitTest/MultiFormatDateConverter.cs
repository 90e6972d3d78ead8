/*
 * Converts nullable DateTime values to and from JSON strings using a list of exact formats.
 * Reading tries each format in list order and returns the first match. Writing always uses the
 * first format, so a value read with a later format is written back in the first one. The format
 * list comes from the constructor, which a JsonConverter attribute feeds with two format strings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Globalization;

namespace DBManFitTest
{
    public class MultiFormatDateConverter : JsonConverter
    {
        /// <summary>
        /// This starting list is always replaced, because the constructor that does so is the only
        /// one the class has.
        /// </summary>
        private List<string> _dateTimeFormats = new List<string> { "yyyy-MM-dd HH:mm:ss" };

        public MultiFormatDateConverter(string firstFormat, string secondFormat)
        {
            // The order matters. firstFormat is tried first when reading, and it is the only format used
            // when writing.
            DateTimeFormats = new List<string> { firstFormat, secondFormat };
        }

        public List<string> DateTimeFormats
        {
            get { return _dateTimeFormats; }
            set { _dateTimeFormats = value; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var isNullable = Nullable.GetUnderlyingType(objectType) != null;
            var value       = (string)reader.Value;

            if (isNullable)
            {
                // Null or empty text gives null only for a nullable target. For a plain DateTime,
                // empty text fails every format and ends in the JsonException below.
                if (String.IsNullOrEmpty(value) || reader.TokenType == JsonToken.Null)
                    return null;
            }

            DateTime dt;
            foreach (var format in DateTimeFormats)
            {
                // With formats "yyyy-MM-dd HH:mm:ss" then "yyyy-MM-dd", date-only text fails the
                // first and matches the second. DateTimeStyles.None applies no conversion, so the
                // result is midnight with Kind Unspecified.
                if (DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                    return dt;
            }

            throw new JsonException("Unable to parse \"" + value + "\" as a date.");
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            string strTimeValue;
            // A date-only value read through the second format is therefore written back with "
            // 00:00:00" after the date.
            string format = DateTimeFormats[0];

            if (value is DateTime)
            {
                strTimeValue = ((DateTime)value).ToString(format, CultureInfo.InvariantCulture);
            }
            else
            {
                throw new JsonSerializationException(
                    string.Format("Unexpected value when converting date. Expected DateTime or DateTimeOffset, got {0}.",
                                   CultureInfo.InvariantCulture));
            }

            writer.WriteValue(strTimeValue);
        }
    }
}
