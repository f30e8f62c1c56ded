/*
 * Stand-in for PowerPoint (see README): a deck, its slides, and a plain web-page export in the
 * layout that the library's GenProcess and the program read.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using P = DocumentFormat.OpenXml.Presentation;

namespace Microsoft.Office.Interop.PowerPoint
{
    public class Presentation
    {
        readonly string file;
        readonly MemoryStream stream = new MemoryStream();
        readonly PresentationDocument document;

        internal Presentation(string file)
        {
            this.file = file;
            byte[] content = File.ReadAllBytes(file);
            stream.Write(content, 0, content.Length);
            document = PresentationDocument.Open(stream, true);
            Slides = new Slides(document.PresentationPart);
        }

        public Slides Slides { get; }

        public void Save()
        {
            document.Save();
            File.WriteAllBytes(file, stream.ToArray());
        }

        public void Close()
        {
            document.Dispose();
        }

        /// <summary>
        /// Writes FileName and, beside it, a folder of the same name plus "_files" holding
        /// frame.html, outline.html, one slideNNNN.html a slide, Script.js and
        /// master03_stylesheet.css. Files already in that folder stay.
        /// </summary>
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            // FileFormat and EmbedTrueTypeFonts are ignored, and every call writes this small web
            // page whose slide pages hold only ActiveX controls and linked media. PowerPoint, by
            // contrast, honours FileFormat and exports each slide's full content.
            string stem = FileName.Substring(0, FileName.LastIndexOf('.'));
            string name = stem.Substring(stem.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            string folder = stem + "_files";
            Directory.CreateDirectory(folder);
            File.WriteAllText(FileName, "<html>\r\n<head>\r\n<meta http-equiv=refresh content=\"0; url=" + name +
                "_files/frame.html\">\r\n</head>\r\n<body>\r\n</body>\r\n</html>\r\n");
            File.WriteAllText(folder + "\\frame.html", "<html>\r\n<head>\r\n<title>" + name +
                "</title>\r\n<script src=Script.js></script>\r\n</head>\r\n<frameset cols=\"20%,*\">\r\n" +
                "<frame src=outline.html name=PPTOtl>\r\n<frame src=slide0001.html name=PPTSld>\r\n</frameset>\r\n</html>\r\n");
            StringBuilder outline = new StringBuilder("<html>\r\n<head>\r\n<script src=Script.js></script>\r\n</head>\r\n<body>\r\n");
            for (int si = 1; si <= Slides.Count; si++)
            {
                string page = "slide" + si.ToString("0000") + ".html";
                outline.Append("<a href=\"javascript:GoToSld('" + page + "')\">Slide " + si + "</a><br>\r\n");
                StringBuilder slide = new StringBuilder("<html>\r\n<head>\r\n<link rel=Stylesheet href=master03_stylesheet.css>\r\n" +
                    "<script src=Script.js></script>\r\n</head>\r\n<body style='background-color:#FFFFFF'>\r\n");
                foreach (Shape shape in Slides[si].Shapes)
                {
                    if (shape.Type == MsoShapeType.msoOLEControlObject)
                    {
                        ControlObject control = shape.OLEFormat.Object;
                        slide.Append("<object id=" + shape.Name + " classid=\"CLSID:" + control.ClassId.Trim('{', '}') + "\">\r\n");
                        foreach (string[] property in control.Properties())
                            slide.Append("<param name=" + property[0] + " value=\"" + property[1] + "\">\r\n");
                        slide.Append("</object>\r\n");
                    }
                    else if (shape.Type == MsoShapeType.msoMedia)
                    {
                        slide.Append("<div id=" + shape.Name + "><embed src=\"" + shape.LinkFormat.SourceFullName + "\"></div>\r\n");
                    }
                }
                File.WriteAllText(folder + "\\" + page, slide.Append("</body>\r\n</html>\r\n").ToString());
            }
            File.WriteAllText(folder + "\\outline.html", outline.Append("</body>\r\n</html>\r\n").ToString());
            File.WriteAllText(folder + "\\Script.js", "var g_showAnimation = 0;\r\nfunction GoToSld(url)\r\n{\r\n" +
                "\tparent.PPTSld.location.href = url;\r\n}\r\nfunction SizeSlide(s)\r\n{\r\n" +
                "\tvar cltWidth = document.body.clientWidth, cltHeight = document.body.clientHeight;\r\n" +
                "\ts.posWidth=cltWidth*0.9;\r\n\ts.posHeight=cltHeight*0.9;\r\n}\r\n");
            File.WriteAllText(folder + "\\master03_stylesheet.css", "body\r\n\t{background-color:#FFFFFF;}\r\n");
        }
    }

    public class Slides
    {
        readonly PresentationPart part;

        internal Slides(PresentationPart part)
        {
            this.part = part;
        }

        P.SlideIdList List
        {
            get { return part.Presentation.SlideIdList ?? (part.Presentation.SlideIdList = new P.SlideIdList()); }
        }

        public int Count { get { return List.Elements<P.SlideId>().Count(); } }

        /// <summary>1-based; an index outside 1..Count throws.</summary>
        public Slide this[int index]
        {
            get
            {
                P.SlideId id = List.Elements<P.SlideId>().ElementAt(index - 1);
                return new Slide(part, (SlidePart)part.GetPartById(id.RelationshipId));
            }
        }

        /// <summary>Inserts an empty slide so that it becomes slide number Index.</summary>
        public Slide Add(int Index, PpSlideLayout Layout)
        {
            // Layout is ignored here. The new slide takes the deck's first slide layout and gets
            // an empty shape tree, whereas PowerPoint applies the given layout and adds its
            // placeholders.
            SlidePart slidePart = part.AddNewPart<SlidePart>();
            slidePart.Slide = new P.Slide(new P.CommonSlideData(new P.ShapeTree(
                new P.NonVisualGroupShapeProperties(new P.NonVisualDrawingProperties { Id = 1, Name = "" },
                    new P.NonVisualGroupShapeDrawingProperties(), new P.ApplicationNonVisualDrawingProperties()),
                new P.GroupShapeProperties())));
            SlideLayoutPart layout = part.SlideMasterParts.SelectMany(m => m.SlideLayoutParts).FirstOrDefault();
            if (layout != null) slidePart.AddPart(layout);
            uint next = List.Elements<P.SlideId>().Select(s => s.Id.Value + 1).DefaultIfEmpty(256u).Max();
            List.InsertAt(new P.SlideId { Id = next, RelationshipId = part.GetIdOfPart(slidePart) }, Index - 1);
            return this[Index];
        }
    }

    public class Slide
    {
        readonly PresentationPart presentation;
        readonly SlidePart part;

        internal Slide(PresentationPart presentation, SlidePart part)
        {
            this.presentation = presentation;
            this.part = part;
        }

        public Shapes Shapes { get { return new Shapes(part); } }

        public void Delete()
        {
            string id = presentation.GetIdOfPart(part);
            presentation.Presentation.SlideIdList.Elements<P.SlideId>().First(s => s.RelationshipId == id).Remove();
            presentation.DeletePart(part);
        }
    }
}
