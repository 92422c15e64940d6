/*
 * Fetches a status page over HTTP and parses it, line by line, into the caller's IP, a kick-off
 * flag, a single-connection-per-IP flag, an optional application id delimiter and a list of host
 * entries, which the object then enumerates. The static RequestStatus methods build the URL, and
 * the private constructor does all the network and parsing work in one step, leaving a read-only
 * object. Each section is found by scanning forward for a marker line, so the markers must appear
 * in the order the constructor reads them. A marker the page lacks makes the reader run to the
 * end, and every later section keeps its default. IsConnectedByName and IsConnectedByIP search the
 * parsed entries without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;

using System.Net;
using System.IO;

namespace QuaneRia.MD2
{
    /** 
     * Authority Status
     */
    class AuthorityStatus: System.Collections.IEnumerable
	{
        /// <summary>
        /// Filled only by the constructor, from the lines between the "Current connections" and
        /// "Current services" markers.
        /// </summary>
        private List<AuthorityHostData> hostList = new List<AuthorityHostData>();
        private bool kickOff = false;
        /// <summary>
        /// Kept when the page has no "Your IP:" marker or no line after it.
        /// </summary>
        private string myIP = "127.0.0.1";
        private bool singleConnectionPerIP = false;
        /// <summary>
        /// Stays null unless the page contains an ApplicationIdDelimiter section.
        /// </summary>
        private string applicationIdDelimiter = null;

        public static string getHostFromURL(string uriText)
        {
            Uri uri = new Uri(uriText);
            string s = uri.Host;
            return s == null ? "127.0.0.1" : s;
        }
            
		public static string getMachineIdFromURL(string uriText)
        {
			Uri uri = new Uri(uriText);
			NameValueCollection qscoll = System.Web.HttpUtility.ParseQueryString(uri.Query);

			string s= qscoll["machineId"];
			if (s==null)
			{
				try
				{
					s= Dns.GetHostName();
				}
				catch(Exception)
				{
				}
				if (s==null)
				{
					return "NA";
				}
			}

            return s.ToUpper();
        }

        public static AuthorityStatus RequestStatus(string server, string status, int port, WebProxy proxy)
        {
			return new AuthorityStatus(@"http://"+server+":"+port+"/"+status+@"/", proxy);
        }

        public static AuthorityStatus RequestStatus(string server, string status, int port)
        {
			return new AuthorityStatus(@"http://" + server + ":" + port + "/" + status + @"/", null);
        }

        /// <summary>
        /// Both sides are upper-cased before comparing. Any exception during the scan, such as a
        /// null Name, yields false.
        /// </summary>
        public bool IsConnectedByName(string Name)
        {
            try
            {
                foreach (AuthorityHostData entry in hostList)
                {
                    if (entry.Name.ToUpper().CompareTo(Name.ToUpper()) == 0)
                    {
                        return true;
                    }
                }
            }
			catch(Exception)
            {
            }
            return false;
        }

		public string ApplicationIdDelimiter
		{
			get
			{
				return applicationIdDelimiter;
			}
	    }

        public string MyIP
        {
            get
            {
                return myIP;
            }
        }

        public bool KickOff
        {
            get
            {
                return kickOff;
            }
        }

        public bool SingleConnectionPerIP
        {
            get
            {
                return singleConnectionPerIP;
            }
        }

        public bool IsConnectedByIP(String IP)
        {
            try
            {
                foreach (AuthorityHostData entry in hostList)
                {
                    if (entry.IP.ToUpper().CompareTo(IP.ToUpper()) == 0)
                    {
                        return true;
                    }
                }
            }
			catch(Exception)
            {
            }
            return false;
        }


        private AuthorityStatus(String url, WebProxy proxy)
        {
            HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            if (proxy != null)
            {
                webRequest.Proxy = proxy;
            }
            WebResponse webResponse = webRequest.GetResponse();

            Stream stream = webResponse.GetResponseStream();
            TextReader reader = new StreamReader(stream);

            String line = null;

            // Skips ahead to the marker, because the IP value sits on the line after it.
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().CompareTo("<HR>Your IP:") == 0)
                {
                    break;
                }
            }

            if ((line = reader.ReadLine()) != null)
            {
                try
                {
                    myIP = line;
                }
                catch (Exception)
                {
                }
            }
            // If a delimiter section comes first, the kick-off marker is expected without its
            // "<HR>" prefix.
            string kickOffID = "<HR>KickOff:";
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().CompareTo("<HR>ApplicationIdDelimiter:") == 0)
                {
                    // Reading the delimiter value consumes a line. That value line is then tested
                    // against kickOffID before the loop reads again.
                    line = reader.ReadLine();
                    if (line != null)
                    {
                        applicationIdDelimiter = line;
                        kickOffID = "KickOff:";
                    }
                    else
                        continue;
                };
                if (line.Trim().CompareTo(kickOffID) == 0)
                {
                    break;
                }
            }

            if ((line = reader.ReadLine()) != null)
            {
                try
                {
                    // Convert.ToBoolean accepts "True" or "false" in any case. Text that cannot be
                    // parsed leaves kickOff false.
                    kickOff = Convert.ToBoolean(line);
                }
                catch (Exception)
                {
                }
                // The SingleConnectionPerIP section is searched for only when kick-off is true.
                // Otherwise that flag stays false.
                if (kickOff == true)
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().CompareTo("SingleConnectionPerIP:") == 0)
                        {
                            break;
                        }
                    }

                    if ((line = reader.ReadLine()) != null)
                    {
                        try
                        {
                            singleConnectionPerIP = Convert.ToBoolean(line);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().CompareTo("<HR>Current connections<HR>") == 0)
                {
                    break;
                }
            }

            // Each line up to the services marker is parsed as one entry. "[svc]/host1:9000 x"
            // gives service "svc", host "host1" and port 9000, and a host without ":" gets port 0.
            // A malformed line throws inside the try and is skipped.
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().CompareTo("<HR>Current services<HR>") == 0)
                {
                    break;
                }
                try
                {
                    String srv_line = line.Trim();
                    String service = srv_line.Split(new char[] { ']' })[0].Substring(1);
                    srv_line = line.Trim();
                    srv_line = srv_line.Split(new char[] { ']' })[1];
                    if (srv_line.StartsWith("/"))
                    {
                        srv_line = srv_line.Substring(1);
                    }
                    srv_line = srv_line.Split(new char[] { ' ' })[0];
                    String[] packetHost = srv_line.Split(new char[] { ':' });
                    String hostName = packetHost[0];
                    int hostPort = 0;
                    if (packetHost.Length > 1)
                    {
                        hostPort = Convert.ToInt32(packetHost[1]);
                    }

                    AuthorityHostData aentry = new AuthorityHostData(service, hostName, hostPort);
                    hostList.Add(aentry);
                }
                catch (Exception)
                {
                }
            }
            // The page is read; the reader, its stream and the response's connection are released.
            reader.Close();
            webResponse.Close();
        }
		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return hostList.GetEnumerator();
		}

		#endregion
	}
}
