/*
 * Holds registry root-key handles for the local-machine and current-user hives.
 */
using System;

namespace BelviVel.Components
{
    internal static class RegHive
    {
        public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
        public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
    }
}
