/*
 * Defines single-bit flags describing a Windows Forms token, and the base types a form resource
 * can resolve to.
 */
namespace DnDotNet.WFControlModel {
    using System;

    [Flags]
    public enum TokenFlags {
        HasText                     = 4096,
        HasSize                     = 8192,
        HasPosition                 = 16384,
        IsResourceToken             = 65536,
        IsControlToken              = 131072,
        IsSimpleInitData            = 262144,
        IsComplexInitData           = 524288,
        AddedByAddRange             = 1048576,
        /// <summary>
        /// IsCreatable and IsControlType combine several bits, so HasFlag or an equality test with
        /// them needs every bit, while a nonzero AND test needs only one.
        /// </summary>
        IsCreatable                 = IsControlToken | IsResourceToken | IsSimpleInitData | IsComplexInitData,
        IsControlType               = IsControlToken | IsResourceToken,
        IsWinForm                   = 16777216,
        UnresolvedBaseForm          = 33554432,
        IsIncompleteAutoScaleMode   = 67108864
    }

    public enum WinFormBaseType {
        None,
        Object,
        Control,
        Component,
        UserControl,
        Form,
        Panel
    }
}
