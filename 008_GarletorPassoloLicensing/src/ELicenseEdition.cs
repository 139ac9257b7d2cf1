/*
 * Bit-flag editions: each has its own power-of-two bit, so one value can combine several.
 */
using System;

namespace Garletor.Passolo.Licensing
{
    [Flags]
    public enum ELicenseEdition
    {
        University = 1,
        Professional = 2,
        Team5 = 4,
        Team10 = 8,
        TeamUnlimited = 16,
        Collaboration = 32,
        Essential = 64,
        TranslatorCounted = 128,
    }
}
