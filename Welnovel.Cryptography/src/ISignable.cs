/*
 * Exposes the raw bytes of an object that can be signed.
 */
using System;

namespace Welnovel.Cryptography
{
    internal interface ISignable
    {
        byte[] Buffer { get; }
    }
}
