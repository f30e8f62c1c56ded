/*
 * Local declaration of a COM enumeration of shape kinds. The TypeIdentifier attribute gives it
 * type equivalence with the type of that name in the library whose GUID it carries, so its values
 * pass to and from COM calls.
 */
namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoShapeType")]
    public enum MsoShapeType
    {
        msoCallout = 2,
        msoCanvas = 20,
        msoChart = 3,
        msoComment = 4,
        /// <summary>
        /// Hex and decimal literals are mixed here: 0x15 is 21.
        /// </summary>
        msoDiagram = 0x15,
        msoEmbeddedOLEObject = 7,
        msoFormControl = 8,
        msoFreeform = 5,
        msoGroup = 6,
        msoInk = 0x16,
        msoInkComment = 0x17,
        msoLinkedOLEObject = 10,
        msoLinkedPicture = 11,
        msoMedia = 0x10,
        msoOLEControlObject = 12,
        msoPicture = 13,
        msoPlaceholder = 14,
        msoScriptAnchor = 0x12,
        msoShapeTypeMixed = -2,
        msoSlicer = 0x19,
        msoSmartArt = 0x18,
        msoTable = 0x13,
        msoTextBox = 0x11,
        msoTextEffect = 15,
        msoAutoShape = 1,
        msoLine = 9
    }
}
