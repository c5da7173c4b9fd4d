/*
 * Provides an integer spin box whose template supplies two repeat buttons and a text box. Button
 * clicks step Value by StepValue and clamp it to Minimum and Maximum. Typed or pasted text is
 * first checked by IsTextAllowed and then reaches Value through a two-way binding set up when the
 * template is applied. HasError follows the text box's validation state after each text change and
 * on focus loss, so a parent can react to text that does not convert.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace iPrintLite
{
    public class NumericUpDown : Control
    {
        private RepeatButton _UpButton;
        private RepeatButton _DownButton;

        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty StepProperty;
        public static readonly DependencyProperty HasErrorProperty;

        static NumericUpDown()
        {
            // Registered defaults are Maximum 10, Minimum 0, StepValue 1, Value 0 and HasError
            // false. The default style key makes the control take its template from the style
            // keyed by its type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(NumericUpDown), new UIPropertyMetadata(10));
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(NumericUpDown), new UIPropertyMetadata(0));
            StepProperty = DependencyProperty.Register("StepValue", typeof(int), typeof(NumericUpDown), new FrameworkPropertyMetadata(1));
            ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(NumericUpDown), new FrameworkPropertyMetadata(0));
            HasErrorProperty = DependencyProperty.Register("HasError", typeof(bool), typeof(NumericUpDown), new FrameworkPropertyMetadata(false));

        }

        #region Properties
        public int Maximum
        {
            get
            {
                return (int)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Value
        {
            get
            {
                return (int)GetValue(ValueProperty);
            }
            set
            {
                // SetCurrentValue changes the value without removing a binding on Value, so a
                // bound Value keeps its binding when the buttons step it.
                SetCurrentValue(ValueProperty, value);
            }
        }

        public int StepValue
        {
            get
            {
                return (int)GetValue(StepProperty);
            }
            set
            {
                SetValue(StepProperty, value);
            }
        }

        public bool HasError
        {
            get
            {
                return (bool)GetValue(HasErrorProperty);
            }
            set
            {
                SetValue(HasErrorProperty, value);
            }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain elements named Part_UpButton, Part_DownButton and
            // Text_Value. A missing one yields null from the as cast, and the subscription below
            // throws.
            _UpButton = Template.FindName("Part_UpButton", this) as RepeatButton;
            _DownButton = Template.FindName("Part_DownButton", this) as RepeatButton;
            _UpButton.Click += _UpButton_Click;
            _DownButton.Click += _DownButton_Click;
            var _ValueBox = Template.FindName("Text_Value", this) as TextBox;
            _ValueBox.PreviewTextInput += _PreviewTextInput;
            _ValueBox.TextChanged += _TxtValue_TextChanged;
            _ValueBox.LostFocus += _TxtValue_LostFocus;
            DataObject.AddPastingHandler(_ValueBox, _TxtValue_Pasting);

            //Bind after validation
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = new PropertyPath("Value");
            binding.Mode = BindingMode.TwoWay;
            // PropertyChanged pushes each accepted keystroke to Value at once. Text that cannot
            // convert, such as an empty box, leaves Value unchanged and marks a validation error
            // on the text box.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(_ValueBox, TextBox.TextProperty, binding);

        }

        private void _TxtValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            HasError = Validation.GetHasError(sender as TextBox);
        }

        private void _TxtValue_LostFocus(object sender, RoutedEventArgs e)
        {
            // A box left empty is refilled with the current Value on focus loss, so the text
            // converts again before HasError is read.
            if (String.IsNullOrEmpty((sender as TextBox).Text))
            {
                (sender as TextBox).Text = Convert.ToString(Value);
            }
            HasError = Validation.GetHasError(sender as TextBox);
        }

        private void _TxtValue_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data is considered; anything else, such as an image, is refused.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsTextAllowed(sender as TextBox, text)) e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void _PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed characters.
            e.Handled = !IsTextAllowed(sender as TextBox, e.Text);
        }

        private void _DownButton_Click(Object sender, RoutedEventArgs e)
        {
            // Steps only while above Minimum and clamps the result: Value 3, StepValue 5 and
            // Minimum 0 give -2, which becomes 0.
            if (Value > Minimum)
            {
                Value = Value - StepValue;
                if (Value < Minimum)
                {
                    Value = Minimum;
                }
            }
        }

        private void _UpButton_Click(Object sender, RoutedEventArgs e)
        {
            // Steps only while below Maximum and clamps the result: Value 8, StepValue 5 and
            // Maximum 10 give 13, which becomes 10.
            if (Value < Maximum)
            {
                Value = Value + StepValue;
                if (Value > Maximum)
                {
                    Value = Maximum;
                }
            }
        }

        private bool IsTextAllowed(TextBox tbx, String text)
        {
            // Only runs of plain digits pass, so signs, spaces and decimal points cannot be
            // entered.
            Regex regex = new Regex("^[0-9]+$");
            bool result = regex.IsMatch(text);
            if (result)
            {
                // Builds the text as it would read after the input: any selection is cut out, then
                // the new digits are inserted at the caret.
                String whole = tbx.Text;
                String newText = whole;
                if (!String.IsNullOrEmpty(tbx.SelectedText))
                {
                    newText = whole.Remove(tbx.SelectionStart, tbx.SelectionLength);
                }

                newText = newText.Insert(tbx.CaretIndex, text);

                // The check applies to the partial text. Text below Minimum is refused only when no
                // further digit can bring it into range: when it is 0, or one more digit would pass
                // Maximum. With Minimum 5 and Maximum 20, "1" may become "12". Text beyond the
                // Int32 range is refused.
                int value;
                if (!Int32.TryParse(newText, out value) || value > Maximum) result = false;
                else if (value < Minimum && (value == 0 || (long)value * 10 > Maximum)) result = false;
            }
            return result;
        }
    }
}
