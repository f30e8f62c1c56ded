/*
 * Automates PowerPoint through COM interop to find and repair references to external media and
 * Flash files, and uses the Open XML SDK to count slides without starting PowerPoint. Each interop
 * method starts its own PowerPoint instance, opens the deck with no window, walks every shape of
 * every slide through the 1-based COM collections, then closes the deck and quits PowerPoint.
 * ProcessMsoMedia changes and saves the deck, while CheckFlashObjects and GetSlideCount only read
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Win32;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;


namespace BrisaLix
{
    public class ptcommon
    {
        /// <summary>
        /// Copies every linked media file into projfolder and points the shape's link at the copy,
        /// then saves the deck in place.
        /// </summary>
        public void ProcessMsoMedia(string presentationFile, string projfolder)
        {
            Microsoft.Office.Interop.PowerPoint.Application application = null;
            Microsoft.Office.Interop.PowerPoint.Presentations presentations;
            Microsoft.Office.Interop.PowerPoint.Presentation presentation = null;
            try
            {
                //--- create PowerPoint application
                application = new Microsoft.Office.Interop.PowerPoint.Application();
                presentations = application.Presentations;
            }
            catch
            {
                // If PowerPoint cannot be started, the method returns without any error, so the
                // caller cannot tell that nothing was relinked.
                if(application != null) application.Quit();
                return;
            }

            try
            {
                // The three msoFalse arguments open the file writable, under its own name and
                // without a window, which Save relies on.
                presentation = presentations.Open(presentationFile, Microsoft.Office.Core.MsoTriState.msoFalse,
                    Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);

                int slidecount = presentation.Slides.Count;
                for (int si = 0; si < slidecount; si++)
                {
                    // COM collections are 1-based, so loop index si maps to item si + 1.
                    Microsoft.Office.Interop.PowerPoint.Slide slide = presentation.Slides[si + 1];
                    int shapecount = slide.Shapes.Count;
                    for (int shi = 0; shi < shapecount; shi++)
                    {
                        Microsoft.Office.Interop.PowerPoint.Shape shape = slide.Shapes[shi + 1];
                        if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoMedia)
                        {
                            try
                            {
                                // Shapes with no link make LinkFormat throw, and the empty catch
                                // skips them, so one bad shape does not stop the rest.
                                string oldpath = shape.LinkFormat.SourceFullName;
                                int r = oldpath.LastIndexOf("\\");
                                // Keeps only the name after the last backslash, so
                                // "D:\clips\intro.wmv" becomes projfolder + "\intro.wmv".
                                string newpath = projfolder + "\\" + oldpath.Substring(r + 1);
                                // An existing file with that name is not overwritten; the shape is
                                // linked to whatever file is already there.
                                if (!File.Exists(newpath)) File.Copy(oldpath, newpath);
                                shape.LinkFormat.SourceFullName = newpath;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                presentation.Save();

            }
            catch
            {
                if (presentation != null) presentation.Close();
                // On any failure the deck is closed without saving and PowerPoint is quit, so
                // earlier relinks in that run are discarded; the error goes on to the caller.
                application.Quit();
                throw;
            }

            if (presentation != null) presentation.Close();
            if (application != null) application.Quit();
        }

        /// <summary>
        /// Returns, per slide, the Flash movie references found; slides gets the slide count and
        /// errflag is set when a relative movie path does not resolve next to the deck.
        /// </summary>
        public string[][] CheckFlashObjects(string presentationFile, out int slides, out bool errflag)
        {

            string folder = "";
            // Takes the deck's folder without a trailing backslash, so "C:\deck\a.pptx" gives
            // "C:\deck"; a bare file name leaves it empty.
            int j = presentationFile.LastIndexOf("\\");
            if (j >= 0)
            {
                folder = presentationFile.Substring(0, j);
            }

            //--- create PowerPoint application
            Microsoft.Office.Interop.PowerPoint.Application appl = new Microsoft.Office.Interop.PowerPoint.Application();

            Microsoft.Office.Interop.PowerPoint.Presentations presentations = appl.Presentations;
            Microsoft.Office.Interop.PowerPoint.Presentation presentation = null;
            try
            {
                presentation = presentations.Open(presentationFile, Microsoft.Office.Core.MsoTriState.msoFalse,
                                                                                Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);

                errflag = false;
                //-------- loop through all slides in PowerPoint presentation
                int slidecount = presentation.Slides.Count;
                slides = slidecount;
                string[][] filenames = new string[slidecount][];
                for (int si = 0; si < slidecount; si++)
                {
                    Microsoft.Office.Interop.PowerPoint.Slide currSlide = presentation.Slides[si + 1];
                    int shapecount = currSlide.Shapes.Count;
                    // Sized for the worst case of every shape being Flash; only the first index
                    // entries are filled.
                    string[] fileap = new string[shapecount];

                    //-------- loop through all shapes on slide
                    int index = 0;
                    for (int shi = 0; shi < shapecount; shi++)
                    {
                        //-------- get current shape/picture by reference
                        Microsoft.Office.Interop.PowerPoint.Shape currShape = currSlide.Shapes[shi + 1];
                        if (currShape.Type == Microsoft.Office.Core.MsoShapeType.msoOLEControlObject)
                        {
                            if (currShape.OLEFormat.ProgID.StartsWith("ShockwaveFlash"))
                            {
                                // Controls with no Movie value are skipped and are not counted in
                                // index.
                                if (currShape.OLEFormat.Object.Movie != null)
                                {
                                    // A movie path such as ".\m.swf" drops its dot, giving
                                    // "C:\deck\m.swf". Paths such as "..\m.swf" fail the backslash
                                    // test on the second character and set errflag, as does a
                                    // missing file.
                                    if (currShape.OLEFormat.Object.Movie.StartsWith("."))
                                    {
                                        fileap[index] = folder + currShape.OLEFormat.Object.Movie.Substring(1);
                                        string fn = folder + currShape.OLEFormat.Object.Movie.Substring(1);
                                        if (!File.Exists(fn) || currShape.OLEFormat.Object.Movie.Substring(1, 1) != "\\")
                                        {
                                            errflag = true;
                                        }
                                    }
                                    else
                                    {
                                        // Non-relative movie references are recorded as
                                        // "ShapeName:movie" and are not checked.
                                        fileap[index] = currShape.Name + ":" + currShape.OLEFormat.Object.Movie;
                                    }

                                    index++;
                                }
                            }
                        }
                    }
                    // Slides without Flash movies leave a null entry in filenames, not an empty
                    // array.
                    if (index > 0)
                    {
                        filenames[si] = new string[index];
                        for (int sli = 0; sli < index; sli++)
                        {
                            filenames[si][sli] = fileap[sli];
                        }
                    }
                }
                return (filenames);
            }
            finally
            {
                // Closing and quitting run on every way out, errors included.
                if (presentation != null) presentation.Close();
                appl.Quit();
            }
        }

        /// <summary>
        /// Opens the package read-only and counts the SlideId entries. A deck with no slide id list
        /// gives 0.
        /// </summary>
        public int GetSlideCount(string file)
        {
            int ret = 0;
            using (PresentationDocument pdoc = PresentationDocument.Open(file, false))
            {
                PresentationPart ppart = pdoc.PresentationPart;
                DocumentFormat.OpenXml.Presentation.Presentation presentation = ppart.Presentation;
                if (presentation.SlideIdList != null)
                {
                    ret = presentation.SlideIdList.Elements<SlideId>().Count();
                }
                pdoc.Close();
            }
            return (ret);
        }

     }
}
