/*
 * Declares COM interop types for Windows' default-app registration, its advanced association UI
 * and app activation. A coclass is created with new and cast to its interface, whose methods then
 * call into the shell.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WpfExpander
{
    // Windows' shell association and activation types that FileAssociation calls, as shobjidl.h
    // declares them. Each interface lists its methods in Windows' order up to the last one called.

    public enum AssociationType
    {
        /// <summary>
        /// These values reach native code as plain integers, so each must keep the number Windows
        /// gives it.
        /// </summary>
        AT_FILEEXTENSION = 0,
        AT_URLPROTOCOL = 1,
        AT_STARTMENUCLIENT = 2,
        AT_MIMETYPE = 3
    }

    public enum AssociationLevel
    {
        AL_MACHINE = 0,
        AL_EFFECTIVE = 1,
        AL_USER = 2
    }

    /// <summary>
    /// Flags, so options can be combined with |; None asks for none of them.
    /// </summary>
    [Flags]
    public enum ActivateOptions
    {
        None = 0,
        DesignMode = 0x1,
        NoErrorUI = 0x2,
        NoSplashScreen = 0x4
    }

    /// <summary>
    /// InterfaceIsIUnknown puts these methods straight after IUnknown's three, so their order
    /// decides which native slot each call reaches.
    /// </summary>
    [ComImport, Guid("1f76a169-f994-40ac-8fc8-0959e8874710"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IApplicationAssociationRegistrationUI
    {
        void LaunchAdvancedAssociationUI([MarshalAs(UnmanagedType.LPWStr)] string pszAppRegistryName);
    }

    [ComImport, Guid("1968106d-f3b5-44cf-890e-116fcb9ecef1")]
    public class ApplicationAssociationRegistrationUI
    {
    }

    [ComImport, Guid("4e530b0a-e611-4c77-a3ac-9031d022281b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IApplicationAssociationRegistration
    {
        /// <summary>
        /// A failing HRESULT surfaces as a COMException, and the marshaller turns the returned
        /// native string into a managed one.
        /// </summary>
        [return: MarshalAs(UnmanagedType.LPWStr)]
        string QueryCurrentDefault([MarshalAs(UnmanagedType.LPWStr)] string pszQuery, AssociationType atQueryType,
            AssociationLevel alQueryLevel);

        [return: MarshalAs(UnmanagedType.Bool)]
        bool QueryAppIsDefault([MarshalAs(UnmanagedType.LPWStr)] string pszQuery, AssociationType atQueryType,
            AssociationLevel alQueryLevel, [MarshalAs(UnmanagedType.LPWStr)] string pszAppRegistryName);
    }

    [ComImport, Guid("591209c7-767b-42b2-9fba-44ee4615f2c7")]
    public class ApplicationAssociationRegistration
    {
    }

    [ComImport, Guid("2e941141-7f97-4756-ba1d-9decde894a3d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IApplicationActivationManager
    {
        void ActivateApplication([MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            [MarshalAs(UnmanagedType.LPWStr)] string arguments, ActivateOptions options, out uint processId);
    }

    /// <summary>
    /// Creating this class with new makes the COM object named by its GUID. The extern method has
    /// no managed body; the runtime forwards each call to that object.
    /// </summary>
    [ComImport, Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C")]
    public class ApplicationActivationManager : IApplicationActivationManager
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern void ActivateApplication([MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            [MarshalAs(UnmanagedType.LPWStr)] string arguments, ActivateOptions options, out uint processId);
    }
}
