/*
 * A WPF Selector that runs a TransitionController over its WizardStep items. On first load it
 * collects the steps and starts the controller. A step's view is created the first time the
 * controller asks for that step's view model, and only the current step is left visible. Finishing
 * runs the bound FinishCommand.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Lornetec.CompareTool.MvvmWizard.Classes;

namespace Lornetec.CompareTool.MvvmWizard.Controls
{
    /// <summary>
    /// A wizard of WizardStep items that shows one step at a time; a step's view comes from
    /// WizardSettings.Instance.ViewResolver and its DataContext is the step's view model.
    /// </summary>
    public class Wizard : Selector
    {
        /// <summary>
        /// The controller's FinishCommand runs this command; when it is unset, finishing does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty FinishCommandProperty =
            DependencyProperty.Register(nameof(FinishCommand), typeof(ICommand), typeof(Wizard));

        private TransitionController _controller;

        public Wizard()
        {
            Loaded += OnLoaded;
        }

        public ICommand FinishCommand
        {
            get => (ICommand)GetValue(FinishCommandProperty);
            set => SetValue(FinishCommandProperty, value);
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is put back into the visual tree, and this
            // check keeps the existing controller with its history and shared context.
            if (_controller != null)
            {
                return;
            }

            // Step indices are positions in this list, which holds only the WizardStep items.
            var steps = Items.OfType<WizardStep>().ToList();
            _controller = new TransitionController(steps.Select(step => step.Name).ToList(),
                index => ViewModelOf(steps[index]), Show, () => FinishCommand?.Execute(null));
            await _controller.Start();
        }

        /// <summary>
        /// The view is created once, on the first request; content set in XAML is kept and used as
        /// it is.
        /// </summary>
        private static StepViewModelBase ViewModelOf(WizardStep step)
        {
            if (step.Content == null)
            {
                step.Content = WizardSettings.Instance.ViewResolver(step.ViewType);
            }

            // The content must be a FrameworkElement whose DataContext is a StepViewModelBase,
            // otherwise the cast throws.
            return (StepViewModelBase)((FrameworkElement)step.Content).DataContext;
        }

        /// <summary>
        /// The controller calls this after a step has been entered, to make that step the one
        /// shown.
        /// </summary>
        private void Show(int index)
        {
            SelectedIndex = index;
            // Every other item is collapsed; for example, index 1 of 3 leaves items 0 and 2
            // collapsed.
            for (int i = 0; i < Items.Count; i++)
            {
                ((UIElement)Items[i]).Visibility = i == index ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }

    /// <summary>A step of the Wizard; its x:Name is the step's name in TransitionContext.StepIndices.</summary>
    public class WizardStep : ContentControl
    {
        /// <summary>
        /// Read only when a step has no Content yet.
        /// </summary>
        public static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register(nameof(ViewType), typeof(Type), typeof(WizardStep));

        /// <summary>The type of the step's view.</summary>
        public Type ViewType
        {
            get => (Type)GetValue(ViewTypeProperty);
            set => SetValue(ViewTypeProperty, value);
        }
    }
}
