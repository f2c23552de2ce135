/*
 * A property name paired with its new value; both are freely settable.
 */
namespace Lornetec.CompareTool.ComparisonDisplay
{
    public class StateChange
    {
        public string PropertyName { get; set; }
        public object NewValue { get; set; }
    }
}
