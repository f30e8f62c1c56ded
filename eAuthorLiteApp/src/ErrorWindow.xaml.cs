/*
 * Shows a dialog reporting that an Office version is not supported, with a contact button that
 * tries to open a web page and a button that closes the window. The caller sets ver before the
 * window loads, because Grid_Loaded builds the heading text from it. The contact button shows a
 * hand cursor while the mouse is over it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BrisaLix;
using System.Windows.Resources;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows.Input;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Threading;


namespace eAuthorLiteApp
{
    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    public partial class ErrorWindow : Window
    {
        /// <summary>
        /// Version text placed into the heading; if it is left null, the heading reads "Office  not
        /// supported" with nothing between the two words.
        /// </summary>
        public string ver;
        public ErrorWindow()
        {
            InitializeComponent();
            // Entering the contact button switches the cursor to a hand, and leaving it restores
            // the arrow.
            this.btnC.MouseEnter += new System.Windows.Input.MouseEventHandler(btnC_MouseEnter);
            this.btnC.MouseLeave += new System.Windows.Input.MouseEventHandler(btnC_MouseLeave);
        }

        void btnC_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnC.Cursor = Cursors.Hand;
        }
        void btnC_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnC.Cursor = Cursors.Arrow;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("sdfsdf");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            btnOK.Focus();
            
            head.Text = "Office " + ver + " not supported";
            
        }

        /// <summary>
        /// Opens the vendor contact page in Internet Explorer by its fixed install path.
        /// If that executable is not present, a message gives the page's address instead.
        /// </summary>
        void btnC_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo();
            sInfo.FileName = @"C:\Program Files\Internet Explorer\iexplore.exe";
            sInfo.Arguments = "http://www.vendor.example/v.1/index.php/en/contact-us";
            // Disposing the Process object after Start releases only this process handle; it does
            // not close the browser that was started.
            using (System.Diagnostics.Process p1 = new System.Diagnostics.Process())
            {
                p1.StartInfo = sInfo;
                try
                {
                    p1.Start();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    MessageBox.Show("The browser could not be started. Contact page: " + sInfo.Arguments);
                }
            }
        }
    }
}
