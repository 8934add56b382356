using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace Zalsavex.CallApplication.OutlookAddin.Models.Validation
{
    /// <summary>
    /// Marks form controls valid or invalid through the binding of their value: Text of a TextBox,
    /// SelectedItem of a RadAutoCompleteBox. The binding clears the mark itself on its next update.
    /// </summary>
    public static class RadComboboxValidation
    {
        public static void ValidationMarkInvalid(FrameworkElement element, string message)
        {
            BindingExpression binding = GetBinding(element);
            // Validation alone would name this namespace.
            System.Windows.Controls.Validation.MarkInvalid(binding, new ValidationError(new DataErrorValidationRule(), binding, message, null));
        }

        public static void ValidationClear(FrameworkElement element)
        {
            System.Windows.Controls.Validation.ClearInvalid(GetBinding(element));
        }

        private static BindingExpression GetBinding(FrameworkElement element)
        {
            if (element is TextBox)
            {
                return element.GetBindingExpression(TextBox.TextProperty);
            }
            return element.GetBindingExpression(RadAutoCompleteBox.SelectedItemProperty);
        }
    }
}
