/*
 * Holds a host's name, IP and port, fixed at construction.
 */
using System;

namespace QuaneRia.MD2
{
    class AuthorityHostData
    {
        readonly string name;
        readonly string ip;
        readonly int port;

        /// <summary>
        /// Name is upper-cased with the current culture, so a null Name throws
        /// NullReferenceException; IP and Port are stored unchecked.
        /// </summary>
        internal AuthorityHostData(string Name, string IP, int Port)
        {
            this.name = Name.ToUpper();
            this.ip = IP;
            this.port = Port;
        }

        public string Name
        {
            get { return name; }
        }

        public string IP
        {
            get { return ip; }
        }

        public int Port
        {
            get { return port; }
        }
    }
}
