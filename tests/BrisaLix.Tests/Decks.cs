/*
 * Builds small PowerPoint decks with the OpenXml SDK so tests can feed real .pptx files to the
 * code under test. Folder gives each test its own temporary folder. Make writes one slide for each
 * action it is given, in order, and each action can add content to its slide. Blank adds nothing,
 * Flash adds an ActiveX control whose Movie property names a file, and Media adds a picture that
 * links an external video or sound file.
 */
using System;
using System.IO;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace BrisaLix.Tests
{
    /// <summary>Decks made with OpenXml for the tests, in folders joined with backslashes.</summary>
    static class Decks
    {
        public static string Folder()
        {
            // A GUID in "N" format is 32 hex digits with no hyphens, so every call gets a new,
            // empty folder and tests never share files.
            string folder = Path.GetTempPath().TrimEnd('/') + "\\" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Adds nothing, which leaves a slide with only its empty shape tree; decks of Blank slides
        /// are used where only the slide count matters.
        /// </summary>
        public static readonly Action<SlidePart> Blank = slide => { };

        /// <summary>
        /// With no actions the slide list stays empty, which gives a zero-slide deck; the path is
        /// returned so the call can be nested inside other calls.
        /// </summary>
        public static string Make(string file, params Action<SlidePart>[] slides)
        {
            using (PresentationDocument doc = PresentationDocument.Create(file, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
            {
                PresentationPart part = doc.AddPresentationPart();
                part.Presentation = new P.Presentation(new P.SlideIdList(), new P.SlideSize { Cx = 9144000, Cy = 6858000 },
                    new P.NotesSize { Cx = 6858000, Cy = 9144000 });
                // Slide ids start at 256, the lowest value a slide id may take in the format, and
                // go up by one per slide, so three slides get 256, 257 and 258.
                uint id = 256;
                foreach (Action<SlidePart> fill in slides)
                {
                    SlidePart slide = part.AddNewPart<SlidePart>();
                    // The group shape takes Id 1, which is why Flash and Media give their own
                    // shape id 2.
                    slide.Slide = new P.Slide(new P.CommonSlideData(new P.ShapeTree(
                        new P.NonVisualGroupShapeProperties(new P.NonVisualDrawingProperties { Id = 1, Name = "" },
                            new P.NonVisualGroupShapeDrawingProperties(), new P.ApplicationNonVisualDrawingProperties()),
                        new P.GroupShapeProperties())));
                    // The action runs after Slide is set because Flash and Media reach into
                    // slide.Slide.CommonSlideData.
                    fill(slide);
                    part.Presentation.SlideIdList.Append(new P.SlideId { Id = id++, RelationshipId = part.GetIdOfPart(slide) });
                }
            }
            // The using block has already closed the document, so the file is complete on disk
            // when the path comes back.
            return file;
        }

        /// <summary>A Flash control named name whose Movie is movie.</summary>
        public static Action<SlidePart> Flash(string name, string movie)
        {
            return slide =>
            {
                // The control's properties go into their own part, and the slide's Control element
                // refers to it by relationship id.
                EmbeddedControlPersistencePart activeX = slide.AddEmbeddedControlPersistencePart("application/vnd.ms-office.activeX+xml");
                XNamespace ax = "http://schemas.microsoft.com/office/2006/activeX";
                // An existing ControlList is reused, so two Flash actions on one slide put both
                // controls in a single list.
                using (Stream s = activeX.GetStream(FileMode.Create))
                    new XDocument(new XElement(ax + "ocx", new XAttribute(XNamespace.Xmlns + "ax", ax),
                        new XAttribute(ax + "classid", "{D27CDB6E-AE6D-11CF-96B8-444553540000}"),
                        new XElement(ax + "ocxPr", new XAttribute(ax + "name", "Movie"), new XAttribute(ax + "value", movie)))).Save(s);
                (slide.Slide.CommonSlideData.GetFirstChild<P.ControlList>() ?? slide.Slide.CommonSlideData.AppendChild(new P.ControlList()))
                    .Append(new P.Control { Name = name, ShapeId = "2", Id = slide.GetIdOfPart(activeX) });
            };
        }

        /// <summary>A picture named name that links the video or sound file at path.</summary>
        public static Action<SlidePart> Media(string name, string path, bool sound)
        {
            return slide =>
            {
                Uri target;
                // A path that parses as relative stays a relative Uri, and any other path becomes
                // an absolute Uri. Either way OriginalString keeps the text as it was written, and
                // the tests compare against that text.
                string link = slide.AddExternalRelationship("http://schemas.openxmlformats.org/officeDocument/2006/relationships/" +
                    (sound ? "audio" : "video"), Uri.TryCreate(path, UriKind.Relative, out target) ? target : new Uri(path)).Id;
                // The picture is id 2 and holds AudioFromFile or VideoFromFile pointing at the
                // link id; its BlipFill and ShapeProperties are empty.
                slide.Slide.CommonSlideData.ShapeTree.Append(new P.Picture(
                    new P.NonVisualPictureProperties(new P.NonVisualDrawingProperties { Id = 2, Name = name },
                        new P.NonVisualPictureDrawingProperties(),
                        new P.ApplicationNonVisualDrawingProperties(sound ? (DocumentFormat.OpenXml.OpenXmlElement)new A.AudioFromFile { Link = link } : new A.VideoFromFile { Link = link })),
                    new P.BlipFill(), new P.ShapeProperties()));
            };
        }
    }
}
