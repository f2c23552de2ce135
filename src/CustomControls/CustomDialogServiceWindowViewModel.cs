/*
 * Holds the message text, button labels, button visibility flags and icon flags that the dialog
 * window binds to, all set once in the constructor from a MessageBoxButton and a MessageBoxImage.
 * Each button command records an answer in IsAccepted and then invokes CloseWindowEventHandler,
 * which the dialog service points at the window's CloseWindow.
 */
using Lornetec.WPF;
using System;
using System.Windows;

namespace Lornetec.CompareTool.CustomControls
{
    public class CustomDialogServiceWindowViewModel : LornetecViewModelBase
    {
        /// <summary>
        /// A public delegate field, not an event: Close invokes it with no null check, so it must
        /// be assigned before any command runs, or a NullReferenceException follows.
        /// </summary>
        public EventHandler CloseWindowEventHandler;

        public CustomDialogServiceWindowViewModel(MessageBoxButton button, MessageBoxImage image, string msg, string okButtonText = null, string noButtonText = null)
        {
            // These are the defaults for MessageBoxButton.OK. In that case the cancel and no
            // visibility flags stay false.
            OkButtonText = "OK";
            CancelButtonText = "Cancel";
            NoButtonText = "No";
            // In a YesNo dialog the Cancel button is relabelled "No", so that answer runs
            // CancelCommand and leaves IsAccepted null rather than false.
            if (button == MessageBoxButton.YesNo)
            {
                IsCancelButtonVisible = true;
                OkButtonText = "Yes";
                CancelButtonText = "No";
            }

            // Blank or whitespace custom labels fall back to the defaults. For example,
            // okButtonText "  " gives "Yes". The cancel label stays "Cancel".
            if (button == MessageBoxButton.YesNoCancel)
            {
                IsCancelButtonVisible = true;
                IsNoButtonVisible = true;
                OkButtonText = string.IsNullOrWhiteSpace(okButtonText) ? "Yes" : okButtonText;
                NoButtonText = string.IsNullOrWhiteSpace(noButtonText) ? "No" : noButtonText;
            }

            // Question and Information get their own icon flags. Every other image, including
            // Error and Warning, sets the warning flag.
            switch (image)
            {
                case MessageBoxImage.Question:
                    IsQuestionButtonVisible = true;
                    break;
                case MessageBoxImage.Information:
                    IsInfoButtonVisible = true;
                    break;
                default:
                    IsWarnButtonVisible = true;
                    break;
            }

            MsgText = msg;
        }

        /// <summary>
        /// Null until AcceptCommand (true) or NoCommand (false) runs; CancelCommand never sets it.
        /// </summary>
        public bool? IsAccepted => isAccepted;

        public bool IsCancelButtonVisible
        {
            get => isCancelButtonVisible;
            set
            {
                isCancelButtonVisible = value;
                RaisePropertyChanged(nameof(IsCancelButtonVisible));
            }
        }

        public bool IsNoButtonVisible
        {
            get => isNoButtonVisible;
            set
            {
                isNoButtonVisible = value;
                RaisePropertyChanged(nameof(IsNoButtonVisible));
            }
        }


        public string OkButtonText
        {
            get => okButtonText;
            set
            {
                okButtonText = value;
                RaisePropertyChanged(nameof(OkButtonText));
            }
        }

        public string MsgText
        {
            get => msgText;
            set
            {
                msgText = value;
                RaisePropertyChanged(nameof(MsgText));
            }
        }

        public string CancelButtonText
        {
            get => cancelButtonText;
            set
            {
                cancelButtonText = value;
                RaisePropertyChanged(nameof(CancelButtonText));
            }
        }

        public string NoButtonText
        {
            get => noButtonText;
            set
            {
                noButtonText = value;
                RaisePropertyChanged(nameof(NoButtonText));
            }
        }

        /// <summary>
        /// Each read of these properties builds a new SafeCommand instance.
        /// </summary>
        public SafeCommand AcceptCommand => new SafeCommand(() => AcceptButton());
        public SafeCommand CancelCommand => new SafeCommand(() => Close());
        public SafeCommand NoCommand => new SafeCommand(() => NoButton());

        public bool IsQuestionButtonVisible
        {
            get => isQuestionButtonVisible;
            set
            {
                isQuestionButtonVisible = value;
                RaisePropertyChanged(nameof(IsQuestionButtonVisible));
            }
        }

        public bool IsInfoButtonVisible
        {
            get => isInfoButtonVisible;
            set
            {
                isInfoButtonVisible = value;
                RaisePropertyChanged(nameof(IsInfoButtonVisible));
            }
        }

        public bool IsWarnButtonVisible
        {
            get => isWarnButtonVisible;
            set
            {
                isWarnButtonVisible = value;
                RaisePropertyChanged(nameof(IsWarnButtonVisible));
            }
        }

        private void Close()
        {
            CloseWindowEventHandler(this, EventArgs.Empty);
        }

        private void AcceptButton()
        {
            isAccepted = true;
            Close();
        }

        private void NoButton()
        {
            isAccepted = false;
            Close();
        }

        private bool isCancelButtonVisible;
        private string okButtonText;
        private string msgText;
        private string cancelButtonText;
        private string noButtonText;
        private bool isNoButtonVisible;
        private bool? isAccepted;
        private bool isQuestionButtonVisible;
        private bool isInfoButtonVisible;
        private bool isWarnButtonVisible;
    }
}
