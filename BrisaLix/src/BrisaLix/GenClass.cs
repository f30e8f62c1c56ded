/*
 * Drives PowerPoint through COM Interop to inspect presentations, rewrite them and export them as
 * HTML web pages. Each public operation starts its own PowerPoint instance and opens the file with
 * no window. It walks slides and shapes by 1-based index, and on failure it rethrows a new
 * exception built from ErrorMessage. ProcessLiteVersion is the main pass: it relinks media shapes
 * to projectpath, copies their files beside the project and into the export's _files folder, fills
 * VideoFilesCount and MVFiles, and raises processcheck after each slide. The other methods list
 * Flash movies per slide, add a page-numbered navigation bar, trim trailing slides and read the
 * application version.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace BrisaLix
{
    /// <summary>
    /// Results such as VideoFilesCount, LinkVideoflag and MVFiles live on the instance and only
    /// grow, so every call on the same instance adds to the totals of earlier calls.
    /// </summary>
    public class GenClass : IDisposable
    {
        /// <summary>
        /// Onprocesscheck raises this without a null check, so a handler must be attached before
        /// ProcessLiteVersion runs; with no handler the call throws NullReferenceException.
        /// </summary>
        public event QuizProcessDelegate processcheck;

        /// <summary>
        /// Base progress value; ProcessLiteVersion adds up to 45 to it, so the caller can place
        /// this pass inside a larger progress range.
        /// </summary>
        public int qpchkvalue;
        public string basedir;
        /// <summary>
        /// The caller must set this first; most failures throw a new Exception whose message is
        /// this text, so the original error detail is lost except in ProcessLiteVersion.
        /// </summary>
        public string ErrorMessage;
        /// <summary>
        /// Target folder for copied media; code appends "\\" plus the file name, so it should be
        /// given without a trailing backslash.
        /// </summary>
        public string projectpath;
        public string NavColor, HeadColor;
        public string[] Frames = null;
        private static List<string> VFilelist = null;
        //Multiple Choice
        private static List<List<string>> qopt = null, qoptimgf = null, qoptimgt = null;
        /// <summary>
        /// These fields are static, so all GenClass instances share them rather than each holding
        /// its own.
        /// </summary>
        private static string[] qopf = null;
        private static List<string> quesFLImgFile = null, quesFLImgText = null;
        private static List<int> Co = null;
        private static List<string> Coa = null;
        private static List<string> Mf = null;

        //MatchList
        private static string[] QuizInstructions = null;
        private static List<string> quesTitle = null, quesImgFile = null, quesImgText = null;
        private static List<List<string>> leftMatch = null, rightMatch = null;
        private static List<List<int>> correctMatch = null;
        private static List<string> quesMATImgFile = null, quesMATImgText = null;
        private static List<string> quesMATLCHImgFile = null, quesMATLCHImgText = null;
        private static List<string> quesMATRCHImgFile = null, quesMATRCHImgText = null;
        private static List<List<string>> quesMATLItemFile = null, quesMATLItemText = null;
        private static List<List<string>> quesMATRItemFile = null, quesMATRItemText = null;
        private static int quizslides = 0;
        private static int quizposition = 0;
        private static List<string> sleftcolhead = new List<string>(),
         srightcolhead = new List<string>(), smatchquestion = new List<string>();
        
        /// <summary>
        /// Counts media shapes that are not sound, summed over every ProcessLiteVersion call on
        /// this instance.
        /// </summary>
        public int VideoFilesCount;
        public Boolean LinkVideoflag;
        /// <summary>
        /// One entry per media shape in slide and shape order: an empty string for sound, the shape
        /// name for anything else, so an index matches the media's position in the deck.
        /// </summary>
        public List<string> MVFiles;
        /// <summary>
        /// When positive, this caps how many slides ProcessLiteVersion scans; only the two-argument
        /// overload sets it.
        /// </summary>
        int SlideLimit = 0; bool qef = false;

        /// <summary>
        /// Wraps the value in QuizProcessCheckArgs and raises processcheck on the calling thread,
        /// so the handler runs before the slide loop continues.
        /// </summary>
        public void Onprocesscheck(int pvalue)
        {
            var args = new QuizProcessCheckArgs();
            args.ProcessCurrentValue = pvalue;
            processcheck(this, args);
        }
        public GenClass()
        {
            MVFiles = new List<string>();
        }
        /// <summary>
        /// Dispose only suppresses finalization; each method creates and quits its own PowerPoint
        /// instance, so the object holds nothing to release here.
        /// </summary>
        ~GenClass() { Dispose(); }
        public void Dispose() { GC.SuppressFinalize(this); }

        #region "General Functions"

        public int getVideoFilesCount() { return VideoFilesCount; }
        public bool getLinkVideo() { return LinkVideoflag; }
        public List<string> getMVFiles() { return MVFiles; }
        /// <summary>
        /// Reads the shape names of slide 4, because qCount starts at 4 and PowerPoint slides are
        /// 1-based; a deck with fewer than four slides makes the indexer throw, which becomes an
        /// exception with ErrorMessage.
        /// </summary>
        public void ReadPFile(string presentationFile)
        {
            Microsoft.Office.Interop.PowerPoint.Application app = new Microsoft.Office.Interop.PowerPoint.Application();
            Microsoft.Office.Interop.PowerPoint.Presentations pres = app.Presentations;
            Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation = null;
            try
            {
                pptPresentation = pres.Open(presentationFile, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                int TotalSlide = pptPresentation.Slides.Count;
                // An empty presentation returns before any slide is touched.
                if (TotalSlide == 0)
                    return;
                int qCount = 4;
                try
                {
                    Microsoft.Office.Interop.PowerPoint.Slide qslide = pptPresentation.Slides[qCount++];
                    foreach (Microsoft.Office.Interop.PowerPoint.Shape qshape in qslide.Shapes)
                    {
                        string name = qshape.Name;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(this.ErrorMessage);
                }
            }
            finally
            {
                // Every way out, the early return and the errors included, closes the deck and
                // quits PowerPoint.
                if (pptPresentation != null) pptPresentation.Close();
                app.Quit();
            }
        }
        
        /// <summary>
        /// Keeps slides 1 to endidx and deletes every later slide; stidx only takes part in the
        /// guard. For example, 10 slides with endidx 7 deletes slides 10, 9 and 8, then saves the
        /// file in place.
        /// </summary>
        public void DeleteSlides(string presfile, int stidx, int endidx)
        {
            // A zero index or a reversed range returns before PowerPoint is started.
            if (stidx == 0 || endidx == 0 || stidx > endidx)
                return;
            Microsoft.Office.Interop.PowerPoint.Application app = null;
            Microsoft.Office.Interop.PowerPoint.Presentations pres;
            try
            {
                app = new Microsoft.Office.Interop.PowerPoint.Application();
                pres = app.Presentations;
            }
            catch (Exception e)
            {
                if (app != null) app.Quit();
                app = null;
                throw new Exception(this.ErrorMessage);
            }
            Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation = null;
            try
            {
                pptPresentation = pres.Open(presfile, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                int TotalSlide = pptPresentation.Slides.Count;
                if (TotalSlide > endidx)
                {
                    // Deleting from the end backwards keeps the indexes of the slides still to be
                    // deleted from shifting.
                    for (int i = TotalSlide; i > endidx; i--)
                        pptPresentation.Slides[i].Delete();
                }
                pptPresentation.Save();
            }
            finally
            {
                if (pptPresentation != null) pptPresentation.Close();
                app.Quit();
            }
            pptPresentation = null;
            app = null;
        }

        /// <summary>
        /// The count stays in the field, so later ProcessLiteVersion calls on this instance are
        /// capped too.
        /// </summary>
        public void ProcessLiteVersion(string presentationFile, int totalslide)
        {
            this.SlideLimit = totalslide;
            ProcessLiteVersion(presentationFile);
        }

        /// <summary>
        /// Exports to HTML, relinks each media shape to a copy in projectpath, copies those files
        /// into the export's _files folder, counts media, reports progress and exports again so the
        /// final HTML uses the new links.
        /// </summary>
        public void ProcessLiteVersion(string presentationFile)
        {
            List<string> vidlist = new List<string>();
            List<string> vdlist = new List<string>();
            Microsoft.Office.Interop.PowerPoint.Application app = null;
            Microsoft.Office.Interop.PowerPoint.Presentations pres;
            try
            {
                app = new Microsoft.Office.Interop.PowerPoint.Application();
                pres = app.Presentations;
            }
            catch (Exception e)
            {
                if (app != null) app.Quit();
                app = null;
                throw new Exception(this.ErrorMessage);
            }
            Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation = null;
            try
            {
                pptPresentation = pres.Open(presentationFile, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                int TotalSlide = pptPresentation.Slides.Count;
                // With 20 slides and a field value of 5, only slides 1 to 5 are scanned; a value
                // above the real count scans every slide.
                if (this.SlideLimit > 0 && this.SlideLimit < TotalSlide) TotalSlide = this.SlideLimit;
                Microsoft.Office.Interop.PowerPoint.Slide slide;
                int i = presentationFile.LastIndexOf('.');
                string file = presentationFile.Substring(0, i) + ".html";
                // This first export runs before any link is changed; the SaveAs near the end
                // rewrites the same .html after relinking.
                pptPresentation.SaveAs(file, Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsHTML,
                            Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
                // fval is the divisor for progress, fctr counts finished slides and ppos is the
                // value reported.
                int ppos = 0, fval = TotalSlide, fctr = 0;
                for (int si = 0; si < TotalSlide; si++)
                {
                    slide = pptPresentation.Slides[si + 1];
                    int sCount = slide.Shapes.Count;
                    for (int shi = 0; shi < sCount; shi++)
                    {
                        Microsoft.Office.Interop.PowerPoint.Shape shape = slide.Shapes[shi + 1];
                        if (shape.Type == MsoShapeType.msoMedia)
                        {
                            try
                            {
                                // If reading or setting the link throws, the empty catch skips the
                                // copy lists for this shape, but the media-type counting below
                                // still runs for it.
                                string name = shape.LinkFormat.SourceFullName;
                                int j = name.LastIndexOf('\\');
                                // For a source C:\media\clip.wmv and projectpath D:\proj, f1 is
                                // D:\proj\clip.wmv and f2 is the presentation path without its
                                // extension plus _files\clip.wmv.
                                string f1 = projectpath + "\\" + name.Substring(j + 1);
                                shape.LinkFormat.SourceFullName = f1;
                                int i1 = presentationFile.LastIndexOf('.');
                                string f2 = presentationFile.Substring(0, i1) + "_files\\" + name.Substring(j + 1);
                                vidlist.Add(f1);
                                vdlist.Add(f2);
                                // Copies only when the target is missing, so two media shapes with
                                // the same file name share the first copy even if their sources
                                // sit in different folders.
                                if (!File.Exists(f1))
                                    File.Copy(name, f1);
                                LinkVideoflag = true;
                            }
                            catch (Exception e) { }
                            if (shape.MediaType == Microsoft.Office.Interop.PowerPoint.PpMediaType.ppMediaTypeSound)
                                this.MVFiles.Add("");
                            else
                            {
                                this.VideoFilesCount = this.VideoFilesCount + 1;
                                this.MVFiles.Add(shape.Name);
                            }
                        }
                    }
                    fctr++;
                    // Multiplying before dividing keeps integer precision: with qpchkvalue 10 and
                    // 20 slides, after slide 5 this gives 10 + 225 / 20 = 21, and the last slide
                    // gives exactly 10 + 45.
                    ppos = this.qpchkvalue + (45 * fctr / fval);
                    this.Onprocesscheck(ppos);
                }
                int vi = 0;
                // vidlist and vdlist were filled together, so the same index pairs a project copy
                // with its destination in the _files folder.
                foreach (string vs in vidlist)
                {
                    if (!File.Exists(vdlist[vi]))
                        File.Copy(vs, vdlist[vi]);
                    vi++;
                }
                i = presentationFile.LastIndexOf('.');
                file = presentationFile.Substring(0, i) + ".html";
                pptPresentation.SaveAs(file, Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsHTML,
                           Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
                pptPresentation.Close();
            }
            catch (Exception err)
            {
                // Closes the presentation and quits PowerPoint before rethrowing, so a failed pass
                // leaves no running instance; the message joins the original error text and
                // ErrorMessage.
                if (pptPresentation != null)
                {
                    pptPresentation.Close();
                    GC.SuppressFinalize(pptPresentation);
                }
                app.Quit();
                GC.SuppressFinalize(app);
                throw new Exception(err.Message + this.ErrorMessage);
            }
            app.Quit();
            GC.SuppressFinalize(pptPresentation);
            GC.SuppressFinalize(app);
        }

        public void SaveAsHtml(string presentationFile)
        {
            // Swaps the extension for .html, so C:\a\deck.pptx becomes C:\a\deck.html; a path with
            // no dot gives -1 here and Substring then throws.
            int i = presentationFile.LastIndexOf('.');
            string htmlFile = presentationFile.Substring(0, i) + ".html";
            SaveAsHtml(presentationFile, htmlFile);
        }
        public void SaveAsHtml(string presentationFile, string htmlFile)
        {
            Microsoft.Office.Interop.PowerPoint.Application app = null;
            Microsoft.Office.Interop.PowerPoint.Presentations pres;
            Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation = null;
            try
            {
                app = new Microsoft.Office.Interop.PowerPoint.Application();
                pres = app.Presentations;
            }
            catch (Exception e)
            {
                throw new Exception(this.ErrorMessage);
            }
            try
            {
                pptPresentation = pres.Open(presentationFile, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                pptPresentation.SaveAs(htmlFile, Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsHTML,
                          Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
            }
            catch (Exception err)
            {
                if (pptPresentation != null) pptPresentation.Close();
                app.Quit();
                throw new Exception(this.ErrorMessage);
            }
            pptPresentation.Close();
            app.Quit();
        }

        /// <summary>
        /// Returns one array per slide; an entry stays null for a slide with no Flash movie,
        /// otherwise it holds "ShapeName:Movie" strings in shape order.
        /// </summary>
        public string[][] CheckFlashObject(string presentationFile)
        {
            Microsoft.Office.Interop.PowerPoint.Application app = null;
            Microsoft.Office.Interop.PowerPoint.Presentations pres;
            Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation = null;
            try
            {
                app = new Microsoft.Office.Interop.PowerPoint.Application();
            }
            catch (Exception e)
            {
                throw new Exception(this.ErrorMessage);
            }
            pres = app.Presentations;
            try
            {
                pptPresentation = pres.Open(presentationFile, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
            }
            catch (Exception e)
            {
                app.Quit();
                throw new Exception(this.ErrorMessage);
            }
            int TotalSlide = pptPresentation.Slides.Count;
            Microsoft.Office.Interop.PowerPoint.Slide slide;
            string[][] alist = new string[TotalSlide][];
            try
            {
                for (int i = 0; i < TotalSlide; i++)
                {
                    slide = pptPresentation.Slides[i + 1];
                    int sCount = slide.Shapes.Count;
                    // Sized to the shape count as an upper bound and later trimmed to the j
                    // entries actually found.
                    string[] alist1 = new string[sCount];
                    int j = 0;
                    for (int si = 0; si < sCount; si++)
                    {
                        Microsoft.Office.Interop.PowerPoint.Shape shape = slide.Shapes[si + 1];
                        if (shape.Type == MsoShapeType.msoOLEControlObject)
                        {
                            if (shape.OLEFormat.ProgID.StartsWith("ShockwaveFlash"))
                            {
                                Object movObj = shape.OLEFormat.Object;
                                // The OLE object is only typed as object, so the Movie property is
                                // read through late-bound reflection; shapes whose Movie is null
                                // are skipped.
                                if (movObj.GetType().InvokeMember("Movie", BindingFlags.GetProperty, null, movObj, null) != null)
                                {
                                    alist1[j] = shape.Name + ":" + movObj.GetType().InvokeMember("Movie", BindingFlags.GetProperty, null, movObj, null);
                                    j++;
                                }
                            }
                        }
                    }
                    if (j > 0)
                    {
                        alist[i] = new string[j];
                        for (int ai = 0; ai < j; ai++)
                            alist[i][ai] = alist1[ai];
                    }
                }
                pptPresentation.Close();
                app.Quit();
            }
            catch (Exception err)
            {
                pptPresentation.Close();
                app.Quit();
                throw new Exception(this.ErrorMessage);
            }
            return alist;
        }

        /// <summary>
        /// Adds two blank text slides, puts a navigation bar with page numbers on every slide,
        /// saves the presentation in place and exports a fresh HTML copy.
        /// </summary>
        public void AddNavigationPanel(string presentationFile)
        {
            Microsoft.Office.Interop.PowerPoint.Application app = null;
            Microsoft.Office.Interop.PowerPoint.Presentations pres;
            try
            {
                app = new Microsoft.Office.Interop.PowerPoint.Application();
                pres = app.Presentations;
            }
            catch (Exception e)
            {
                throw new Exception(this.ErrorMessage);
            }

            Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation;
            try
            {
                pptPresentation = pres.Open(presentationFile, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
            }
            catch (Exception e)
            {
                app.Quit();
                throw new Exception(this.ErrorMessage);
            }
            int TotalSlide = pptPresentation.Slides.Count;
            try
            {
                // Add inserts at the given index, so with 5 slides the first call inserts at 5 and
                // the second at 6; the original last slide ends up as slide 7 and TotalSlide
                // becomes 7.
                pptPresentation.Slides.Add(TotalSlide++, Microsoft.Office.Interop.PowerPoint.PpSlideLayout.ppLayoutText);
                pptPresentation.Slides.Add(TotalSlide++, Microsoft.Office.Interop.PowerPoint.PpSlideLayout.ppLayoutText);
                Microsoft.Office.Interop.PowerPoint.Slide slide;
                // Each slide gets a transparent full-width label at y 515, a page label at x 340,
                // and four 20 by 20 image controls named NavImg1 to NavImg4 at x 300, 400, 280 and
                // 420.
                for (int si = 0; si < TotalSlide; si++)
                {
                    slide = pptPresentation.Slides[si + 1];
                    Microsoft.Office.Interop.PowerPoint.Shape shape = slide.Shapes.AddOLEObject(0, 515, 740, 30, "Forms.Label.1", null, MsoTriState.msoFalse, null, 0, null);
                    shape.OLEFormat.Object.Caption = "";
                    shape.OLEFormat.Object.BackStyle = 0;
                    Microsoft.Office.Interop.PowerPoint.Shape shape1 = slide.Shapes.AddOLEObject(300, 520, 20, 20, "Forms.Image.1", null, MsoTriState.msoFalse, null, 0, null, Microsoft.Office.Core.MsoTriState.msoTrue);
                    shape1.Name = "NavImg1";
                    Microsoft.Office.Interop.PowerPoint.Shape shape2 = slide.Shapes.AddOLEObject(400, 520, 20, 20, "Forms.Image.1", null, MsoTriState.msoFalse, null, 0, null, Microsoft.Office.Core.MsoTriState.msoTrue);
                    shape2.Name = "NavImg2";
                    Microsoft.Office.Interop.PowerPoint.Shape shape3 = slide.Shapes.AddOLEObject(340, 520, 50, 30, "Forms.Label.1", null, MsoTriState.msoFalse, null, 0, null);
                    // On slide 3 of 7 this caption reads " 3 / 7"; the total includes the two
                    // added slides.
                    shape3.OLEFormat.Object.Caption = " "+(si+1).ToString() + " / " + TotalSlide.ToString();
                    shape3.OLEFormat.Object.BackStyle = 0;
                    shape3.OLEFormat.Object.FontSize = 11;
                    Microsoft.Office.Interop.PowerPoint.Shape shape4 = slide.Shapes.AddOLEObject(280, 520, 20, 20, "Forms.Image.1", null, MsoTriState.msoFalse, null, 0, null, Microsoft.Office.Core.MsoTriState.msoTrue);
                    shape4.Name = "NavImg3";
                    Microsoft.Office.Interop.PowerPoint.Shape shape5 = slide.Shapes.AddOLEObject(420, 520, 20, 20, "Forms.Image.1", null, MsoTriState.msoFalse, null, 0, null, Microsoft.Office.Core.MsoTriState.msoTrue);
                    shape5.Name = "NavImg4";
                }
                // Saving writes the added slides and controls into the source file, so each later
                // call adds another two slides and another set of controls.
                pptPresentation.Save();
                int i = presentationFile.LastIndexOf('.');
                string htmlFile = presentationFile.Substring(0, i) + ".html";
                // The old export is removed so the new SaveAs writes a fresh file.
                if (File.Exists(htmlFile))
                    File.Delete(htmlFile);
                pptPresentation.SaveAs(htmlFile, Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsHTML,
                       Microsoft.Office.Core.MsoTriState.msoTrue);
                pptPresentation.Close();
                app.Quit();
            }
            catch (Exception err)
            {
                pptPresentation.Close();
                app.Quit();
                throw new Exception(err.Message);
            }
        }

        /// <summary>
        /// Works on a slide that is already open and starts no PowerPoint instance; it returns true
        /// at the first media shape found.
        /// </summary>
        public bool CheckMedia(Microsoft.Office.Interop.PowerPoint.Slide slide)
        {
            int sCount = slide.Shapes.Count;
            for (int si = 0; si < sCount; si++)
            {
                Microsoft.Office.Interop.PowerPoint.Shape shape = slide.Shapes[si + 1];
                if (shape.Type == MsoShapeType.msoMedia) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the application's version string parsed as a double with a dot for the decimal
        /// point, or 0 if PowerPoint cannot start or the text does not parse.
        /// </summary>
        public double GetPPTVersion()
        {
            Microsoft.Office.Interop.PowerPoint.Application app = null;
            try
            {
                app = new Microsoft.Office.Interop.PowerPoint.Application();
                Microsoft.Office.Interop.PowerPoint.Presentations pres = app.Presentations;
            }
            catch (Exception e)
            {
                if (app != null) { app.Quit(); app = null; }
                return 0;
            }
            try
            {
                double ver = Double.Parse(app.Version, System.Globalization.CultureInfo.InvariantCulture);
                return ver;
            }
            catch { }
            finally { app.Quit(); }
            return 0;
        }
        #endregion "General Functions"
    }
}
