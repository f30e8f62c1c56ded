/*
 * Local COM interface matched by GUID, with one string property read and written through dispatch
 * id 0x7d3 as a BSTR.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("91493489-5A91-11CF-8700-00AA0060263B"), TypeIdentifier]
    public interface LinkFormat
    {
        [DispId(0x7d3)]
        string SourceFullName { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x7d3)] get; [param: In, MarshalAs(UnmanagedType.BStr)]
        [DispId(0x7d3)] set; }
    }
}
