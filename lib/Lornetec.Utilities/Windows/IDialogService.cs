using System;

namespace Lornetec.Utilities.Windows
{
    /// <summary>
    /// Modal message dialogs; parentType names the window type that owns the dialog.
    /// </summary>
    public interface IDialogService
    {
        void Info(string msg, Type parentType = null);

        void Error(string msg, Type parentType = null);

        void Warn(string msg, Type parentType = null);

        bool AskYesNoQuestion(string msg, Type parentType = null);
    }
}
