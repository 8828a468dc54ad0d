using UnityEngine;

namespace LuaFramework
{
    public class ResourceManager
    {
        /// <summary>
        /// Loads assetname from the abname folder of Resources.
        /// </summary>
        public static T LoadAsset<T>(string abname, string assetname) where T : Object
        {
            return Resources.Load<T>(abname + "/" + assetname);
        }
    }
}
