/*
 * Collects a first name, last name, email and serial number, sends them as escaped query
 * parameters to an activation URL, and records whether the reply text begins with "true". The URL
 * comes from easettings.xml when the grid loads, so Activate relies on that load having run first.
 * Callers read IsActivated and IsClosed after the window closes, and GetSNo returns the entered
 * serial.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Net;
using System.Xml;

namespace eAuthorLiteApp
{
    public partial class ActivationWindow : Window
    {

        public string GetSNo()
        { return txtLKey.Text; }


        public ActivationWindow()
        {
            InitializeComponent();
            this.Closing += new System.ComponentModel.CancelEventHandler(ActivationWindow_Closing);
        }

        /// <summary>
        /// Flags every kind of close, including the title-bar button, so callers can tell the
        /// window is gone.
        /// </summary>
        void ActivationWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IsClosed = true;
        }

        public bool IsActivated = false;
        public bool IsClosed = false;
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            IsClosed = true;
            this.Close();
        }

        public string acturl;
        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            // Only the first empty field, checked in the order first name, last name, email,
            // serial, is reported, and the server is not contacted.
            if (string.IsNullOrEmpty(txtFName.Text) ||
                string.IsNullOrEmpty(txtLName.Text) ||
                string.IsNullOrEmpty(txtEMail.Text) ||
                string.IsNullOrEmpty(txtLKey.Text))
            {
                if (string.IsNullOrEmpty(txtFName.Text))
                {
                    MessageBox.Show("First Name should not be empty..", "Validation Error");
                    return;
                }
                if (string.IsNullOrEmpty(txtLName.Text))
                {
                    MessageBox.Show("Last Name should not be empty..", "Validation Error");
                    return;
                }
                if (string.IsNullOrEmpty(txtEMail.Text))
                {
                    MessageBox.Show("Email should not be empty..", "Validation Error");
                    return;
                }
                if (string.IsNullOrEmpty(txtLKey.Text))
                {
                    MessageBox.Show("Serial No. should not be empty..", "Validation Error");
                }
                return;
            }

            // Shown while the request blocks, then hidden again below.
            this.activemesg.Visibility = System.Windows.Visibility.Visible;

            try
            {
              string url=acturl +
                        "?&id=1&fname=" + Uri.EscapeDataString(txtFName.Text) +
                        "&lname=" +
                        Uri.EscapeDataString(txtLName.Text) + "&email=" + Uri.EscapeDataString(txtEMail.Text) +
                        "&serialnum=" + Uri.EscapeDataString(this.txtLKey.Text);

                WebRequest request = WebRequest.Create (url) ;

                WebResponse response = request.GetResponse();

                Stream stream = response.GetResponseStream ();
                
                
                StreamReader sr= new StreamReader(stream);
                int ch=0;
                string str = "";
                char cr;
                // Reads the body byte by byte, turning each byte into one char.
                while((ch=stream.ReadByte())!=-1)
                {
                cr=(char)ch;
                str+=cr;
                }

                bool ac=false;
                // A reply of " TRUE\n" is lowercased and trimmed to "true", so activation
                // succeeds.
                if(str.ToLower().Trim().StartsWith("true"))ac=true;
                this.IsActivated = ac;

            }
            catch (Exception ex)
            { }

            // Runs after success or any exception; after an exception IsActivated keeps its prior
            // value.
            this.activemesg.Visibility = System.Windows.Visibility.Hidden;
            this.Close();
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            string basedirectory = ((App)App.Current).basedirectory;

            XmlDocument settingsdoc = new XmlDocument();
            settingsdoc.Load(basedirectory + "easettings.xml");
            // The activation URL is the inner text of the first child of the document's first
            // node.
            XmlNode rnode = settingsdoc.FirstChild;

            XmlNode actnode=rnode.FirstChild;
            acturl = actnode.InnerText;           
        }

        private void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            string url="http://www.vendor.example/en/products-eauthor-buy.html";
            System.Diagnostics.Process.Start(url);
        }
    }
}
