/*
 * Chooses StandardSquirrel or AutoUpdate; StandardSquirrel is zero and therefore the default.
 */
namespace Lornetec.CompareTool.Updater
{
    public enum UpdateStrategy
    {
        StandardSquirrel,
        AutoUpdate
    }
}
