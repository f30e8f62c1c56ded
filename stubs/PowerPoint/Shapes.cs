/*
 * Stand-in for PowerPoint (see README): a slide's shapes. Pictures that link an external video or
 * sound are media, ActiveX controls (p:control) are OLE control objects whose properties live in
 * their ActiveX part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Microsoft.Office.Interop.PowerPoint
{
    public class Shapes : IEnumerable
    {
        readonly SlidePart part;

        internal Shapes(SlidePart part)
        {
            this.part = part;
        }

        P.CommonSlideData Data { get { return part.Slide.CommonSlideData; } }

        List<Shape> All()
        {
            List<Shape> shapes = Data.ShapeTree.ChildElements
                .Where(e => !(e is P.NonVisualGroupShapeProperties) && e.Descendants<P.NonVisualDrawingProperties>().Any())
                .Select(e => new Shape(part, e)).ToList();
            P.ControlList controls = Data.GetFirstChild<P.ControlList>();
            if (controls != null) shapes.AddRange(controls.Elements<P.Control>().Select(c => new Shape(part, c)));
            return shapes;
        }

        public int Count { get { return All().Count; } }

        /// <summary>1-based; an index outside 1..Count throws.</summary>
        public Shape this[int index] { get { return All()[index - 1]; } }

        public IEnumerator GetEnumerator() { return All().GetEnumerator(); }

        /// <summary>
        /// Adds an ActiveX control of the ProgID ClassName, named after its kind and shape id
        /// ("Label5"). Position, size and the icon arguments are not kept.
        /// </summary>
        public Shape AddOLEObject(float Left, float Top, float Width, float Height, string ClassName, string FileName,
            MsoTriState DisplayAsIcon, string IconFileName, int IconIndex, string IconLabel, MsoTriState Link = MsoTriState.msoFalse)
        {
            // FileName and Link are also ignored. A ClassName outside the three ProgIDs in
            // ControlObject throws InvalidOperationException, where PowerPoint would create any
            // registered control.
            EmbeddedControlPersistencePart activeX = part.AddEmbeddedControlPersistencePart("application/vnd.ms-office.activeX+xml");
            new ControlObject(activeX).Create(ClassName);
            uint id = part.Slide.Descendants<P.NonVisualDrawingProperties>().Select(p => p.Id.Value)
                .Concat(part.Slide.Descendants<P.Control>().Select(c => uint.Parse(c.ShapeId.Value))).DefaultIfEmpty(1u).Max() + 1;
            P.ControlList controls = Data.GetFirstChild<P.ControlList>()
                ?? Data.InsertAfter(new P.ControlList(), (OpenXmlElement)Data.GetFirstChild<P.CustomerDataList>() ?? Data.ShapeTree);
            P.Control control = controls.AppendChild(new P.Control
            {
                Name = ClassName.Split('.')[1] + id,
                ShapeId = id.ToString(),
                Id = part.GetIdOfPart(activeX)
            });
            return new Shape(part, control);
        }
    }

    public class Shape
    {
        readonly SlidePart part;
        readonly OpenXmlElement element;

        internal Shape(SlidePart part, OpenXmlElement element)
        {
            this.part = part;
            this.element = element;
        }

        /// <summary>The a:videoFile or a:audioFile of a picture whose link is external, or null.</summary>
        OpenXmlElement Media
        {
            get
            {
                return element.Descendants().FirstOrDefault(e => (e is A.VideoFromFile || e is A.AudioFromFile)
                    && part.ExternalRelationships.Any(r => r.Id == MediaLink.IdOf(e)));
            }
        }

        public MsoShapeType Type
        {
            get
            {
                if (element is P.Control) return MsoShapeType.msoOLEControlObject;
                if (Media != null) return MsoShapeType.msoMedia;
                // Only these four kinds are told apart. Groups, text boxes, placeholders, tables
                // and embedded OLE objects all come out as msoAutoShape or msoPicture, whereas
                // PowerPoint reports each of these kinds by its own type.
                return element is P.Picture ? MsoShapeType.msoPicture : MsoShapeType.msoAutoShape;
            }
        }

        public string Name
        {
            get { return element is P.Control c ? c.Name.Value : element.Descendants<P.NonVisualDrawingProperties>().First().Name.Value; }
            set
            {
                if (element is P.Control c) c.Name = value;
                else element.Descendants<P.NonVisualDrawingProperties>().First().Name = value;
            }
        }

        /// <summary>
        /// A shape without linked media gives null here, whereas PowerPoint raises an error when
        /// LinkFormat is read on such a shape.
        /// </summary>
        public LinkFormat LinkFormat { get { return Media == null ? null : new MediaLink(part, MediaLink.IdOf(Media)); } }

        public PpMediaType MediaType
        {
            get { return Media is A.AudioFromFile ? PpMediaType.ppMediaTypeSound : PpMediaType.ppMediaTypeMovie; }
        }

        public OLEFormat OLEFormat
        {
            // Every shape other than an ActiveX control gives null here, including embedded OLE
            // objects. In PowerPoint those objects have an OLEFormat, and other shapes raise an
            // error when it is read.
            get { return element is P.Control c ? new OLEFormat(new ControlObject((EmbeddedControlPersistencePart)part.GetPartById(c.Id))) : null; }
        }
    }

    /// <summary>The external link of a media shape, through the project's LinkFormat interface.</summary>
    class MediaLink : LinkFormat
    {
        readonly SlidePart part;
        readonly string id;

        internal MediaLink(SlidePart part, string id)
        {
            this.part = part;
            this.id = id;
        }

        internal static string IdOf(OpenXmlElement media)
        {
            return media is A.VideoFromFile video ? video.Link.Value : ((A.AudioFromFile)media).Link.Value;
        }

        public string SourceFullName
        {
            get { return part.ExternalRelationships.First(r => r.Id == id).Uri.OriginalString; }
            set
            {
                ExternalRelationship old = part.ExternalRelationships.First(r => r.Id == id);
                part.DeleteExternalRelationship(old);
                // Kept relative where the platform allows, so that the package writes the path as given.
                Uri target;
                part.AddExternalRelationship(old.RelationshipType, Uri.TryCreate(value, UriKind.Relative, out target) ? target : new Uri(value), id);
            }
        }
    }

    public class OLEFormat
    {
        readonly ControlObject control;

        internal OLEFormat(ControlObject control)
        {
            this.control = control;
        }

        public string ProgID { get { return control.ProgID; } }

        public dynamic Object { get { return control; } }
    }

    /// <summary>
    /// An ActiveX control: its ProgID comes from the classid of its part, and its properties are
    /// that part's ax:ocxPr entries, read and written in place.
    /// </summary>
    public class ControlObject
    {
        static readonly XNamespace ax = "http://schemas.microsoft.com/office/2006/activeX";
        static readonly string[][] progIds =
        {
            new[] { "{D27CDB6E-AE6D-11CF-96B8-444553540000}", "ShockwaveFlash.ShockwaveFlash" },
            new[] { "{978C9E23-D4B0-11CE-BF2D-00AA003F40D0}", "Forms.Label.1" },
            new[] { "{4C599241-6926-101B-9992-00000B65C6F9}", "Forms.Image.1" }
        };
        readonly EmbeddedControlPersistencePart part;

        internal ControlObject(EmbeddedControlPersistencePart part)
        {
            this.part = part;
        }

        XDocument Read()
        {
            using (Stream s = part.GetStream()) return XDocument.Load(s);
        }

        void Write(XDocument doc)
        {
            using (Stream s = part.GetStream(FileMode.Create)) doc.Save(s);
        }

        internal void Create(string progId)
        {
            string classId = progIds.First(p => p[1] == progId)[0];
            Write(new XDocument(new XElement(ax + "ocx", new XAttribute(XNamespace.Xmlns + "ax", ax),
                new XAttribute(ax + "classid", classId), new XAttribute(ax + "persistence", "persistPropertyBag"))));
        }

        internal string ClassId { get { return (string)Read().Root.Attribute(ax + "classid"); } }

        internal string ProgID
        {
            get
            {
                string[] known = progIds.FirstOrDefault(p => string.Equals(p[0], ClassId, StringComparison.OrdinalIgnoreCase));
                return known == null ? ClassId : known[1];
            }
        }

        /// <summary>Name and value of each property, in the part's order.</summary>
        internal IEnumerable<string[]> Properties()
        {
            return Read().Root.Elements(ax + "ocxPr").Select(p => new[] { (string)p.Attribute(ax + "name"), (string)p.Attribute(ax + "value") });
        }

        string Get(string name)
        {
            return Properties().Where(p => p[0] == name).Select(p => p[1]).FirstOrDefault();
        }

        void Set(string name, object value)
        {
            XDocument doc = Read();
            XElement property = doc.Root.Elements(ax + "ocxPr").FirstOrDefault(p => (string)p.Attribute(ax + "name") == name);
            if (property == null) doc.Root.Add(property = new XElement(ax + "ocxPr", new XAttribute(ax + "name", name)));
            property.SetAttributeValue(ax + "value", value.ToString());
            Write(doc);
        }

        /// <summary>
        /// A property missing from the part reads as null here. For BackStyle and FontSize it reads
        /// as 0 through Convert.ToInt32. The real control reports its own default instead.
        /// </summary>
        public string Movie { get { return Get("Movie"); } set { Set("Movie", value); } }

        public string Caption { get { return Get("Caption"); } set { Set("Caption", value); } }

        public int BackStyle { get { return Convert.ToInt32(Get("BackStyle")); } set { Set("BackStyle", value); } }

        public int FontSize { get { return Convert.ToInt32(Get("FontSize")); } set { Set("FontSize", value); } }
    }
}
