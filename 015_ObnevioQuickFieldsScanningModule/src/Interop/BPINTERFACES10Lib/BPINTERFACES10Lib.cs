/*
 * Declares .NET views of a native COM imaging engine so managed code can call it. IBPEngineEx
 * configures and runs the engine and shows its dialogs. Each IBPPageEx hands out the image, text,
 * location and annotation file objects of a page, together with an IBPTokenManager that holds
 * named IBPToken values. _IBPEngineExEvents is the callback side, through which the engine reports
 * errors, status and newly created pages, documents and objects. Every type is ComImport, so the
 * runtime routes each call to the native object identified by the Guid and no managed body exists.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.BPINTERFACES10Lib
{
    /// <summary>
    /// With no InterfaceType attribute this interface is treated as dual, so early-bound calls go
    /// through vtable slots in declaration order. Adding, removing or reordering members here
    /// shifts those slots and calls the wrong native method, even when every DispId is still right.
    /// </summary>
    [Guid("68932C72-40F3-4F0E-B48E-95109682822F")]
    [ComImport]
    public interface IBPEngineEx
    {
        /// <summary>
        /// DispId 0 is the COM default member, so late-bound callers that read the object's value
        /// without naming a member get this XML string.
        /// </summary>
        [DispId(0)]
        string XML
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// IndexerName makes the C# indexer appear to COM and other languages as a property named
        /// Properties. Values travel as VARIANTs, so the getter yields whatever boxed type the
        /// engine stored and the caller must cast it.
        /// </summary>
        [DispId(201)]
        [IndexerName("Properties")]
        object this[[In][MarshalAs(UnmanagedType.BStr)] string Name]
        {
            [DispId(201)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(201)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

        /// <summary>
        /// The names come back as a VARIANT rather than a typed array, so the caller must check and
        /// cast the returned object before enumerating it.
        /// </summary>
        [DispId(202)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        object GetPropertyNames();

        /// <summary>
        /// The owner window is passed as a plain int, so callers convert their window handle to int
        /// before calling.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ShowDialog([In] Interop.BPINTERFACES10Lib.DialogExTypeEnum bpDialog, [In] int windowHandle);

        /// <summary>
        /// The reserved argument is part of the native signature and must stay; dropping it would
        /// no longer match the method the engine exposes.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Initialize([In] int reserved);

        /// <summary>
        /// Like the other members without PreserveSig, a failing HRESULT from the engine is raised
        /// here as a managed exception instead of being returned.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void StartEngine();

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void StopEngine();

        /// <summary>
        /// A bool on a COM interface marshals by default as VARIANT_BOOL, so the native side sees
        /// -1 for true and 0 for false.
        /// </summary>
        [DispId(9)]
        bool SinglePage
        {
            [DispId(9)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(9)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

        /// <summary>
        /// The culture is exchanged as a BSTR, and the setter passes the string through with no
        /// checks on the managed side.
        /// </summary>
        [DispId(14)]
        string Culture
        {
            [DispId(14)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(14)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }
    }

    /// <summary>
    /// IsLoaded, LoadImageIntoMemory and UnloadImage let the caller control when the image data is
    /// held in memory, while Filename names the file behind it.
    /// </summary>
    [Guid("7172078B-122F-4DA8-BFA6-629A8A5073F5")]
    [ComImport]
    public interface IBPImageFile
    {
        [DispId(4)]
        string Filename
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

        /// <summary>
        /// Image properties by name (IMAGETYPE, WIDTH, HEIGHT, XDPI, YDPI), as VARIANTs.
        /// </summary>
        [DispId(5)]
        [IndexerName("Properties")]
        object this[[In][MarshalAs(UnmanagedType.BStr)] string Name]
        {
            // The indexer has only a getter, so image properties can be read but not written
            // through this interface.
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// The bool is the native method's retval; without PreserveSig the runtime consumes the
        /// HRESULT and returns this value.
        /// </summary>
        [DispId(6)]
        bool IsLoaded();

        [DispId(7)]
        void LoadImageIntoMemory();

        /// <summary>
        /// The save flag is passed through as a VARIANT_BOOL.
        /// </summary>
        [DispId(8)]
        void UnloadImage([In] bool save);
    }

    /// <summary>
    /// Only a Filename is exposed for the location file. It uses DispId 5 where the image file uses
    /// 4, so DispIds must match the native type library, not each other.
    /// </summary>
    [Guid("E8CB3CBD-D48C-4C9C-8EB5-78A9378AEEF5")]
    [ComImport]
    public interface IBPLocFile
    {
        [DispId(5)]
        string Filename
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }
    }

    /// <summary>
    /// DefaultMember names XML, matching its DispId 0, so tools that use the default member read
    /// the page's XML.
    /// </summary>
    [Guid("956703D1-0525-4C20-8685-C06784094358")]
    [DefaultMember("XML")]
    [ComImport]
    public interface IBPPageEx
    {
        [DispId(0)]
        string XML
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// The token manager is returned as an interface pointer wrapped in a runtime callable
        /// wrapper; code that needs it released promptly can call Marshal.ReleaseComObject.
        /// </summary>
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        Interop.BPINTERFACES10Lib.IBPTokenManager GetTokenManager();

        /// <summary>
        /// Each file property is settable, so a caller can replace the image, text, location or
        /// annotation object the page points at. These four sit at DispIds 4 to 7 and must keep
        /// their order for the vtable.
        /// </summary>
        [DispId(4)]
        Interop.BPINTERFACES10Lib.IBPImageFile Image
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

        [DispId(5)]
        Interop.BPINTERFACES10Lib.IBPTextFile Text
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

        [DispId(6)]
        Interop.BPINTERFACES10Lib.IBPLocFile Locations
        {
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(6)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

        [DispId(7)]
        Interop.BPINTERFACES10Lib.IBPAnnotationFile Annotations
        {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(7)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

        /// <summary>
        /// Returns the page number as the engine reports it; the runtime maps the native retval to
        /// this int.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetPageNumber();

        /// <summary>
        /// The page's status messages, shown in the engine's log.
        /// </summary>
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Interop.BPINTERFACES10Lib.IBPStatusMessages GetStatusMessages();
    }

    [Guid("206E2BBA-826F-4EA6-867A-8759989D2593")]
    [ComImport]
    public interface IBPTextFile
    {
        [DispId(5)]
        string Filename
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }
    }

    /// <summary>
    /// A token pairs a Name with a value. TokenValue carries the value as a BSTR, while
    /// TokenValueEx carries the full VARIANT, and both are settable.
    /// </summary>
    [Guid("3C77F9C4-EC4C-4863-AEE0-121C6E2ABAC4")]
    [DefaultMember("XML")]
    [ComImport]
    public interface IBPToken
    {
        [DispId(0)]
        string XML
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// For values that are not plain strings, TokenValueEx keeps the VARIANT's own type.
        /// </summary>
        [DispId(1)]
        string TokenValue
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

        [DispId(2)]
        string Name
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

        /// <summary>
        /// The token type flags (BPTokenType) as an int.
        /// </summary>
        [DispId(3)]
        int TokenType { [DispId(3)] get; [DispId(3)] set; }

        /// <summary>
        /// The value as a VARIANT: a string, a boolean or an array of values.
        /// </summary>
        [DispId(4)]
        object TokenValueEx { [DispId(4)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(4)] set; }
    }

    /// <summary>
    /// GetTokenCount and GetToken together allow a caller to walk the tokens, and IsToken tests for
    /// a name before GetToken is asked for it.
    /// </summary>
    [Guid("41CC64E8-E7E6-470E-85BD-039E1F0582F8")]
    [DefaultMember("XML")]
    [ComImport]
    public interface IBPTokenManager
    {
        [DispId(0)]
        string XML
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// The selector is a VARIANT, so a boxed int or a string can be passed through; the native
        /// engine decides how to read it.
        /// </summary>
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        Interop.BPINTERFACES10Lib.IBPToken GetToken([In][MarshalAs(UnmanagedType.Struct)] object varIndexorName);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetTokenCount();

        /// <summary>
        /// Adds the token, replacing a token of the same name.
        /// </summary>
        [DispId(7)]
        void AddToken([In][MarshalAs(UnmanagedType.Interface)] Interop.BPINTERFACES10Lib.IBPToken token);

        /// <summary>
        /// The name crosses as a BSTR, and the answer comes back from VARIANT_BOOL as a bool.
        /// </summary>
        [DispId(8)]
        bool IsToken([In][MarshalAs(UnmanagedType.BStr)] string name);
    }

    /// <summary>
    /// Because this interface is IDispatch-only, the engine reaches implementers through
    /// IDispatch.Invoke by DispId. A managed sink must keep DispIds 401 to 409 exactly, while
    /// method names and order can change freely.
    /// </summary>
    [Guid("D3355F94-E9F6-4A38-AEC3-F939F5DFA893")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IBPEngineExEvents
    {
        /// <summary>
        /// Error carries a message and a numeric code, whereas Warning sends only the text.
        /// </summary>
        [DispId(401)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Error([MarshalAs(UnmanagedType.BStr)] string bstrMsg, int lErrorNumber);

        [DispId(402)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Warning([MarshalAs(UnmanagedType.BStr)] string bstrMsg);

        /// <summary>
        /// msgType arrives as a plain int, and the values it may take are not defined in this
        /// declaration.
        /// </summary>
        [DispId(403)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Info([MarshalAs(UnmanagedType.BStr)] string bstrMsg, int msgType);

        [DispId(404)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void EngineStarted();

        [DispId(405)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void EngineStopped();

        /// <summary>
        /// The page arrives as an interface pointer, so a handler can work with it directly through
        /// IBPPageEx.
        /// </summary>
        [DispId(406)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void PageCreated(
            [MarshalAs(UnmanagedType.Interface)] Interop.BPINTERFACES10Lib.IBPPageEx punkBPPage);

        [DispId(407)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void DocumentCreated(
            [MarshalAs(UnmanagedType.Interface)] Interop.BPINTERFACES10Lib.IBPDocumentEx punkBPDocument);

        /// <summary>
        /// The context arrives as a VARIANT, so the handler must check its type before using it.
        /// </summary>
        [DispId(408)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnHelp(
            [In] Interop.BPINTERFACES10Lib.DialogExTypeEnum bpDialog,
            [In][MarshalAs(UnmanagedType.Struct)] object varContext);

        /// <summary>
        /// Unlike PageCreated and DocumentCreated, this callback describes the new object with an
        /// XML string instead of an interface pointer.
        /// </summary>
        [DispId(409)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ObjectCreated([MarshalAs(UnmanagedType.BStr)] string objectXml);
    }
}
