/*
 * Declares a COM interface that extends IFormatBase with an int flag property and a method
 * returning extra data.
 */
using System.Runtime.InteropServices;

namespace WelroTo
{
  [ComImport() ,Guid("B49257AE-8DEB-4508-B50E-21E2CAC1FDDD") ,TypeIdentifier]
  public interface IFormatCodecBase : WelroTo.IFormatBase
  {
    int IsUseExtraData { [DispId(105)] get; [param: In] [DispId(105)] set; }

    /// <summary>
    /// UnmanagedType.Struct makes the returned object marshal as a COM VARIANT.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Struct)]
    [DispId(106)]
    object GetExtraData();
  }
}
