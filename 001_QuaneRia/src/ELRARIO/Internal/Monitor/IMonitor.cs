using System;
using System.Threading;

using QuaneRia.Utils;

namespace ELRARIO.Internal.Monitor
{
    /// <summary>
    /// ELRARIO monitor interface is used to call lock and unlock of ELRARIO
    /// </summary>
    internal interface IMonitor : IDisposable
    {
        /// <summary>
        /// Method which does ELRARIO lock
        /// </summary>
        void Enter();

        /// <summary>
        /// Method which does ELRARIO Unlock
        /// </summary>
        void Exit();

        /// <summary>
        /// Method which does ELRARIO monitorpulse.
        /// </summary>
        void Pulse();

        /// <summary>
        /// Method which makes thread to wait for the specified number of milliseconds.
        /// </summary>
        /// <param name="timeout">The number of milliseconds to wait,
        /// or Timeout.Infinite for an indefinite wait</param>
        void Wait(int timeout);
    }
}
