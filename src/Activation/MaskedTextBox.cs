/*
 * A text box that shows a 25-character alphanumeric key in uppercase groups of five and pads
 * unfilled positions with dashes. It reformats after every change and rejects keystrokes that are
 * not letters or digits.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lornetec.CompareTool.Activation
{
    public class MaskedTextBox : TextBox
    {
        /// <summary>
        /// Holds only the typed characters, with separators, padding and spaces removed.
        /// </summary>
        private string TextData => Text.Replace("_", string.Empty).Replace("-", string.Empty).Replace(" ", string.Empty);

        public bool IsMaskFull => Regex.IsMatch(TextData, @"^[0-9a-zA-Z]+$") &&
                                  TextData.Length == 25;

        public MaskedTextBox()
        {
            Text = GetMaskText();
            CaretIndex = 0;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Text = GetMaskText();
            e.Handled = true;
        }

        protected override void OnGotFocus(System.Windows.RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            SetCaret();
        }

        private void SetCaret()
        {
            // Adds one position for each completed group of five, to skip its separator, so 7
            // characters put the caret at index 8.
            CaretIndex = TextData.Length + TextData.Length / 5;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            char _char = Convert.ToChar(e.Text);

            // This reads as (not a digit and not a letter) or 25 characters already typed.
            if (!char.IsDigit(_char) && !char.IsLetter(_char) || TextData.Length > 24)
            {
                e.Handled = true;
            }
        }

        private string GetMaskText()
        {
            string textFromMask = TextData;
            StringBuilder result = new StringBuilder(textFromMask);
            for (int i = textFromMask.Length; i < 25; i++)
            {
                result.Append("-");
            }
            // Padding dashes are not word characters, so separators go only after full groups of
            // typed characters: ABCDEFG becomes ABCDE-FG followed by 18 dashes.
            string maskedText = Regex.Replace(result.ToString(), @"\w{5}(?!$)", @"$0-");
            SetCaret();
            return maskedText.ToUpper();
        }
    }
}
