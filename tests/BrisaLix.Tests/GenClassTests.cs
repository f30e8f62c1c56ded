/*
 * xUnit tests for ptcommon, GenClass and GenProcess, run against decks that Decks writes into new
 * temporary folders. Each test builds its input files and then calls one method. It checks the
 * return value, the files written next to the deck or into a project folder, or the exception
 * thrown, whose message is expected to carry GenClass.ErrorMessage. The CheckMedia test opens its
 * deck through the PowerPoint interop Application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using Xunit;

namespace BrisaLix.Tests
{
    public class GenClassTests
    {
        [Fact]
        public void GetSlideCountCountsTheSlideList()
        {
            string folder = Decks.Folder();
            // Three Blank actions give three slides; a Make call with no actions gives an empty
            // slide list and a count of 0.
            Assert.Equal(3, new ptcommon().GetSlideCount(Decks.Make(folder + "\\three.pptx", Decks.Blank, Decks.Blank, Decks.Blank)));
            Assert.Equal(0, new ptcommon().GetSlideCount(Decks.Make(folder + "\\none.pptx")));
        }

        /// <summary>folder\deck.pptx linking media\clip.wmv and media\voice.wav, which it writes, then the slides in more.</summary>
        static string MediaDeck(string folder, string media, params Action<SlidePart>[] more)
        {
            // The files hold short distinct text so copies can be identified later by their
            // content.
            File.WriteAllText(media + "\\clip.wmv", "video");
            File.WriteAllText(media + "\\voice.wav", "sound");
            // The video slide comes first and the sound slide second, so any slides passed in more
            // start at the third position.
            return Decks.Make(folder + "\\deck.pptx", new[] { Decks.Media("Clip", media + "\\clip.wmv", false),
                Decks.Media("Voice", media + "\\voice.wav", true) }.Concat(more).ToArray());
        }

        [Fact]
        public void ProcessMsoMediaCopiesAndRelinksMediaThatExists()
        {
            // Deck, media and project each get their own folder, so a file found in project can
            // only be a copy.
            string folder = Decks.Folder(), media = Decks.Folder(), project = Decks.Folder();
            // gone.wmv is never written, so the third slide links a file that does not exist.
            string deck = MediaDeck(folder, media, Decks.Media("Gone", media + "\\gone.wmv", false));
            new ptcommon().ProcessMsoMedia(deck, project);
            Assert.Equal("video", File.ReadAllText(project + "\\clip.wmv"));
            Assert.Equal("sound", File.ReadAllText(project + "\\voice.wav"));
            using (PresentationDocument doc = PresentationDocument.Open(deck, false))
            {
                PresentationPart part = doc.PresentationPart;
                // Each slide has exactly one external relationship, so the links are read in slide
                // order. The first two are expected to point into project, and the missing file
                // keeps its original path.
                Assert.Equal(new[] { project + "\\clip.wmv", project + "\\voice.wav", media + "\\gone.wmv" },
                    part.Presentation.SlideIdList.Elements<SlideId>()
                        .Select(id => ((SlidePart)part.GetPartById(id.RelationshipId)).ExternalRelationships.Single().Uri.OriginalString));
            }
        }

        [Fact]
        public void CheckFlashObjectsJoinsDotMoviesToTheDeckFolder()
        {
            string folder = Decks.Folder();
            File.WriteAllText(folder + "\\intro.swf", "swf");
            // The first movie is a dot-relative path to a file that exists, the second is an
            // absolute path that does not exist, and the third slide has no movie.
            string deck = Decks.Make(folder + "\\deck.pptx", Decks.Flash("Movie1", ".\\intro.swf"),
                Decks.Flash("Movie2", "C:\\movies\\outro.swf"), Decks.Blank);
            int slides;
            bool errflag;
            string[][] movies = new ptcommon().CheckFlashObjects(deck, out slides, out errflag);
            // The relative movie is expected back as a full path beside the deck with no name, the
            // absolute one as "Name:path", and the Blank slide as null.
            Assert.Equal(new[] { new[] { folder + "\\intro.swf" }, new[] { "Movie2:C:\\movies\\outro.swf" }, null }, movies);
            Assert.Equal(3, slides);
            Assert.False(errflag);

            // The dot-relative movie here has no file behind it, and the test expects errflag to
            // be set.
            new ptcommon().CheckFlashObjects(Decks.Make(folder + "\\gone.pptx", Decks.Flash("Movie1", ".\\gone.swf")), out slides, out errflag);
            Assert.True(errflag);
        }

        [Fact]
        public void CheckFlashObjectListsMoviesPerSlide()
        {
            string folder = Decks.Folder();
            string deck = Decks.Make(folder + "\\deck.pptx", Decks.Blank, Decks.Flash("Movie1", folder + "\\intro.swf"), Decks.Blank);
            // CheckFlashObject returns one entry per slide, null where a slide has no Flash,
            // otherwise "Name:Movie" strings.
            string[][] movies = new GenClass { ErrorMessage = "failed" }.CheckFlashObject(deck);
            Assert.Null(movies[0]);
            Assert.Equal(new[] { "Movie1:" + folder + "\\intro.swf" }, movies[1]);
            Assert.Null(movies[2]);
        }

        [Fact]
        public void ProcessLiteVersionCopiesAndRelinksMedia()
        {
            string folder = Decks.Folder(), media = Decks.Folder(), project = Decks.Folder();
            string deck = MediaDeck(folder, media);
            byte[] before = File.ReadAllBytes(deck);
            // The qpchkvalue and the processcheck handler let the test record every progress value
            // reported during the run.
            GenClass gen = new GenClass { ErrorMessage = "failed", projectpath = project, qpchkvalue = 10 };
            List<int> progress = new List<int>();
            gen.processcheck += (sender, e) => progress.Add(e.ProcessCurrentValue);
            gen.ProcessLiteVersion(deck);
            Assert.Equal("video", File.ReadAllText(project + "\\clip.wmv"));
            Assert.Equal("sound", File.ReadAllText(project + "\\voice.wav"));
            // Copies are also expected in the deck_files folder written beside the deck.
            Assert.True(File.Exists(folder + "\\deck_files\\clip.wmv"));
            Assert.True(File.Exists(folder + "\\deck_files\\voice.wav"));
            Assert.Equal(1, gen.getVideoFilesCount());
            // The video shape's name is kept, and the sound slide's entry is an empty string.
            Assert.Equal(new[] { "Clip", "" }, gen.getMVFiles());
            Assert.True(gen.getLinkVideo());
            // Only the last reported progress value is checked, and it is expected to be 55.
            Assert.Equal(55, progress[progress.Count - 1]);
            Assert.Contains(project + "\\clip.wmv", File.ReadAllText(folder + "\\deck_files\\slide0001.html"));
            // The deck file must be byte-for-byte unchanged, so the relinking happens outside it.
            Assert.Equal(before, File.ReadAllBytes(deck));

            // A count above the deck's two slides scans both.
            GenClass capped = new GenClass { ErrorMessage = "failed", projectpath = project };
            capped.processcheck += (sender, e) => { };
            capped.ProcessLiteVersion(deck, 5);
            Assert.Equal(new[] { "Clip", "" }, capped.getMVFiles());
            // A deck that does not exist is expected to throw an Exception whose message ends with
            // ErrorMessage.
            Assert.EndsWith("failed", Assert.Throws<Exception>(() => capped.ProcessLiteVersion(folder + "\\missing.pptx")).Message);
        }

        [Fact]
        public void GetPPTVersionParsesTheVersion()
        {
            Assert.Equal(14, new GenClass().GetPPTVersion());
        }

        [Fact]
        public void SaveAsHtmlExportsEachSlide()
        {
            string folder = Decks.Folder();
            GenClass gen = new GenClass { ErrorMessage = "failed" };
            // SaveAsHtml writes deck.html and a deck_files folder beside the deck, with pages
            // named slide0001.html onward.
            gen.SaveAsHtml(Decks.Make(folder + "\\deck.pptx", Decks.Blank, Decks.Blank));
            Assert.True(File.Exists(folder + "\\deck.html"));
            // This time the message is expected to be exactly ErrorMessage, with nothing before
            // it.
            Assert.Equal("failed", Assert.Throws<Exception>(() => gen.SaveAsHtml(folder + "\\missing.pptx")).Message);
            Assert.Equal(new[] { folder + "\\deck_files\\slide0001.html", folder + "\\deck_files\\slide0002.html" },
                new GenProcess().GetSlides(folder + "\\deck_files"));
        }

        [Fact]
        public void AddNavigationPanelAddsTwoSlidesAndABarOnEach()
        {
            string folder = Decks.Folder();
            string deck = Decks.Make(folder + "\\deck.pptx", Decks.Blank, Decks.Blank, Decks.Blank);
            // Three slides plus the two added ones give five, and each exported page should carry
            // NavImg1 to NavImg4 and an " i / 5" counter.
            new GenClass { ErrorMessage = "failed" }.AddNavigationPanel(deck);
            Assert.Equal(5, new ptcommon().GetSlideCount(deck));
            for (int i = 1; i <= 5; i++)
            {
                // The single "000" prefix only forms valid names for slides 1 to 9.
                string page = File.ReadAllText(folder + "\\deck_files\\slide000" + i + ".html");
                for (int n = 1; n <= 4; n++)
                    Assert.Contains("<object id=NavImg" + n + " ", page);
                Assert.Contains("value=\" " + i + " / 5\"", page);
            }
        }

        [Fact]
        public void DeleteSlidesKeepsTheFirstSlidesUpToEndIndex()
        {
            string folder = Decks.Folder();
            string deck = Decks.Make(folder + "\\deck.pptx", Decks.Blank, Decks.Blank, Decks.Blank, Decks.Blank, Decks.Blank);
            GenClass gen = new GenClass { ErrorMessage = "failed" };
            // With 3 and then 2 as arguments the deck keeps all five slides; with 1 and then 3 it
            // keeps three.
            gen.DeleteSlides(deck, 3, 2);
            Assert.Equal(5, new ptcommon().GetSlideCount(deck));
            gen.DeleteSlides(deck, 1, 3);
            Assert.Equal(3, new ptcommon().GetSlideCount(deck));
        }

        [Fact]
        public void CheckMediaFindsAMediaShapeOnAnOpenSlide()
        {
            string folder = Decks.Folder();
            string deck = Decks.Make(folder + "\\deck.pptx", Decks.Flash("Movie1", "intro.swf"), Decks.Media("Clip", folder + "\\clip.wmv", false));
            // The Office enums are embedded in the library (TypeIdentifier), so the test reaches them by reflection.
            dynamic no = Enum.ToObject(typeof(GenClass).Assembly.GetType("Microsoft.Office.Core.MsoTriState"), 0);
            // Open is called with the same false value for its three flags. Through dynamic,
            // Slides is indexed from 1.
            dynamic presentation = ((dynamic)new Microsoft.Office.Interop.PowerPoint.Application().Presentations).Open(deck, no, no, no);
            GenClass gen = new GenClass();
            // Slide 1 holds only a Flash control and is expected to give false; slide 2 holds a
            // linked video and is expected to give true.
            Assert.False(gen.CheckMedia(presentation.Slides[1]));
            Assert.True(gen.CheckMedia(presentation.Slides[2]));
        }

        [Fact]
        public void ReadPFileOnADeckUnderFourSlidesThrowsErrorMessage()
        {
            string folder = Decks.Folder();
            string deck = Decks.Make(folder + "\\deck.pptx", Decks.Blank, Decks.Blank, Decks.Blank);
            // The test expects a three-slide deck to make ReadPFile throw an Exception whose
            // message is exactly ErrorMessage.
            Exception error = Assert.Throws<Exception>(() => new GenClass { ErrorMessage = "No quiz slide" }.ReadPFile(deck));
            Assert.Equal("No quiz slide", error.Message);
        }
    }
}
