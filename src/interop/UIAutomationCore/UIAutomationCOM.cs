/*
 * Declares the UI Automation COM interfaces and the point struct needed to get the root element or
 * the element under a screen point, compare elements, read an element's id, name, class and
 * control type, and walk the raw element tree. Each interface is bound to its native counterpart
 * by the Guid in its attribute. As IUnknown-based interfaces, their calls go to vtable slots in
 * declaration order, so reordering or inserting members changes which native method runs.
 */
namespace interop.UIAutomationCore {
    using System;
    using System.Runtime.InteropServices;

    [Guid("30CBE57D-D9D0-452A-AB13-7AC5AC4825EE"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIAutomation {
        /// <summary>
        /// Returns a COM BOOL: nonzero when both arguments refer to the same UI element.
        /// </summary>
        int CompareElements([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement el1, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement el2);

        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement GetRootElement();

        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement ElementFromPoint([In] tagPOINT pt);

        /// <summary>
        /// The raw view walker visits every element, not only control or content elements.
        /// </summary>
        IUIAutomationTreeWalker RawViewWalker {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Interop type identity comes from the Guid attribute: the COM object is cast to it through
    /// QueryInterface. Other assemblies use these types from GoldenEye.Model.
    /// </summary>
    [Guid("D22108AA-8AC5-49A5-837B-37BBB3D7591E"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIAutomationElement {
        int[] GetRuntimeId();

        int CurrentControlType { get; }

        /// <summary>
        /// BStr marshaling converts the returned BSTR to a managed string and frees the native
        /// copy.
        /// </summary>
        string CurrentName {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string CurrentAutomationId {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string CurrentClassName {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("4042C624-389C-4AFC-A630-9DF854A541FC")]
    public interface IUIAutomationTreeWalker {
        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement GetParentElement([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);

        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement GetFirstChildElement([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);

        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement GetLastChildElement([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);

        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement GetNextSiblingElement([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);
    }

    /// <summary>
    /// The sequential layout of two 32-bit ints matches the native POINT, so ElementFromPoint can
    /// take it by value in screen coordinates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct tagPOINT {
        public int x;
        public int y;
    }
}
