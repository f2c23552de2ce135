using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lornetec.CompareTool.Activation
{
    /// <summary>
    /// Interaction logic for ActivationWindow.xaml
    /// </summary>
    public partial class ActivationWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ActivationWindow()
        {
            InitializeComponent();
        }

        void KeyTextBox_TextChanged(object a, TextChangedEventArgs e)
        {
            // DataContext may be unset or of another type, in which case the cast yields null and
            // the completeness flag is not updated.
            if (ViewModel != null)
            {
                // Copies the mask-complete state to the view model on every edit so it can report
                // whether the key is complete.
                ViewModel.IsMaskFull = ProductKeyTextBox.IsMaskFull;
            }
        }

        private ActivationWindowViewModel ViewModel
        {
            get { return DataContext as ActivationWindowViewModel; }
        }

        private void Hyperlink_MouseLeftButtonDown(object a, MouseButtonEventArgs e)
        {
            ViewModel.OpenOrderWebpage();
        }

        private void RadioButtonDemo_Checked(object a, RoutedEventArgs e)
        {
            // Checking this option moves input straight to the key field.
            ProductKeyTextBox.Focus();
        }

        /// <summary>
        /// We need to manually adjust the caret's position due to the fact that we are using a product key mask where the '-'
        /// is there on the display but not included when entering the product key.
        /// </summary>
        private void KeyTextBox_PreviewMouseDown(object a, MouseButtonEventArgs e)
        {
            // Focus the text box always first... this seems to fix the initial issue with the caret not appearing
            ProductKeyTextBox.Focus();

            // Get the value we have typed so far
            var productKey = ProductKeyTextBox.Text;
            
            // This seemling complicated code finds the equivalent characters count in the display value
            // Since we use a product key mask where the '-' is there on display but not included when entering
            var equivalentCharacterCount = 0;
            // Counts only letters and digits, so mask placeholders and the displayed dashes are
            // skipped. One dash is then added per five counted characters: 12 typed characters
            // give 12 + 12/5 = 14 as the caret index.
            for (int i = 0; i < productKey.Length; i++)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(productKey[i].ToString(), @"[A-Z0-9a-z]"))
                {
                    equivalentCharacterCount++;
                }
            }

            // Add on the display '-' characters
            equivalentCharacterCount = equivalentCharacterCount + (equivalentCharacterCount / 5);
            
            // Move the caret to this position
            ProductKeyTextBox.Select(equivalentCharacterCount, 0);
            // Marking the click handled stops the default mouse handling from moving the caret to
            // the clicked point, which would undo the selection set above.
            e.Handled = true;
        }
    }
}
