/*
 * Hosts the masked key box and republishes whether the key is complete as the bindable IsMaskFull
 * property. It also takes over mouse clicks, so a click places the caret just after the last typed
 * character.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lornetec.CompareTool.Activation
{
    public partial class ProductKeyControl : UserControl
    {
        public static readonly DependencyProperty IsMaskFullProperty =
            DependencyProperty.Register(nameof(IsMaskFull), typeof(bool), typeof(ProductKeyControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ProductKeyProperty =
            DependencyProperty.Register(nameof(ProductKey), typeof(string), typeof(ProductKeyControl), new PropertyMetadata(null));

        public bool IsMaskFull
        {
            get => (bool)GetValue(IsMaskFullProperty);
            set => SetValue(IsMaskFullProperty, value);
        }

        public string ProductKey
        {
            get => (string)GetValue(ProductKeyProperty);
            set => SetValue(ProductKeyProperty, value);
        }

        public ProductKeyControl()
        {
            InitializeComponent();
        }

        private void OnMaskedTextChanged(object sender, TextChangedEventArgs e)
        {
            // This value is copied on each text change because MaskedTextBox.IsMaskFull is a plain
            // read-only property with no change notification.
            IsMaskFull = ProductKeyTextBox.IsMaskFull;
        }

        private void ProductMaskedTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ProductKeyTextBox.Focus();
            string text = ProductKeyTextBox.Text;
            int spaceCounter = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (Regex.IsMatch(text[i].ToString(), "[a-zA-Z0-9]"))
                {
                    spaceCounter++;
                }
            }

            // Counts the typed characters and adds one for each group of five to cover the
            // separators: 7 characters give caret index 8, just after the seventh.
            spaceCounter = spaceCounter + (spaceCounter / 5);
            ProductKeyTextBox.Select(spaceCounter, 0);
            // The click is marked handled so default mouse handling does not move the caret
            // elsewhere.
            e.Handled = true;
        }
    }
}
