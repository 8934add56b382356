/*
 * Runs on a pool thread once the user picks a login option. It sets App.User from the login page's
 * name field, loads and applies hotkeys, and then, on the UI thread, builds the main page and puts
 * it into the main screen. Each read of a login-page control and each UI change goes through
 * Dispatcher.Invoke, because Task.Run starts these methods off the UI thread.
 */
using DrataFen.Config;
using DrataFen.Native;
using System.Windows;
using System.Windows.Controls;

namespace DrataFen.Windows.Pages
{
    /// <summary>
    /// Interaction logic for LoadingPage.xaml
    /// </summary>
    public partial class LoadingPage : Page
    {
        public LoadingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// App.User is set before the hotkeys load, and the main page is built only after
        /// ApplyAllHotkeys returns.
        /// </summary>
        public void Login(LoginPage login)
        {
            this.Dispatcher.Invoke(() => App.User = new Users.User(login.tbUname.Text));
            HotkeyConfig.Load();
            HotkeyConfig.ApplyAllHotkeys();
            this.Dispatcher.Invoke(() =>
            {
                App.CreateMainPageAndWindowList();
                App.MainScreen.Content = App.MainPage;
                App.MainScreen.EnableCaptureControls();
                App.MainScreen.SetTeamsStatus();
                App.MainPage.SetZalsavexStatus();
            });
        }

        public void Offline(LoginPage login)
        {
            string uname = "";
            this.Dispatcher.Invoke(() =>
            {
                // A null login page or a blank name falls back to the name "offline". For example,
                // a name made only of spaces gives "offline".
                uname = (login == null || string.IsNullOrWhiteSpace(login.tbUname.Text)) ? "offline" : login.tbUname.Text;
            });

            Users.User user = new Users.User(uname);
            // Clears the password box on the UI thread. This step is skipped when no login page is
            // given.
            if (login != null) this.Dispatcher.Invoke(() => login.tbPwd.Password = "");
            App.User = user;

            HotkeyConfig.Load();
            HotkeyConfig.ApplyAllHotkeys();
            this.Dispatcher.Invoke(() =>
            {
                App.CreateMainPageAndWindowList();
                App.MainScreen.Content = App.MainPage;
                App.MainScreen.EnableCaptureControls();
                // At the start the status is shown once Teams and the Meldingensysteem are set up.
                if (login != null)
                {
                    App.MainScreen.SetTeamsStatus();
                    App.MainPage.SetZalsavexStatus();
                }
            });
        }


    }
}
