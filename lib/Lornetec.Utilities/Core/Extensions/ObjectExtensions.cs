/*
 * Turns any object into JSON text through Json.NET with optional converters, guards a reference
 * against null while handing it back for chaining, and writes a bool as a JavaScript literal.
 */
using System;
using Newtonsoft.Json;

namespace Lornetec.Utilities.Core.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object value, params JsonConverter[] converters)
        {
            return JsonConvert.SerializeObject(value, converters);
        }

        public static T AssertNotNull<T>(this T value) where T : class
        {
            // The exception names the parameter "value", not the caller's variable.
            return value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>
        /// The JavaScript literal "true" or "false".
        /// </summary>
        public static string ToJsBoolean(this bool value)
        {
            return value ? "true" : "false";
        }
    }
}
