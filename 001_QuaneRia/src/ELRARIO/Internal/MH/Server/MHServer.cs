/*
 * Disposable server contract offering only Start and Stop calls.
 */
using System;

namespace ELRARIO.Internal.MH.Server
{
    internal interface MHServer : IDisposable
    {
        void Start();
        void Stop();
    }
}
