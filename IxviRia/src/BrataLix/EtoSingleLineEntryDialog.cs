using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;

namespace BrataLix
{
    /// <summary>
    /// Min max and lower larger than given for T of types int and double.
    /// </summary>
    /// <typeparam name="T">Alowed types are int and double</typeparam>
    public class ParseAndValidateNumber<T>
        where T : struct, IComparable<T>
    {
        /// <summary>
        /// If not given, minimum value is smallest int or double number.
        /// The optimal way is not to use Min and Max but LargerThan and LowerThan
        /// whih can be adjusted for double number format, i.e.
        /// LargerThan = .1 -> setting 0.100 is not allowed.
        /// </summary>
        public T? Min { get; set; }
        /// <summary>
        /// If not given, maximum value is largest int or double number.
        /// The optimal way is not to use Min and Max but LargerThan and LowerThan
        /// whih can be adjusted for double number format, i.e.
        /// LargerThan = .1 -> setting 0.100 is not allowed.
        /// </summary>
        public T? Max { get; set; }
        /// <summary>
        /// If not given, lower limit is smallest int or double number.
        /// The optimal way is not to use Min and Max but LargerThan and LowerThan
        /// whih can be adjusted for double number format, i.e.
        /// LargerThan = .1 -> setting 0.100 is not allowed.
        /// </summary>
        public T? LargerThan { get; set; }

        /// <summary>
        /// If not given, upper limit is largest int or double number.
        ///  The optimal way is not to use Min and Max but LargerThan and LowerThan
        /// whih can be adjusted for double number format, i.e.
        /// LargerThan = .1 -> setting 0.100 is not allowed.
        /// </summary>
        public T? LowerThan { get; set; }

        /// <summary>
        /// Validator callback passed to ValidationTextBox
        /// </summary>
        public bool TryParse(string input, out T value, out string errorMessage)
        {
            // int may be set only as whole number, without point neither commata!!!
            if (typeof(T) == typeof(int))
            {
                // Only int and double are parsed; any other T reaches the NotSupportedException
                // below. int.TryParse rejects "1.5" and "1,5", so an integer entry must be a whole
                // number.
                if (int.TryParse(input, out var parsedValue))
                {
                    // The parsed value is boxed and converted back to T, because the generic code
                    // cannot cast an int to T directly.
                    value = (T)Convert.ChangeType(parsedValue, typeof(T));
                }
                else
                {
                    value = default(T);
                    errorMessage = "Value must be whole number.";
                    return false;
                }
            }
            else if (typeof(T) == typeof(double))
            {
                // double.TryParse uses the current culture, so whether a point or a comma is the
                // decimal separator depends on the user's settings.
                if (double.TryParse(input, out var parsedValue))
                {
                    value = (T)Convert.ChangeType(parsedValue, typeof(T));
                }
                else
                {
                    value = default(T);
                    errorMessage = "Value must be numeric.";
                    return false;
                }
            }
            else
            {
                throw new NotSupportedException();
            }
            // The checks run in the order Min, Max, LargerThan, LowerThan, and only the first one
            // that fails is reported. Min and Max are inclusive; for example, Min = 0 accepts 0.
            if (Min.HasValue)
            {
                var minVal = Min.Value;
                if (Comparer<T>.Default.Compare(value, minVal) < 0)
                {
                    errorMessage = $"Minimum value is {Min}.";
                    return false;
                }
            }
            if (Max.HasValue)
            {
                var maxVal = Max.Value;
                if (Comparer<T>.Default.Compare(value, maxVal) > 0)
                {
                    errorMessage = $"Maximum value is {Max}.";
                    return false;
                }
            }
            // LargerThan and LowerThan are exclusive; for example, LargerThan = 0 rejects 0 and
            // accepts 0.001.
            if (LargerThan.HasValue)
            {
                var largerThanValue = LargerThan.Value;
                if (Comparer<T>.Default.Compare(value, largerThanValue) <= 0)
                {
                    errorMessage = $"Value must be larger than {LargerThan}.";
                    return false;
                }
            }
            if (LowerThan.HasValue)
            {
                var lowerThanValue = LowerThan.Value;
                if (Comparer<T>.Default.Compare(value, lowerThanValue) >= 0)
                {
                    errorMessage = $"Value must be lower than {LowerThan}.";
                    return false;
                }
            }
            // An empty message together with a true result marks valid input.
            errorMessage = "";
            return true;
        }
    }

    /// <summary>
    /// A modal dialog that holds a message, a validating text box, and OK and Cancel buttons. It
    /// closes with Ok only when the last parse succeeded.
    /// </summary>
    public class SingleLineEntryDialog<T> : Dialog<DialogResult>
    {
        public string Message
        {
            set
            {
                MessageLabel.Text = value;
            }
        }

        public ParseAndValidate<T> TryParse
        {
            set { TextBox.TryParse = value; }
        }

        /// <summary>
        /// Success flag for the last successful TryParse executed.
        /// </summary>
        public bool TryParseSuccess { get => TextBox.TryParseSuccess; }
        /// <summary>
        /// Value of the last successful TryParse executed.
        /// </summary>
        public T TryParseResult { get => TextBox.TryParseResult; }

        public string Text { get => TextBox.Text; set => TextBox.Text = value; }
        public override string ToolTip
        {
            get => TextBox.ToolTip;
            set => TextBox.ToolTip = value;
        }

        public ValidationTextBox<T> TextBox { get; }
        private Label MessageLabel { get; }

        public SingleLineEntryDialog()
        {
            TextBox = new ValidationTextBox<T>();
            MessageLabel = new Label();
            Padding = 10;
            // Closing the window any other way leaves the result at Cancel.
            Result = DialogResult.Cancel;

            DefaultButton = new Button { Text = "OK" };
            DefaultButton.Click += OnDefaultButton;

            AbortButton = new Button { Text = "Cancel" };
            AbortButton.Click += (sender, e) => Close(DialogResult.Cancel); ;

            Content = new TableLayout(MessageLabel, TextBox, 
                new TableLayout(new TableRow(DefaultButton, AbortButton))
                { Spacing = new Size(8, 8) })
            { Spacing = new Size(8, 8) };
        }

        /// <summary>
        /// OK does nothing while the text fails to parse, so the caller never gets Ok with an
        /// invalid value.
        /// </summary>
        void OnDefaultButton(object sender, EventArgs e)
        {
            if (TextBox.TryParseSuccess)
            {
                this.Close(DialogResult.Ok);
            }
        }
    }


    /// <summary>
    /// Rejects empty names and names that are already in ExistingNames. The check is case-sensitive
    /// under the default string comparer.
    /// </summary>
    public class NewNameValidator
    {
        public HashSet<string> ExistingNames { get; set; } = new HashSet<string>();

        public bool Validator(string inName, out string outName, out string errMessage)
        {
            // The name is passed through unchanged, even when it fails validation.
            outName = inName;
            // A null name is not caught by this check; it goes on to HashSet.Contains.
            if (inName == "")
            {
                errMessage = "Name cannot be empty string.";
                return false;
            }
            else if (ExistingNames.Contains(inName))
            {
                errMessage = "Name already exists.";
                return false;
            }
            errMessage = null;
            return true;
        }
    }
}
