namespace Zalsavex.CallApplication.OutlookAddin.Models.Validation
{
    /// <summary>
    /// Marks form controls valid or invalid.
    /// </summary>
    public static class RadComboboxValidation
    {
    }
}
