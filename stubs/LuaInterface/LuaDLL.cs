// Stand-in for tolua#'s LuaDLL (the native Lua API): each call hands on to KeraLua (Lua 5.4).
using System;
using KeraLua;

namespace LuaInterface
{
    public static class LuaDLL
    {
        public static double lua_tonumber(IntPtr L, int idx) { return Lua.FromIntPtr(L).ToNumber(idx); }
        public static string lua_tostring(IntPtr L, int idx) { return Lua.FromIntPtr(L).ToString(idx, false); }
        public static int lua_gettop(IntPtr L) { return Lua.FromIntPtr(L).GetTop(); }
        public static void lua_getglobal(IntPtr L, string name) { Lua.FromIntPtr(L).GetGlobal(name); }
        public static void lua_pushvalue(IntPtr L, int idx) { Lua.FromIntPtr(L).PushCopy(idx); }
        public static void lua_rawset(IntPtr L, int idx) { Lua.FromIntPtr(L).RawSet(idx); }
        public static LuaTypes lua_type(IntPtr L, int idx) { return (LuaTypes)Lua.FromIntPtr(L).Type(idx); }
        public static void lua_rawgeti(IntPtr L, int idx, int n) { Lua.FromIntPtr(L).RawGetInteger(idx, n); }
        public static int lua_isstring(IntPtr L, int idx) { return Lua.FromIntPtr(L).IsString(idx) ? 1 : 0; }
        public static void lua_pop(IntPtr L, int n) { Lua.FromIntPtr(L).Pop(n); }

        // The checks throw LuaException in C#: a Lua error raised inside a C# callback would unwind
        // through managed frames and end the process.
        public static bool luaL_checkboolean(IntPtr L, int idx)
        {
            Check(L, idx, LuaTypes.LUA_TBOOLEAN);
            return Lua.FromIntPtr(L).ToBoolean(idx);
        }

        public static long luaL_checkinteger(IntPtr L, int idx)
        {
            Check(L, idx, LuaTypes.LUA_TNUMBER);
            return (long)Lua.FromIntPtr(L).ToNumber(idx);
        }

        public static double luaL_checknumber(IntPtr L, int idx)
        {
            Check(L, idx, LuaTypes.LUA_TNUMBER);
            return Lua.FromIntPtr(L).ToNumber(idx);
        }

        /// <summary>
        /// Only an exact type match passes this check, so a numeric string such as "3" is rejected
        /// by luaL_checknumber and luaL_checkinteger here, while Lua's own luaL_checknumber and
        /// luaL_checkinteger accept it.
        /// </summary>
        internal static void Check(IntPtr L, int idx, LuaTypes expected)
        {
            LuaTypes type = lua_type(L, idx);
            if (type != expected)
            {
                throw new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", idx, expected, type));
            }
        }
    }
}
