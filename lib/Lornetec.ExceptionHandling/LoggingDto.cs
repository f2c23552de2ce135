using System.Collections.Generic;

namespace Lornetec.ExceptionHandling
{
    /// <summary>
    /// A usage event: its name and its properties.
    /// </summary>
    public class LoggingDto
    {
        public LoggingDto(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; }

        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }
}
