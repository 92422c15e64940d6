/*
 * Copies a resource embedded in this assembly into a file in the user's isolated storage and
 * returns that file's full path. If a stored file already matches the resource, it is reused
 * instead of being rewritten. A static lock serialises every call and guards a static map from
 * resource name to path. Once a name has a path, later calls return it from the map without
 * touching storage. An empty string means the assembly or the resource was not found.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.IO.IsolatedStorage;
using System.IO;
using System.Security.Cryptography;

namespace ELRARIO.Internal
{
    internal class DLLManager
    {
        private static object dllLocker = new object();
        /// <summary>
        /// Resource name to the full path of its file. Entries are only ever added, so they last
        /// for the life of the process.
        /// </summary>
        private static Dictionary<String, String> dllLoaded = new Dictionary<String, String>();

        /// <summary>
        /// Returns the full file path for resourceName, stored under filename in the assembly's
        /// user store. It only writes the file and does not load it. The lookup at the start runs
        /// under the same lock as the Add calls, so a name is never added twice.
        /// </summary>
        internal static string LoadLibrary(string resourceName, string filename)
        {
            lock (dllLocker)
            {
                string dllTMPLocation;
                if (dllLoaded.TryGetValue(resourceName, out dllTMPLocation))
                    return dllTMPLocation;

                Assembly assm = System.Reflection.Assembly.GetAssembly(typeof(DLLManager));
                if (assm == null)
                    return String.Empty;

                using (Stream s = assm.GetManifestResourceStream(resourceName))
                {
                    if (s == null)
                        return String.Empty;

                    byte[] data = null;
                    string fullPath = String.Empty;

                    IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForAssembly();
                    // An existing file is reused only when it has the same length and the same
                    // SHA-1 hash as the resource.
                    if (userStore.GetFileNames(filename).Length > 0)
                    {
                        IsolatedStorageFileStream iso = new IsolatedStorageFileStream(filename, FileMode.Open, FileAccess.Read, userStore);
                        if (iso.Length == s.Length)
                        {
                            using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
                            {
                                // The resource bytes are kept in data, so the write below reuses
                                // them instead of reading the already consumed stream again.
                                data = new byte[s.Length];
                                s.Read(data, 0, data.Length);
                                string hash = Convert.ToBase64String(sha1.ComputeHash(data));

                                byte[] isoData = new byte[iso.Length];
                                iso.Read(isoData, 0, isoData.Length);
                                string hashIso = Convert.ToBase64String(sha1.ComputeHash(isoData));

                                if (hashIso == hash)
                                {
                                    // The full path comes from the stream's non-public m_FullPath
                                    // field through reflection, so this depends on that field
                                    // being present at run time.
                                    fullPath = iso.GetType().GetField("m_FullPath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(iso).ToString();

                                    iso.Close();
                                    iso.Dispose();
                                    userStore.Close();
                                    userStore.Dispose();

                                    dllLoaded.Add(resourceName, fullPath);
                                    return fullPath;
                                }
                            }
                        }
                        iso.Close();
                        iso.Dispose();
                    }

                    // Reached when there is no file, or when its length or hash differs.
                    // FileMode.Create replaces any old content with the resource bytes.
                    IsolatedStorageFileStream storageStream = new IsolatedStorageFileStream(filename, FileMode.Create, userStore);
                    if (storageStream == null)
                        return String.Empty;

                    // data is still null when no file existed or the lengths differed, because
                    // only the matching-length branch reads the resource.
                    if (data == null)
                    {
                        data = new byte[s.Length];
                        s.Read(data, 0, data.Length);
                    }
                    storageStream.Write(data, 0, data.Length);
                    fullPath = storageStream.GetType().GetField("m_FullPath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(storageStream).ToString();
                    storageStream.Close();
                    storageStream.Dispose();
                    userStore.Close();
                    userStore.Dispose();
                    dllLoaded.Add(resourceName, fullPath);
                    return fullPath;
                }
            }
        }
    }
}
