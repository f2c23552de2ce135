/*
 * Names a document side, Left or Right, with None as the zero default.
 */
namespace Lornetec.CompareTool.CompareSelector
{
    public enum SideEnum
    {
        None,
        Left,
        Right
    }
}
