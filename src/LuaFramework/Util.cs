using System;
using System.Linq;
using System.Net;
using UnityEngine;

namespace LuaFramework
{
    public static class Util
    {
        /// <summary>
        /// The writable data folder, with a trailing slash; lua/Main.lua is under it.
        /// </summary>
        public static string dataPath
        {
            get { return Application.persistentDataPath + "/"; }
        }

        public static void LogError(string str)
        {
            Debug.LogError(str);
        }

        /// <summary>
        /// An IP literal as it is, else the host's first address by DNS; false where neither works.
        /// </summary>
        public static bool ParseIpFromHost(string host, out IPAddress address)
        {
            if (IPAddress.TryParse(host, out address))
            {
                return true;
            }
            try
            {
                address = Dns.GetHostAddresses(host).FirstOrDefault();
            }
            catch (Exception)
            {
                address = null;
            }
            return address != null;
        }
    }
}
