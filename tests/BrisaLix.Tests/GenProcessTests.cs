/*
 * Tests for GenProcess, which turns a deck's HTML export into SCORM pages. Each test exports a
 * deck through GenClass, with AddNavigationPanel or SaveAsHtml, and sometimes edits the pages
 * directly. It then runs SetLiteVersionSCORM on the deck_files folder and checks the rewritten
 * pages and Script.js. GetSlides is checked against a hand-written outline.html.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BrisaLix.Tests
{
    public class GenProcessTests
    {
        /// <summary>
        /// Subscribes an empty processcheck handler; every SetLiteVersionSCORM call here goes
        /// through a process made this way.
        /// </summary>
        static GenProcess NewProcess()
        {
            GenProcess process = new GenProcess();
            process.processcheck += (sender, e) => { };
            return process;
        }

        /// <summary>
        /// Inserts the markup just before the first "&lt;/body&gt;"; a page without that tag makes
        /// IndexOf return -1 and Insert throw.
        /// </summary>
        static void InsertBeforeBodyEnd(string page, string markup)
        {
            string content = File.ReadAllText(page);
            File.WriteAllText(page, content.Insert(content.IndexOf("</body>"), markup));
        }

        [Fact]
        public void SetLiteVersionSCORMRewritesPagesAndScript()
        {
            string folder = Decks.Folder();
            File.WriteAllText(folder + "\\intro.swf", "swf");
            File.WriteAllText(folder + "\\outro.swf", "swf");
            // Both Flash controls go on the first slide and share its ControlList, followed by one
            // Blank slide.
            string deck = Decks.Make(folder + "\\deck.pptx",
                slide => { Decks.Flash("Movie1", folder + "\\intro.swf")(slide); Decks.Flash("Movie2", folder + "\\outro.swf")(slide); }, Decks.Blank);
            GenClass gen = new GenClass { ErrorMessage = "failed" };
            // The navigation panel adds two slides, so four pages are exported, which is why the
            // last argument below is 4.
            gen.AddNavigationPanel(deck);
            string[][] movies = gen.CheckFlashObject(deck);
            // The arguments are the per-slide movie lists from CheckFlashObject, false, 0, an
            // empty media list and the page count.
            NewProcess().SetLiteVersionSCORM(folder + "\\deck_files", movies, false, 0, new List<string>(), 4);

            string first = File.ReadAllText(folder + "\\deck_files\\slide0001.html");
            // Movie params are expected to use bare file names, with the .swf copied into the
            // pages folder.
            Assert.Contains("<param name=\"movie\" value=\"intro.swf\" />", first);
            Assert.Contains("<param name=\"movie\" value=\"outro.swf\" />", first);
            Assert.Equal("swf", File.ReadAllText(folder + "\\deck_files\\intro.swf"));
            for (int i = 1; i <= 4; i++)
            {
                string page = File.ReadAllText(folder + "\\deck_files\\slide000" + i + ".html");
                // Every page is expected to load the SCORM wrapper scripts, call Initialize and
                // Terminate, and drop its NavImg objects. Previous and next buttons should call
                // PreviousSCO and ContinueSCO, while first and last get no handler.
                Assert.Contains("<head><script src=\"../scripts/APIWrapper.js\"></script>\r\n<script src=\"../scripts/courseFunctions.js\"></script>\r\n", page);
                Assert.Contains("<body onunload=\"Terminate();\"  onload=\"Initialize();\" style='background-color:White'>", page);
                Assert.Contains("<img src=\"prev.png\" height=\"20\" width=\"20\" onclick=\"PreviousSCO();;\" />", page);
                Assert.Contains("<img src=\"Next.png\" height=\"20\" width=\"20\" onclick=\"ContinueSCO();;\" />", page);
                Assert.Contains("<img src=\"first.png\" height=\"20\" width=\"20\" />", page);
                Assert.Contains("<img src=\"last.png\" height=\"20\" width=\"20\" />", page);
                Assert.DoesNotContain("id=NavImg", page);
            }
            string script = File.ReadAllText(folder + "\\deck_files\\Script.js");
            // Script.js is expected to size to the client area, force g_showAnimation to true and
            // begin with the g_OnMouseOver declaration.
            Assert.Contains("\ts.posWidth=cltWidth\r\n\ts.posHeight=cltHeight\r\n", script);
            Assert.Contains("var g_showAnimation = 0;\r\ng_showAnimation = true;\r\n", script);
            Assert.StartsWith("var g_OnMouseOver = 0", script);
        }

        [Fact]
        public void SetLiteVersionSCORMPlaysEmbeddedVideoAndSound()
        {
            string folder = Decks.Folder();
            new GenClass { ErrorMessage = "failed" }.SaveAsHtml(Decks.Make(folder + "\\deck.pptx", Decks.Blank, Decks.Blank));
            string pages = folder + "\\deck_files\\";
            // The video img is wrapped in an "if !ppt" conditional block, and the sound img is
            // left bare, to cover both forms.
            InsertBeforeBodyEnd(pages + "slide0001.html", "<div style='position:absolute'><![if !ppt]><img src=\"clip.wmv\"><![endif]></div>\r\n\r\n");
            InsertBeforeBodyEnd(pages + "slide0002.html", "<div style='position:absolute'><img src=\"voice.wav\"></div>\r\n");
            // The two file names in the media list mark which img tags are media; the pages are
            // expected to be rewritten to embed the video and autoplay the sound in place of the
            // img tags.
            NewProcess().SetLiteVersionSCORM(folder + "\\deck_files", new string[2][], false, 1, new List<string> { "clip.wmv", "voice.wav" }, 2);

            string video = File.ReadAllText(pages + "slide0001.html");
            Assert.Contains("<embed height='500' width='500' src='clip.wmv'", video);
            Assert.DoesNotContain("<img src=\"clip.wmv\">", video);
            string sound = File.ReadAllText(pages + "slide0002.html");
            Assert.Contains("<audio autoplay='autoplay'><source src='voice.wav'><bgsound src='voice.wav' loop='1'></audio></body>", sound);
            Assert.DoesNotContain("<img src=\"voice.wav\">", sound);
            // Script.js is expected to have no StopMedia function after this run.
            Assert.DoesNotContain("function StopMedia", File.ReadAllText(pages + "Script.js"));
        }

        [Fact]
        public void SetLiteVersionSCORMRunsThePagesOwnHandlersAfterTheApiCalls()
        {
            string folder = Decks.Folder();
            new GenClass { ErrorMessage = "failed" }.SaveAsHtml(Decks.Make(folder + "\\deck.pptx", Decks.Blank));
            string page = folder + "\\deck_files\\slide0001.html";
            // Adds the page's own load and unload handlers, which should end up after the SCORM
            // API calls.
            File.WriteAllText(page, File.ReadAllText(page).Replace("<body ", "<body onload=\"LoadSld();\" onunload=\"UnloadSld();\" "));
            NewProcess().SetLiteVersionSCORM(folder + "\\deck_files", new string[1][], false, 0, new List<string>(), 1);
            Assert.Contains("<body onload=\"Initialize();LoadSld();\" onunload=\"Terminate();UnloadSld();\" style='background-color:White'>",
                File.ReadAllText(page));
        }

        [Fact]
        public void GetSlidesFollowsTheOutlineAndSkipsAnchorsWithoutHref()
        {
            string folder = Decks.Folder();
            // The outline lists slide 2 before slide 1, and its first anchor has no href;
            // GetSlides is expected to follow that order, skip the anchor and return full paths.
            File.WriteAllText(folder + "\\outline.html", "<a name=top></a>\r\n<a href=\"javascript:GoToSld('slide0002.html')\">B</a>\r\n" +
                "<a href=\"javascript:GoToSld('slide0001.html')\">A</a>\r\n");
            Assert.Equal(new[] { folder + "\\slide0002.html", folder + "\\slide0001.html" }, new GenProcess().GetSlides(folder));
        }
    }
}
