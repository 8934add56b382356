/*
 * Both buttons follow the same pattern: show a new LoadingPage in the main screen, then run its
 * Login or Offline method on a pool thread. This keeps the window responsive while that work runs.
 */
using DrataFen.Config;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DrataFen.Windows.Pages
{
    /// <summary>
    /// Interaction logic for LoginPage.xaml
    /// </summary>
    public partial class LoginPage : Page
    {
        public LoginPage()
        {
            InitializeComponent();
            this.btnLogin.Click += (a, b) =>
            {
                LoadingPage lp = new LoadingPage();
                App.MainScreen.Content = lp;
                // The page passes itself so LoadingPage can read the typed name, which LoadingPage
                // must do through the dispatcher.
                Task.Run(() => lp.Login(this));
            };
            this.btnOffline.Click += (a, b) =>
            {
                LoadingPage lp = new LoadingPage();
                App.MainScreen.Content = lp;
                Task.Run(() => lp.Offline(this));
            };
        }

        /// <summary>
        /// Puts the given text in the error label and makes the label visible.
        /// </summary>
        public void setError(string error)
        {
            this.lblError.Content = error;
            this.lblError.Visibility = Visibility.Visible;
        }
    }
}
