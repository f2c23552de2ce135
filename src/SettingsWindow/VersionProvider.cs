using System;
using System.Reflection;


namespace Lornetec.CompareTool.SettingsWindow
{
  public class VersionProvider
    {
      private static readonly Func<string> DefaultLogic = () => typeof(App).Assembly.GetName().Version.ToString(3);
      private static Func<string> currentLogic = DefaultLogic;
      public static string Current => currentLogic();

      /// <summary>
      /// The replacement stays in effect for every caller until RevertToDefaultLogic restores the
      /// assembly lookup.
      /// </summary>
      public static void ReplaceCurrentLogic(Func<string> newLogic) => currentLogic = newLogic;

      public static void RevertToDefaultLogic() => currentLogic = DefaultLogic;
    }
}
