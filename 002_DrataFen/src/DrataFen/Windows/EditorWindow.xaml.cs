using System.Windows;

namespace DrataFen.Windows
{
    /// <summary>
    /// Annotates a screenshot and saves, copies or e-mails it.
    /// </summary>
    public partial class EditorWindow : Window
    {
        public EditorWindow()
        {
            InitializeComponent();
        }
    }
}
