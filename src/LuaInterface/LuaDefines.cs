/*
 * Declares enums, delegate types and flag constants used when C# talks to the native Lua runtime;
 * enum values cross that boundary as plain integers, so each number must match what the runtime
 * expects.
 */
using System;

namespace LuaInterface
{
    public enum EventOp
    {
        None = 0,
        Add = 1,
        Sub = 2,
    }

    /// <summary>
    /// A C# function callable from Lua receives the raw state pointer and returns how many results
    /// it left on the stack.
    /// </summary>
    public delegate int LuaCSFunction(IntPtr luaState);

    public enum LuaGCOptions
    {
        LUA_GCSTOP = 0,
        LUA_GCRESTART = 1,
        LUA_GCCOLLECT = 2,
        LUA_GCCOUNT = 3,
        LUA_GCCOUNTB = 4,
        LUA_GCSTEP = 5,
        LUA_GCSETPAUSE = 6,
        LUA_GCSETSTEPMUL = 7,
    }

    public delegate void LuaHook(IntPtr L, ref Lua_Debug ar);

    public enum LuaThreadStatus
    {
        LUA_YIELD = 1,
        LUA_ERRRUN = 2,
        LUA_ERRSYNTAX = 3,
        LUA_ERRMEM = 4,
        LUA_ERRERR = 5,
    }

    public enum LuaTypes
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    public enum LuaValueType
    {
        None = 0,
        Vector3 = 1,
        Quaternion = 2,
        Vector2 = 3,
        Color = 4,
        Vector4 = 5,
        Ray = 6,
        Bounds = 7,
        Touch = 8,
        LayerMask = 9,
        RaycastHit = 10,
    }

    public static class ToLuaFlags
    {
        /// <summary>
        /// Powers of two, so they can be combined and tested as bits.
        /// </summary>
        public const int INDEX_ERROR = 1;
        public const int USE_INT64 = 2;
    }
}
