namespace DrataFen.Windows.Controls
{
    /// <summary>
    /// The main page navigation.
    /// </summary>
    public class CustomNavigationView : Telerik.Windows.Controls.RadNavigationView
    {
    }
}
