using System;
using System.Runtime.Serialization;
using Lornetec.CompareTool.CustomControls;
using Lornetec.CompareTool.SimpleCefsWindow;
using Lornetec.WPF;
using Xunit;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class DialogTests
    {
        [Fact]
        public void ButtonsCloseTheDialogWithTheirAnswer()
        {
            Assert.Equal(new bool?[] { true, false, null }, new[] { Press(d => d.AcceptCommand), Press(d => d.NoCommand), Press(d => d.CancelCommand) });

            var browser = new SimpleCefViewModel();
            var closed = 0;
            browser.CloseWindowEventHandler += (s, e) => closed++;
            browser.CancelCommand.Execute(null);
            Assert.False(browser.IsAccepted);
            browser.AcceptCommand.Execute(null);
            Assert.True(browser.IsAccepted);
            Assert.Equal(2, closed);
        }

        /// <summary>
        /// The constructor takes WPF's MessageBoxButton and MessageBoxImage, which Mono cannot load:
        /// the dialog is made without it (it sets only labels and icons). Null when the dialog stays open.
        /// </summary>
        private static bool? Press(Func<CustomDialogServiceWindowViewModel, SafeCommand> button)
        {
            var dialog = (CustomDialogServiceWindowViewModel)FormatterServices.GetUninitializedObject(typeof(CustomDialogServiceWindowViewModel));
            var closed = false;
            dialog.CloseWindowEventHandler += (s, e) => closed = true;
            button(dialog).Execute(null);
            Assert.True(closed);
            return dialog.IsAccepted;
        }
    }
}
