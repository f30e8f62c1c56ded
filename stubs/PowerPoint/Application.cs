/*
 * Stand-in for PowerPoint (see README): not PowerPoint itself, only the members of its object
 * model that the library calls, working on .pptx files through DocumentFormat.OpenXml so that the
 * library's code can run where PowerPoint can't.
 */
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsHTML = 12 }

    public enum PpMediaType { ppMediaTypeSound = 2, ppMediaTypeMovie = 3 }

    public enum PpSlideLayout { ppLayoutText = 2 }

    public class Application
    {
        public Presentations Presentations { get; } = new Presentations();

        public string Version { get { return "14.0"; } }

        public void Quit() { }
    }

    public class Presentations
    {
        /// <summary>
        /// Opens a copy of the deck in memory for editing; only Presentation.Save writes it back.
        /// </summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            return new Presentation(FileName);
        }
    }
}
