/*
 * Disposable client contract offering only Start and Stop calls.
 */
using System;

namespace ELRARIO.Internal.MH.Client
{
    internal interface MHClient : IDisposable
    {
        void Start();
        void Stop();
    }
}
