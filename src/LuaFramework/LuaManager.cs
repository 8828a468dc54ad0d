using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// The Lua start: makes the state, registers the C# binding, runs lua/Main.lua and its Main(),
    /// then pumps the message queue each frame.
    /// </summary>
    public class LuaManager : MonoBehaviour
    {
        private static LuaState lua;

        void Awake()
        {
            lua = new LuaState();
            ManualWrap.Register(lua);
            lua.DoFile(Util.dataPath + "lua/Main.lua");
            LuaFunction main = lua.GetFunction("Main");
            if (main != null)
            {
                main.Call();
            }
        }

        void Update()
        {
            MessageCenter.DealMessage();
        }

        public static LuaFunction GetFunction(string name)
        {
            return lua.GetFunction(name);
        }
    }
}
