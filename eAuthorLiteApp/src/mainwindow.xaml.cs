/*
 * Lets the user pick a presentation file and a destination folder, edit a tree of frame titles,
 * and publish the slides as a SCORM 2004 package. The constructor checks the installed
 * presentation software version and a licence through fgprocess before the window can be used.
 * Publishing starts a worker thread that marshals RefreshDelegate back onto the UI dispatcher.
 * RefreshDelegate calls Publish, which copies template folders, runs the BrisaLix converters,
 * writes imsmanifest.xml from the tree and patches frame.html; an external archiver then zips the
 * publish folder, and the non-zip content is deleted. The publish folder path is rebuilt from
 * txtDest and txtPowerpoint in many places, so both texts must stay unchanged during a run.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using BrisaLix;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Security.Principal;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics;


namespace eAuthorLiteApp
{
    public partial class MainWindow : Window
    {
        public bool FirstSlide = false;
        /// <summary>
        /// Application base directory taken from App; CreatePublishDir reads it again before
        /// locating CommonContents.
        /// </summary>
        public string basedir;
        /// <summary>
        /// Fixed array of 15 slots; the constructor stores this window in slot 0.
        /// </summary>
        public Window[] topwindows;
        public int topwindowcount;
        /// <summary>
        /// Set to true only when the licence check passes; MainWindow_Closing asks for confirmation
        /// only while it is true.
        /// </summary>
        public bool StartFlag;
        /// <summary>
        /// Set by the cancel handlers after aborting the publish thread. Publish returns before
        /// writing the manifest when it is set, RefreshDelegate then skips archiving and the
        /// success message, and it is reset to false at the end of RefreshDelegate.
        /// </summary>
        public bool ThreadInterrupt = false;
        //Color Settings
        public string NavBackColor;
        public string HeadingColor;
        //Presentation Linking        
        public System.Windows.Controls.TreeView Tv;
        public string ppfile;
        /// <summary>
        /// Full path of the chosen file with every space replaced by an underscore; btnOpen_Click
        /// copies the original to this path when the two differ.
        /// </summary>
        string pptfile;
        /// <summary>
        /// Copy of the presentation inside the publish folder; Publish derives newfolder from it,
        /// and RefreshDelegate derives the expected zip name.
        /// </summary>
        string destpptfile;
        /// <summary>
        /// Resource identifiers collected in tree order by manifesOrganizationItems. Publish reads
        /// them by slide index, so it must hold at least one entry per slide.
        /// </summary>
        private List<string> scormresources;
        /// <summary>
        /// Root tree node created in Grid_Loaded; its header becomes the course title and its
        /// children become the frames.
        /// </summary>
        System.Windows.Controls.TreeViewItem maintvItem;
        /// <summary>
        /// Paths of the generated slide pages, in the order GenProcess.GetSlides returns them.
        /// </summary>
        string[] slidefiles;
        /// <summary>
        /// Used by Publish to count slides in the copied presentation.
        /// </summary>
        BrisaLix.ptcommon common;
        public bool IsDemo;
        public bool IsActivated;
        /// <summary>
        /// Set to true in the constructor, so publish errors show the exception text instead of the
        /// generic message.
        /// </summary>
        public bool IsDebug;
        /// <summary>
        /// Archiver process; RefreshDelegate reads its WorkingDirectory afterwards to find the
        /// folder it should clean.
        /// </summary>
        System.Diagnostics.Process pr;
        /// <summary>
        /// Folder of converted slide pages: destpptfile without its extension, plus "_files".
        /// </summary>
        string newfolder;
        /// <summary>
        /// Bound to progressBar.SetValue in RefreshDelegate and cleared after Publish returns.
        /// </summary>
        private UpdateProgressBarDelegate updatePbDelegate;
        private UpdateProgressBarTextDelegate updatePbTxtDelegate;        
        /// <summary>
        /// Worker thread started by btnPublish_Click; the cancel handlers inspect its state.
        /// </summary>
        Thread rthread;

        /// <summary>
        /// Registered for the Activated event in the constructor; it has no body.
        /// </summary>
        public void MainWindow_Activated(object sender, EventArgs e)
        {
        }

        public MainWindow()
        {
            InitializeComponent();

            // With this set to true, RefreshDelegate shows ex.Message for any publish failure.
            IsDebug = true;

            // Switches the cancel button's cursor to a hand while the pointer is over it, and back
            // to an arrow when it leaves.
            btnprocessclose.MouseEnter += (sobj, se) =>
            {
                btnprocessclose.Cursor = System.Windows.Input.Cursors.Hand;
            };
            btnprocessclose.MouseLeave += (sobj, se) =>
            {
                btnprocessclose.Cursor = System.Windows.Input.Cursors.Arrow;
            };

            basedir = ((App)System.Windows.Application.Current).basedirectory;
            this.ShowInTaskbar = true;

            StartFlag = false;
            double ver = 0;
            BrisaLix.GenClass objgen = new GenClass();
            // A value of 0 or above 14 stops the application. For example, 15 is shown as "2013"
            // in ErrorWindow and the process then ends; any value without a mapping is shown as
            // its number.
            ver = objgen.GetPPTVersion();
            if (ver == 0 || ver > 14)
            {
                string version;
                if (ver == 12) version = "2007";
                else if (ver == 14) version = "2010";
                else if (ver == 15) version = "2013";
                else version = ver.ToString();
                ErrorWindow win = new ErrorWindow();
                win.ver = version;
                win.ShowDialog();
                // Ends the process before the Closing handler is attached and before any licence
                // work.
                Environment.Exit(0);
            }

            // The handler asks for confirmation only once StartFlag has been set below.
            this.Closing += new
                System.ComponentModel.CancelEventHandler(MainWindow_Closing);
            this.Activated += new EventHandler(MainWindow_Activated);
            //Closing Events

            this.topwindows = new Window[15];
            // The post-increment stores this window at index 0 and leaves topwindowcount at 1.
            this.topwindows[topwindowcount++] = this;
            common = new BrisaLix.ptcommon();
            // Trial mode is the default until fgprocess reports an activation.
            IsDemo = true;

            //Get Current Machine name 
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            int i = wi.Name.LastIndexOf("\\");
            string MachineName = "";
            MachineName = wi.Name.Substring(0, i);

            fgprocess obj = new fgprocess();
            obj = new fgprocess();
            // When acc() fails, StartFlag stays false, so the Close call here skips the quit
            // confirmation.
            if (!obj.acc())
            {
                System.Windows.Forms.MessageBox.Show("Error in eAuthorLite. Contact sollaVel for new product");
                this.StartFlag = false;
                Close();
            }
            else
            {
                StartFlag = true;
                // Not activated: keep trial mode and mark the title. Activated: leave trial mode
                // and hide the Activate button.
                if (!obj.activateflag)
                {
                    this.Title = "eAuthor Lite (Trial Version)";
                }
                else
                {
                    IsDemo = false;
                    btnActivate.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            IsActivated = obj.activateflag;
            if (IsActivated)
            {
                int pos;
                string MachineName1 = "";
                if (obj.activationkey != null)
                {
                    pos = obj.activationkey.LastIndexOf("\\");
                    if (pos >= 0)
                    {
                        MachineName1 = obj.activationkey.Substring(0, pos);
                    }
                }
                if ((MachineName != MachineName1) || obj.activationkey == null)
                {
                    System.Windows.Forms.MessageBox.Show("Error in License, Contact sollaVel");
                    this.StartFlag = false;
                    Close();
                }
            }
        }

        /// <summary>
        /// With StartFlag false, the window closes without prompting. Otherwise "No" cancels the
        /// close, and "Yes" calls Environment.Exit, which ends the whole process, including any
        /// running publish thread.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (StartFlag)
            {
                System.Windows.MessageBoxResult res = System.Windows.MessageBox.Show("Do you want to Quit?", "Confirm", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                if (res != System.Windows.MessageBoxResult.Yes)
                {
                    e.Cancel = true;
                }
                else
                {
                    System.Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// The sender is cast to Image, so the handler may be attached only to Image elements; for
        /// any other sender the cast throws.
        /// </summary>
        private void ToolbarIcon_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.Image im = (System.Windows.Controls.Image)sender;
            im.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void ToolbarIcon_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.Image im = (System.Windows.Controls.Image)sender;
            im.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Does nothing when already activated. Otherwise it shows ActivationWindow modally; on
        /// success the serial from GetSNo is stored through fgprocess.UpdateActivation and
        /// IsActivated is set, which btnActivate_Click checks to leave trial mode.
        /// </summary>
        private void Activate()
        {
            if (!IsActivated)
            {
                ActivationWindow activewin = new ActivationWindow();
                activewin.ShowInTaskbar = false;
                activewin.ShowDialog();
                if (activewin.IsActivated)
                {
                    fgprocess fgactiv = new fgprocess();
                    string serno = activewin.GetSNo();
                    if (!fgactiv.UpdateActivation(true, serno))
                    {
                        System.Windows.Forms.MessageBox.Show("Error in Activation..., Try Again");
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Successfully activated eAuthorLite Software...");
                    }
                    IsActivated = true;
                }
                else
                {
                    // The error message appears only when the dialog reports failure and its
                    // IsClosed flag is false.
                    if (!activewin.IsClosed)
                    {
                        System.Windows.Forms.MessageBox.Show("Error in eAuthorLite Activation..., Try Again");
                    }
                }
            }
        }

        /// <summary>
        /// Pins Height and Width to the rendered size and keeps the title editor disabled until a
        /// node is selected. It creates the root node only once, because btnOpen_Click passes
        /// maintvItem to CreateFrameView and needs it to exist.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            this.Height = this.ActualHeight;
            this.Width = this.ActualWidth;
            txtTOCTitle.IsEnabled = false;
            if (tvNames.HasItems == false)
            {
                maintvItem = new System.Windows.Controls.TreeViewItem();
                tvNames.Items.Add(maintvItem);
            }
        }

        /// <summary>
        /// Sets the root header to a placeholder and appends one child per slide. For slidecnt 3 it
        /// adds "Frame 1", "Frame 2" and "Frame 3"; zero or a negative count adds none. It does not
        /// clear existing children; btnOpen_Click does that first.
        /// </summary>
        public System.Windows.Controls.TreeViewItem CreateFrameView(System.Windows.Controls.TreeViewItem mainItem, int slidecnt)
        {
            mainItem.Header = "TOC-Title";
            for (int i = 0; i < slidecnt; i++)
            {
                System.Windows.Controls.TreeViewItem item = new System.Windows.Controls.TreeViewItem();
                item.Header = "Frame " + (i + 1).ToString();
                mainItem.Items.Add(item);
            }
            return mainItem;
        }

        private void btnpfile_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Empties the archiver's working directory: it deletes every top-level file except
        /// SCORM2004.zip and every subdirectory, including their contents.
        /// </summary>
        private void pr_Exited(object sender, System.EventArgs e)
        {
            if (pr != null)
            {
                DirectoryInfo ConvFolder = new DirectoryInfo(pr.StartInfo.WorkingDirectory);

                DirectoryInfo[] dir = ConvFolder.GetDirectories();
                FileInfo[] files = ConvFolder.GetFiles("*.*");
                foreach (FileInfo file in files)
                {
                    if (file.Name != "SCORM2004.zip")
                    {
                        file.Delete();
                    }
                }
                foreach (DirectoryInfo di in dir)
                {
                    di.Delete(true);
                }
            }
        }

        /// <summary>
        /// Builds the publish folder as txtDest + "\Publish_" + the file name up to its last dot.
        /// For example, "D:\out" and "My_deck.pptx" give "D:\out\Publish_My_deck". txtPowerpoint
        /// must contain a dot, otherwise Substring receives -1 and throws.
        /// </summary>
        private void CreatePublishDir()
        {
            string pubfolder = txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf("."));
            if (!Directory.Exists(pubfolder))
            {
                Directory.CreateDirectory(pubfolder);
            }
            string fname = pptfile.Substring(pptfile.LastIndexOf("\\") + 1);
            fname = fname.Replace(" ", "_");
            destpptfile = pubfolder + "\\" + fname;
            // The presentation is copied only when no copy exists yet, so an earlier copy in the
            // publish folder is kept as it is.
            if (!File.Exists(destpptfile))
            {
                File.Copy(pptfile, destpptfile);
                // Keeps the text box in step with the copied name; this also raises
                // txtPowerpoint_TextChanged.
                txtPowerpoint.Text = fname;
            }

            basedir = ((App)System.Windows.Application.Current).basedirectory;
            string commondir = basedir + "CommonContents";
            DirectoryInfo ConvFolder = new DirectoryInfo(commondir);
            FileInfo[] files = ConvFolder.GetFiles("*.*");
            // The path is rebuilt because txtPowerpoint may have just changed.
            pubfolder = txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf("."));
            if (!Directory.Exists(pubfolder))
            {
                Directory.CreateDirectory(pubfolder);
            }
            // Copies only the top-level CommonContents files, overwriting existing ones so that
            // republishing refreshes them. The subfolders below are copied one by one and must
            // each exist under CommonContents, because GetFiles throws for a missing directory.
            for (int i = 0; i < files.Length; i++)
            {
                files[i].CopyTo(pubfolder + "\\" + files[i].Name, true);
            }

            //Common Folder
            ConvFolder = new DirectoryInfo(commondir + "\\common");
            files = ConvFolder.GetFiles("*.*");
            pubfolder = txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf(".")) + "\\common";
            if (!Directory.Exists(pubfolder))
            {
                Directory.CreateDirectory(pubfolder);
            }
            for (int i = 0; i < files.Length; i++)
            {
                files[i].CopyTo(pubfolder + "\\" + files[i].Name, true);
            }

            //extend Folder
            ConvFolder = new DirectoryInfo(commondir + "\\extend");
            files = ConvFolder.GetFiles("*.*");
            pubfolder = txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf(".")) + "\\extend";
            if (!Directory.Exists(pubfolder))
            {
                Directory.CreateDirectory(pubfolder);
            }
            for (int i = 0; i < files.Length; i++)
            {
                files[i].CopyTo(pubfolder + "\\" + files[i].Name, true);
            }

            //unique Folder
            ConvFolder = new DirectoryInfo(commondir + "\\unique");
            files = ConvFolder.GetFiles("*.*");
            pubfolder = txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf(".")) + "\\unique";
            if (!Directory.Exists(pubfolder))
            {
                Directory.CreateDirectory(pubfolder);
            }
            for (int i = 0; i < files.Length; i++)
            {
                files[i].CopyTo(pubfolder + "\\" + files[i].Name, true);
            }

            //vocab Folder
            ConvFolder = new DirectoryInfo(commondir + "\\vocab");
            files = ConvFolder.GetFiles("*.*");
            pubfolder = txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf(".")) + "\\vocab";
            if (!Directory.Exists(pubfolder))
            {
                Directory.CreateDirectory(pubfolder);
            }
            for (int i = 0; i < files.Length; i++)
            {
                files[i].CopyTo(pubfolder + "\\" + files[i].Name, true);
            }

            //scripts Folder
            ConvFolder = new DirectoryInfo(commondir + "\\scripts");
            files = ConvFolder.GetFiles("*.*");
            pubfolder = txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf(".")) + "\\scripts";
            if (!Directory.Exists(pubfolder))
            {
                Directory.CreateDirectory(pubfolder);
            }
            for (int i = 0; i < files.Length; i++)
            {
                files[i].CopyTo(pubfolder + "\\" + files[i].Name, true);
            }
        }

        /// <summary>
        /// Rewrites the generated frame page. Everything from the first "&lt;frameset" up to the
        /// start of the last "&lt;/frameset&gt;" is replaced with a single-slide frameset that
        /// calls Load, Initialize and Terminate. Two script tags are then added before
        /// "&lt;/head&gt;". The file is rewritten only when both frameset markers are found.
        /// </summary>
        private void ProcessFrameFile(string framef)
        {
            StreamReader sr = new StreamReader(framef);
            string oldcontent = sr.ReadToEnd();
            sr.Close();

            string newcontent = "";

            string rows = "<frameset rows=\"100%\" border=0>\r\n"
                  + "<frameset cols=\"100%,*\" onload=\"Load();Initialize();\" id=PPTHorizAdjust framespacing=1 frameborder=1 onunload=\"Terminate();\">\r\n"
                  + "<frame title=\"Slide\" name=PPTSld>\r\n</frameset>";

            int pos = oldcontent.IndexOf("<frameset");
            if (pos >= 0)
            {
                int pos1 = oldcontent.LastIndexOf("</frameset>");
                if (pos1 >= 0)
                {
                    // The replacement text closes only the inner frameset; the kept last
                    // "</frameset>" closes the outer one, so the nesting stays balanced.
                    newcontent = oldcontent.Substring(0, pos) + rows + oldcontent.Substring(pos1);
                    // The "../scripts/" paths resolve from newfolder to the scripts folder that
                    // CreatePublishDir copies to the publish root.
                    rows = "<script src=\"../scripts/APIWrapper.js\"></script>\r\n"
                        + "<script src=\"../scripts/courseFunctions.js\"></script>\r\n";
                    pos = newcontent.IndexOf("</head>");
                    if (pos >= 0)
                    {
                        // When there is no "</head>", the scripts are left out, but the frameset
                        // change is still written.
                        newcontent = newcontent.Substring(0, pos) + rows + newcontent.Substring(pos);
                    }
                    StreamWriter sw = new StreamWriter(framef);
                    sw.Write(newcontent);
                    sw.Close();
                }
            }
        }
   
        private void txtPowerpoint_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Enables the order and TOC controls once a file name is present.
            sborder.IsEnabled = true;
            bToc.IsEnabled = true;
        }

        private void btnDest_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fd = new System.Windows.Forms.FolderBrowserDialog();
            fd.ShowDialog();
            // Cancelling the dialog leaves SelectedPath empty, so the previous destination is
            // kept.
            if (!string.IsNullOrEmpty(fd.SelectedPath))
            {
                txtDest.Text = fd.SelectedPath;
            }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog opFileDialog = new Microsoft.Win32.OpenFileDialog();
            opFileDialog.Filter = "(*.ppt; *.pptx; *.pptm) | *.ppt; *.pptx; *.pptm";
            opFileDialog.ShowDialog();

            if (!string.IsNullOrEmpty(opFileDialog.FileName))
            {
                try
                {
                    this.pptfile = opFileDialog.FileName;

                    // Every space in the full path becomes an underscore. When that changes the
                    // path, the file is copied to the new path, overwriting any file already
                    // there, and all later steps use the copy.
                    string cpptfile = pptfile.Replace(" ", "_");
                    if (this.pptfile != cpptfile)
                    {
                        System.IO.File.Copy(this.pptfile, cpptfile, true);
                    }
                    pptfile = pptfile.Replace(" ", "_");
                    txtPowerpoint.Text = pptfile.Substring(pptfile.LastIndexOf("\\") + 1);
                    //Slide Count
                    BrisaLix.ptcommon objcom = new ptcommon();
                    // The slide count decides how many frame nodes the tree gets; the old children
                    // are cleared first, so reopening a file replaces the frame list.
                    int cnt = objcom.GetSlideCount(pptfile);
                    if (maintvItem != null)
                    {
                        if (maintvItem.HasItems)
                        {
                            maintvItem.Items.Clear();
                        }
                    }
                    maintvItem = this.CreateFrameView(maintvItem, cnt);
                }
                catch (Exception ex)
                {
                    // Shows the message and then rethrows a new exception that carries only the
                    // message text, so the failure leaves this click handler.
                    System.Windows.MessageBox.Show(ex.Message);
                    throw new Exception(ex.Message);
                }
            }
            else
            {
                // When the dialog is cancelled, the prompt appears only if no file has been chosen
                // before.
                if (string.IsNullOrEmpty(txtPowerpoint.Text))
                    System.Windows.MessageBox.Show("Please select a PowerPoint file...!");
            }
        }

        private void tvNames_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            // Selecting a node copies its header into the editor, which in turn raises
            // txtTOCTitle_TextChanged and writes the same text back.
            if (tvNames.SelectedItem != null)
            {
                txtTOCTitle.IsEnabled = true;
                txtTOCTitle.Text = ((System.Windows.Controls.TreeViewItem)tvNames.SelectedItem).Header.ToString();
            }
        }

        private void txtTOCTitle_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Edits go straight into the selected node's header; Publish later reads these headers
            // as manifest titles.
            if (tvNames.SelectedItem != null)
            {
                System.Windows.Controls.TreeViewItem item = (System.Windows.Controls.TreeViewItem)tvNames.SelectedItem;
                item.Header = txtTOCTitle.Text;
            }
        }

        /// <summary>
        /// These signatures match DependencyObject.SetValue(DependencyProperty, object), so
        /// SetValue on the progress bar and its text block can be bound to them.
        /// </summary>
        public delegate void InvokerDelegate();
        private delegate void UpdateProgressBarDelegate(DependencyProperty dp, object value);
        private delegate void UpdateProgressBarTextDelegate(DependencyProperty dp, object value);

        /// <summary>
        /// Entry point of the worker thread. Dispatcher.Invoke blocks that thread until
        /// RefreshDelegate has finished, and the publish work itself runs on the UI dispatcher.
        /// </summary>
        private void refreshStart()
        {
            InvokerDelegate del = new InvokerDelegate(RefreshDelegate);
            DispatcherPriority priority = DispatcherPriority.Normal;
            this.Dispatcher.Invoke(priority, del);
        }

        /// <summary>
        /// Runs Publish and then restores the UI. Unless interrupted, it archives the publish
        /// folder, cleans it down to zip files, and reports success only when the expected zip
        /// exists.
        /// </summary>
        private void RefreshDelegate()
        {
            progressGrid.Visibility = System.Windows.Visibility.Visible;
            // Both delegates must be set before Publish, which invokes them to report progress.
            this.updatePbDelegate = new UpdateProgressBarDelegate(progressBar.SetValue);
            this.updatePbTxtDelegate = new UpdateProgressBarTextDelegate(progresstblk.SetValue);
            bool ConversionFailed = false;
            try
            {
                this.Publish();
            }
            catch (Exception ex)
            {
                // Any exception from Publish is caught here; ConversionFailed suppresses the
                // success message further down.
                ConversionFailed = true;
                string ErrorOccur = "Error in Conversion to SCORM 2004!";
                if (this.IsDebug == true)
                {
                    ErrorOccur = "eAuthor Lite error: " + ex.Message;
                }
                System.Windows.MessageBox.Show(ErrorOccur);
                progressGrid.Visibility = System.Windows.Visibility.Collapsed;
            }

            this.updatePbDelegate = null;
            gd.Opacity = 1;
            gd.IsEnabled = true;
            btnPublish.IsEnabled = true;
            progressGrid.Visibility = System.Windows.Visibility.Collapsed;

            string newfilename = "";
            string rarfolder = "";
            // Existing zip files are moved out to the destination folder while the archiver runs,
            // so the new archive does not include them; they are moved back afterwards.
            if (ThreadInterrupt == false)
            {
                bool FilesFound = false;
                string outfolder = this.txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf("."));

                DirectoryInfo tmpdir = new DirectoryInfo(outfolder);
                FileInfo[] files = tmpdir.GetFiles("*.zip");
                string[] srcfilename = new string[files.Count()];
                string[] filename = new string[files.Count()];
                int i = 0;
                foreach (FileInfo zfile in files)
                {
                    FilesFound = true;
                    srcfilename[i] = zfile.FullName;
                    filename[i] = zfile.Name;
                    System.IO.File.Copy(zfile.FullName, (this.txtDest.Text + "\\" + zfile.Name), true);
                    System.IO.File.Delete(zfile.FullName);
                    i++;
                }

                string rarexe = ((App)System.Windows.Application.Current).basedirectory + "WinRAR.exe";
                pr = new Process();
                pr.StartInfo.FileName = rarexe;
                // The archive is named after the file name up to its last dot: "My_deck.pptx"
                // gives "My_deck.zip", created inside the publish folder that is used as the
                // working directory.
                rarfolder = txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf(".")) + ".zip";
                pr.StartInfo.Arguments = " a -r -ibck \"" + rarfolder + "\"";
                pr.StartInfo.WorkingDirectory = this.txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf("."));
                pr.Start();
                // Waiting for the archiver matters because the cleanup below deletes the files it
                // is packing.
                pr.WaitForExit();
                if (FilesFound == true)
                {
                    for (i = 0; i < srcfilename.Length; i++)
                    {
                        System.IO.File.Copy((this.txtDest.Text + "\\" + filename[i]),
                            (this.txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf(".")) + "\\" + filename[i])
                            , true);
                        System.IO.File.Delete(this.txtDest.Text + "\\" + filename[i]);
                    }
                }
            }
            // Deletes every top-level file that is not a zip and every subdirectory of the
            // archiver's working directory, so only the new archive and the zips moved back
            // remain.
            DirectoryInfo ConvFolder = new DirectoryInfo(pr.StartInfo.WorkingDirectory);
            DirectoryInfo[] dir = ConvFolder.GetDirectories();

            FileInfo[] files1 = ConvFolder.GetFiles("*.*");
            foreach (FileInfo file in files1)
            {
                if (file.Extension.ToLower() != ".zip" && file.Name != rarfolder)
                {
                    file.Delete();
                }
            }
            foreach (DirectoryInfo di in dir)
            {
                di.Delete(true);
            }
            // Replaces destpptfile's extension with "zip": "...\Publish_My_deck\My_deck.pptx"
            // becomes "...\Publish_My_deck\My_deck.zip", the same file the archiver produced.
            newfilename = destpptfile.Substring(0, destpptfile.LastIndexOf(".") + 1) + "zip";
            if (ConversionFailed == false)
            {
                if (System.IO.File.Exists(newfilename))
                {
                    if (ThreadInterrupt == false)
                        System.Windows.MessageBox.Show("Converted to SCORM 2004 successfully!", "Message", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }

            }
            ThreadInterrupt = false;
        }

        /// <summary>
        /// Creates the publish folder and runs the BrisaLix conversion, reporting progress through
        /// the dispatcher delegates. It then writes imsmanifest.xml: organization items come from
        /// the tree, there is one SCO resource per slide, and a shared CommonFiles asset lists
        /// newfolder's files. Finally it patches frame.html.
        /// </summary>
        private void Publish()
        {
            int slidecount = 0;
            CreatePublishDir();

            System.Windows.Controls.TreeViewItem tvitem;
            int level = 1;
            int pos;

            BrisaLix.GenClass objGenClick = new GenClass();

            //processcheck
            string tpath = "";

            int processcheckvalue = 0;

            processcheckvalue = 10;
            // Shows 10% before conversion starts; later values come from the converters'
            // processcheck events.
            this.Dispatcher.Invoke(this.updatePbDelegate, System.Windows.Threading.DispatcherPriority.Background, new object[] { System.Windows.Controls.Primitives.RangeBase.ValueProperty, Convert.ToDouble(processcheckvalue) });
            this.Dispatcher.Invoke(this.updatePbTxtDelegate, System.Windows.Threading.DispatcherPriority.Background, new object[] { System.Windows.Controls.TextBlock.TextProperty, "Processing : " + processcheckvalue.ToString() + " % " });
            int dbpos = destpptfile.LastIndexOf(".");

            // Example: "...\Publish_My_deck\My_deck.pptx" gives
            // "...\Publish_My_deck\My_deck_files", the folder whose slide pages GetSlides later
            // lists.
            newfolder = destpptfile.Substring(0, dbpos) + "_files";


            //Check for any Flash Files Exist in the PPt

            objGenClick.projectpath = txtDest.Text
                + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf("."));

            // The Flash check reads the copied presentation; its result is passed to
            // SetLiteVersionSCORM.
            string[][] PptFlashObject = objGenClick.CheckFlashObject(destpptfile);

            // The handler is attached before ProcessLiteVersion so that the progress events raised
            // during conversion update the bar.
            objGenClick.processcheck += (sender, e) =>
            {
                processcheckvalue = e.ProcessCurrentValue;
                this.Dispatcher.Invoke(this.updatePbDelegate, System.Windows.Threading.DispatcherPriority.Background, new object[] { System.Windows.Controls.Primitives.RangeBase.ValueProperty, Convert.ToDouble(processcheckvalue) });
                this.Dispatcher.Invoke(this.updatePbTxtDelegate, System.Windows.Threading.DispatcherPriority.Background, new object[] { System.Windows.Controls.TextBlock.TextProperty, "Processing : " + processcheckvalue.ToString() + " % " });
            };
            objGenClick.qpchkvalue = processcheckvalue;
            objGenClick.ProcessLiteVersion(destpptfile);

            // Video information gathered by GenClass during conversion is handed to GenProcess
            // below.
            int vfilecnt = objGenClick.getVideoFilesCount();
            bool lvflag = objGenClick.getLinkVideo();

            List<string> fgmvfiles = objGenClick.getMVFiles();
            BrisaLix.GenProcess genScorm = new GenProcess();
            // This count drives the resource loop, so slidefiles and scormresources must each have
            // at least this many entries.
            int Total_slide_cnt = common.GetSlideCount(destpptfile);

            genScorm.processcheck += (sender, e) =>
            {
                processcheckvalue = e.ProcessCurrentValue;
                this.Dispatcher.Invoke(this.updatePbDelegate, System.Windows.Threading.DispatcherPriority.Background, new object[] { System.Windows.Controls.Primitives.RangeBase.ValueProperty, Convert.ToDouble(processcheckvalue) });
                this.Dispatcher.Invoke(this.updatePbTxtDelegate, System.Windows.Threading.DispatcherPriority.Background, new object[] { System.Windows.Controls.TextBlock.TextProperty, "Processing : " + processcheckvalue.ToString() + " % " });
            };
            genScorm.qpchkvalue = processcheckvalue;
            genScorm.SetLiteVersionSCORM(newfolder, PptFlashObject,
                    lvflag, vfilecnt, fgmvfiles, Total_slide_cnt);

            slidecount = Total_slide_cnt;

            List<string> sfiles = genScorm.GetSlides(newfolder);
            slidefiles = new string[sfiles.Count];

            for (int i = 0; i < sfiles.Count; i++)
            {
                slidefiles[i] = sfiles[i];
            }
            GC.SuppressFinalize(objGenClick);



            // The root header is used unescaped in the organization identifiers and the title.
            // When it is empty, the identifier becomes "org_" while the title falls back to
            // "Course_Title".
            string maintitle = maintvItem.Header.ToString();

            //manifest xml
            string manifestdata = "";
            manifestdata = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";
            manifestdata += "<manifest xmlns=\"http://www.imsglobal.org/xsd/imscp_v1p1\" xmlns:lom=\"http://ltsc.ieee.org/xsd/LOM\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:adlcp=\"http://www.adlnet.org/xsd/adlcp_v1p3\" xmlns:imsss=\"http://www.imsglobal.org/xsd/imsss\" xmlns:adlseq=\"http://www.adlnet.org/xsd/adlseq_v1p3\" xmlns:adlnav=\"http://www.adlnet.org/xsd/adlnav_v1p3\" identifier=\"PSSSHOW_SCORM_PACK\" xsi:schemaLocation=\"http://www.imsglobal.org/xsd/imscp_v1p1 imscp_v1p1.xsd http://ltsc.ieee.org/xsd/LOM lom.xsd http://www.adlnet.org/xsd/adlcp_v1p3 adlcp_v1p3.xsd http://www.imsglobal.org/xsd/imsss imsss_v1p0.xsd http://www.adlnet.org/xsd/adlseq_v1p3 adlseq_v1p3.xsd http://www.adlnet.org/xsd/adlnav_v1p3 adlnav_v1p3.xsd\" version=\"1.3\">\r\n";
            manifestdata += "<metadata>\r\n<schema>ADL SCORM</schema>\r\n<schemaversion>2004 4th Edition</schemaversion>\r\n</metadata>\r\n";
            manifestdata += "<organizations default=\"org_" + maintitle + "\">\r\n<organization identifier=\"org_" + maintitle + "\" structure=\"hierarchical\" adlseq:objectivesGlobalToSystem=\"false\" adlcp:sharedDataGlobalToSystem=\"true\"><title>" + (string.IsNullOrEmpty(maintitle) ? "Course_Title" : maintitle) + "</title>\r\n";

            tvitem = maintvItem;
            level = 1;

            scormresources = new List<string>();
            int qcount = 0;
            int spos = 0;
            int qpos = 0;
            // Appends the item elements and fills scormresources with the RES identifiers in tree
            // order; the resource loop below pairs the n-th identifier with the n-th slide file.
            manifesOrganizationItems(ref manifestdata, tvitem, level, 0, ref qpos, ref qcount, ref spos);

            // Course-level sequencing: free choice and flow navigation, with completion of all
            // children rolled up as satisfied.
            manifestdata += "<imsss:sequencing>\r\n<imsss:controlMode choice=\"true\" choiceExit=\"true\" flow=\"true\" forwardOnly=\"false\" useCurrentAttemptObjectiveInfo=\"true\" useCurrentAttemptProgressInfo=\"true\" />\r\n<imsss:rollupRules objectiveMeasureWeight=\"0\" rollupObjectiveSatisfied=\"true\" rollupProgressCompletion=\"true\">\r\n<imsss:rollupRule childActivitySet=\"all\" minimumCount=\"0\" minimumPercent=\"0\">\r\n<imsss:rollupConditions conditionCombination=\"all\">\r\n<imsss:rollupCondition condition=\"completed\" operator=\"noOp\" />\r\n</imsss:rollupConditions>\r\n<imsss:rollupAction action=\"satisfied\" />\r\n</imsss:rollupRule>\r\n</imsss:rollupRules>\r\n</imsss:sequencing>";
            manifestdata += "</organization>\r\n</organizations>\r\n";

            //manifest resource items
            manifestdata += "<resources>\r\n";

            string srcfile = "";
            string subfolder = "";
            string siscofile = "";
            for (int js = 0; js < slidecount; js++)
            {
                if (js == 0)
                {
                    int pos1 = slidefiles[js].LastIndexOf("\\");
                    if (pos1 >= 0)
                    {
                        siscofile = slidefiles[js].Substring(pos1 + 1);
                    }
                }

                srcfile = "";
                pos = slidefiles[js].LastIndexOf("\\");
                if (pos >= 0)
                {
                    // Builds the href as newfolder's last segment plus the slide file name. For
                    // example, slide "...\My_deck_files\s1.html" with newfolder
                    // "...\My_deck_files" gives "My_deck_files/s1.html".
                    srcfile = slidefiles[js].Substring(pos);
                    srcfile = srcfile.Replace("\\", "/");
                }
                int pos2 = srcfile.IndexOf("/");
                if (pos2 >= 0)
                {
                    int pos3 = newfolder.LastIndexOf("\\");
                    subfolder = newfolder.Substring(pos3 + 1);
                    srcfile = subfolder + srcfile;
                }

                manifestdata += "<resource identifier=\"" + scormresources[js] + "\" type=\"webcontent\" href=\"" + srcfile + "\" adlcp:scormType=\"sco\">\r\n";
                manifestdata += "<file href=\"" + srcfile + "\"></file>\r\n";
                tpath = this.txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf("."));
                string[] fname = this.FindFiles(tpath, subfolder, slidefiles[js], ".html");

                // Every slide SCO depends on the shared CommonFiles asset defined after the loop.
                manifestdata += "<dependency identifierref=\"CommonFiles\" />\r\n";
                manifestdata += "</resource>\r\n";
            }

            // tpath is set inside the slide loop, and only the top-level files of newfolder are
            // listed in CommonFiles.
            string spath = tpath + "\\" + subfolder;
            DirectoryInfo cdir = new DirectoryInfo(spath);
            FileInfo[] convfiles = cdir.GetFiles();

            manifestdata += "<resource identifier=\"CommonFiles\" type=\"webcontent\" adlcp:scormType=\"asset\">\r\n";

            for (int i = 0; i < convfiles.Count(); i++)
            {
                string fname0 = (!string.IsNullOrEmpty(subfolder) ? subfolder + "/" : "") + convfiles[i].Name;
                manifestdata += "<file href=\"" + fname0 + "\" />\r\n";
            }

            manifestdata += "</resource>\r\n";

            manifestdata += "</resources>\r\n";
            manifestdata += "</manifest>";
            // After a cancel, neither the manifest nor the frame.html change is written.
            if (ThreadInterrupt == true)
                return;
            {
                string subf = txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf("."));

                string xmlfile = subf + "\\imsmanifest.xml";
                StreamWriter sw = new StreamWriter(xmlfile);
                sw.Write(manifestdata);
                sw.Close();

                // siscofile now points to the frame page in newfolder rather than the first slide
                // name saved earlier.
                siscofile = newfolder + "\\frame.html";
                ProcessFrameFile(siscofile);

                progressGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Validates the input, rebuilds destpptfile from pptfile, and asks for confirmation in
        /// trial mode. It then dims and disables the main grid and starts the worker thread;
        /// RefreshDelegate restores the grid when it finishes.
        /// </summary>
        private void btnPublish_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtPowerpoint.Text))
            {
                System.Windows.MessageBox.Show("Please select a powerpoint file", "Message", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
                return;
            }
            // pptfile must already be set by btnOpen_Click; only its file name part is used, with
            // spaces turned into underscores.
            string fname = pptfile.Substring(pptfile.LastIndexOf("\\") + 1);
            fname = fname.Replace(" ", "_");
            string pubfolder = txtDest.Text + "\\Publish_" + txtPowerpoint.Text.Substring(0, txtPowerpoint.Text.LastIndexOf("."));
            destpptfile = pubfolder + "\\" + fname;
            if (string.IsNullOrEmpty(destpptfile))
            {
                System.Windows.MessageBox.Show("Please select destination folder!", "Message", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
                return;
            }
            if (this.IsDemo)
            {
                System.Windows.MessageBoxResult mb = System.Windows.MessageBox.Show("This is a Trial Version, which is limited in processing only 5 slides", "Confirm", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                if (mb != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }
            }
            ThreadInterrupt = false;
            btnPublish.IsEnabled = false;
            gd.Opacity = 0.5;
            gd.IsEnabled = false;
            this.ApplyTemplate();
            rthread = new Thread(new ThreadStart(this.refreshStart));
            rthread.Start();
            btnPublish.IsEnabled = true;
        }

        /// <summary>
        /// Scans the page for each ` href="` and takes the text up to the next quote. It skips
        /// values starting with "javascript:" and cuts any "#" fragment. A value is kept, as
        /// written, when pubfolder\subfolder\value exists with slashes turned into backslashes;
        /// "img/a.png#x" is checked as "pub\sub\img\a.png" and returned as "img/a.png".
        /// </summary>
        private string[] FindFiles(string pubfolder, string subfolder, string sf, string srch)
        {
            StreamReader sr = new StreamReader(sf);
            string oldcontent = sr.ReadToEnd();
            string content = oldcontent;
            sr.Close();
            bool flag = true;
            List<string> foundfiles = new List<string>();
            int cnt = 0;
            while (flag)
            {
                int fpos = content.IndexOf(" href=\"");
                if (fpos >= 0)
                {
                    int spos = content.Substring(fpos + 7).IndexOf("\"");
                    if (spos >= 0)
                    {
                        string sft = content.Substring(fpos + 7, spos);
                        if (sft.StartsWith("javascript:"))
                        {
                            cnt = cnt + fpos + 7;
                            // Each pass drops the text up to just after the matched prefix, so the
                            // loop always moves forward and ends when no ` href="` remains.
                            content = content.Substring(fpos + 7);
                            continue;
                        }

                        int pos1 = content.Substring(fpos + 7, spos).IndexOf("#");
                        if (pos1 >= 0)
                        {
                            sft = content.Substring(fpos + 7, spos).Substring(0, pos1);
                        }
                        string fcstr = pubfolder + "\\" + subfolder + "\\" + sft;
                        fcstr = fcstr.Replace("/", "\\");
                        if (File.Exists(fcstr))
                        {
                            foundfiles.Add(sft);
                        }
                        content = content.Substring(fpos + 7);
                        cnt = cnt + fpos + 7;
                    }
                    else
                    {
                        cnt += fpos + 7;
                        content = content.Substring(fpos + 7);
                    }
                }
                else
                {
                    break;
                }
            }
            return foundfiles.ToArray();
        }

        /// <summary>
        /// Counts the direct children that have no children of their own, which become leaf frames
        /// in the manifest.
        /// </summary>
        private int GetLevel0Items(System.Windows.Controls.TreeViewItem tvitem)
        {
            int cnt = 0;
            for (int i = 0; i < tvitem.Items.Count; i++)
            {
                System.Windows.Controls.TreeViewItem havItem = (System.Windows.Controls.TreeViewItem)(tvitem.Items[i]);
                if (havItem.HasItems == false)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>
        /// Counts the direct children that have children of their own, which become grouping items
        /// in the manifest.
        /// </summary>
        private int GetNonLevel0Items(System.Windows.Controls.TreeViewItem tvitem)
        {
            int cnt = 0;
            for (int i = 0; i < tvitem.Items.Count; i++)
            {
                System.Windows.Controls.TreeViewItem havItem = (System.Windows.Controls.TreeViewItem)(tvitem.Items[i]);
                if (havItem.HasItems == true)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>
        /// Writes one level of the tree. If all children are groups, it writes ITEM{level}_{i+1}
        /// elements and recurses with level+1 and lc=i+1. If all are leaves, it writes items linked
        /// to RES{level}{lc}_{i+1} and records those identifiers. A node that mixes both writes
        /// nothing, which leaves scormresources too short for Publish.
        /// </summary>
        private void manifesOrganizationItems(ref string manifestdata, System.Windows.Controls.TreeViewItem tvitem, int level, int lc, ref int QPos, ref int QCount, ref int SPos)
        {
            int level0c = GetLevel0Items(tvitem);
            int levelnz = GetNonLevel0Items(tvitem);
            if (level0c == 0 && levelnz > 0)
            {
                for (int i = 0; i < levelnz; i++)
                {
                    System.Windows.Controls.TreeViewItem havItem = (System.Windows.Controls.TreeViewItem)(tvitem.Items[i]);
                    manifestdata += "<item identifier=\"ITEM" + level.ToString() + "_" + (i + 1).ToString() +
                        "\" isvisible=\"true\">\r\n<title>" + havItem.Header.ToString() + "</title>\r\n";

                    if (havItem.HasItems)
                        manifesOrganizationItems(ref manifestdata, havItem, (level + 1), (i + 1), ref QPos, ref QCount, ref SPos);
                    manifestdata += "</item>\r\n";
                }
            }
            else if (level0c > 0 && levelnz == 0)
            {
                for (int i = 0; i < level0c; i++)
                {
                    System.Windows.Controls.TreeViewItem havItem = (System.Windows.Controls.TreeViewItem)(tvitem.Items[i]);

                    // Example: a root with three frames (level 1, lc 0) gives ITEM10_1 to ITEM10_3
                    // with references RES10_1 to RES10_3.
                    manifestdata += "<item identifier=\"ITEM" + level.ToString() + lc + "_" + (i + 1).ToString()
                        + "\" identifierref=\"RES" +
                        level.ToString() + lc + "_" + (i + 1).ToString()
                        + "\" isvisible=\"true\">\r\n<title>" + havItem.Header.ToString()
                        + "</title>\r\n";
                    QCount++;
                    manifestdata += "</item>\r\n";
                    scormresources.Add("RES" + level.ToString() + lc + "_" + (i + 1).ToString());
                }
                // The root is skipped here because Publish appends course-level sequencing after
                // the items; for a group, this element ends up inside its parent item.
                if (tvitem != maintvItem)
                {

                    manifestdata += "<imsss:sequencing>\r\n<imsss:controlMode choice=\"true\" choiceExit=\"true\" flow=\"true\" forwardOnly=\"false\" useCurrentAttemptObjectiveInfo=\"true\" useCurrentAttemptProgressInfo=\"true\" />\r\n<imsss:rollupRules rollupObjectiveSatisfied=\"true\" rollupProgressCompletion=\"true\" objectiveMeasureWeight=\"0\" />\r\n</imsss:sequencing>";
                }
            }
        }
        /// <summary>
        /// The button is hidden and trial mode is left only when Activate has set IsActivated.
        /// </summary>
        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            Activate();
            if (IsActivated)
            {
                btnActivate.Visibility = System.Windows.Visibility.Collapsed;
                IsDemo = false;
                Title = "eAuthor Lite";
            }
        }

        /// <summary>
        /// Cancels only while the publish thread is running or blocked; rthread must have been
        /// started by a publish first, otherwise reading its state throws. Setting ThreadInterrupt
        /// tells Publish and RefreshDelegate to stop before the manifest and the archive.
        /// </summary>
        private void imgprocessclose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((this.rthread.ThreadState == System.Threading.ThreadState.Running || this.rthread.ThreadState == System.Threading.ThreadState.WaitSleepJoin))
            {
                rthread.Abort();
                gd.Opacity = 1;
                gd.IsEnabled = true;
                ThreadInterrupt = true;
                progressGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same cancel logic as the image handler, for the cancel button; it also requires that a
        /// publish thread has been started.
        /// </summary>
        private void btnprocessclose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((this.rthread.ThreadState == System.Threading.ThreadState.Running || this.rthread.ThreadState == System.Threading.ThreadState.WaitSleepJoin))
            {
                rthread.Abort();
                gd.Opacity = 1;
                gd.IsEnabled = true;
                ThreadInterrupt = true;
                progressGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
