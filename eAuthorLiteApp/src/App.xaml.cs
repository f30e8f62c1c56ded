/*
 * Stores the executable's base directory and an optional first command-line argument on the
 * application object, then creates the main window and shows it only when its StartFlag is set;
 * other windows read basedirectory through App.Current.
 */
using System;
using System.Linq;
using System.Windows;

using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Controls;

namespace eAuthorLiteApp
{
    public partial class App : Application
    {
        public bool appdebug = true;
        public string shfilename;
        public string basedirectory;
        public string currentWindow;

        protected void OnStartup(object sender, StartupEventArgs e)
        {
            this.basedirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            shfilename = "";
            if (e.Args.Count() > 0)
            {
                shfilename = e.Args[0];
            }


            MainWindow wind = new MainWindow();
            if (wind. StartFlag)
                wind.Show();

        }


    }
}
