/*
 * A write-only Newtonsoft.Json converter that rounds float and double values, nullable ones
 * included, to a fixed number of decimals as they are written.
 */
using System;
using Newtonsoft.Json;

namespace Lornetec.CompareRunner.Messages
{
    /// <summary>
    /// Writes float and double values rounded to the given number of decimals.
    /// </summary>
    public class FloatFormatJsonConverter : JsonConverter
    {
        private readonly int _decimals;

        public FloatFormatJsonConverter(int decimals)
        {
            _decimals = decimals;
        }

        /// <summary>
        /// Reading uses the serializer's default handling of these types, so ReadJson is not
        /// reached by the serializer.
        /// </summary>
        public override bool CanRead => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(double) || objectType == typeof(float) || objectType == typeof(double?) || objectType == typeof(float?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Math.Round rounds half to even, so 0.125 with 2 decimals is written as 0.12, not
            // 0.13.
            writer.WriteValue(Math.Round(Convert.ToDouble(value), _decimals));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException("FloatFormatJsonConverter only writes.");
        }
    }
}
