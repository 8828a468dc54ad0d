// Stand-in for tolua#'s ToLua: moves values between C# and the Lua stack, on KeraLua.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public static class ToLua
    {
        /// <summary>The C# objects that Lua userdata hold, by the id written in the userdata.</summary>
        internal static readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        private static int nextId;

        public static void Push(IntPtr L, object obj)
        {
            Lua l = Lua.FromIntPtr(L);
            IConvertible number = obj as IConvertible;
            // Vector2 and Color become plain tables of numbers with no metatable, so the methods
            // and operators that tolua#'s Lua Vector2 and Color classes give such values are
            // missing here.
            if (obj == null) l.PushNil();
            else if (obj is bool) l.PushBoolean((bool)obj);
            else if (obj is string) l.PushString((string)obj);
            else if (number != null && number.GetTypeCode() >= TypeCode.SByte && number.GetTypeCode() <= TypeCode.UInt64) l.PushInteger(Convert.ToInt64(obj));
            else if (number != null && number.GetTypeCode() >= TypeCode.Single && number.GetTypeCode() <= TypeCode.Decimal) l.PushNumber(Convert.ToDouble(obj));
            else if (obj is byte[]) l.PushBuffer((byte[])obj);
            else if (obj is LuaByteBuffer) l.PushBuffer(((LuaByteBuffer)obj).buffer);
            else if (obj is LuaFunction) l.RawGetInteger(LuaRegistry.Index, ((LuaFunction)obj).reference);
            else if (obj is Vector2) Table(l, "x", ((Vector2)obj).x, "y", ((Vector2)obj).y);
            else if (obj is Color)
            {
                Color c = (Color)obj;
                Table(l, "r", c.r, "g", c.g, "b", c.b, "a", c.a);
            }
            else
            {
                // Each push takes a new id and makes a new userdata, so one object pushed twice
                // gives two userdata that Lua's == tells apart. tolua#'s ObjectTranslator instead
                // reuses one userdata per object.
                int id = ++nextId;
                objects[id] = obj;
                Marshal.WriteInt32(l.NewUserData(4), id);
                LuaState.main.PushClass(l, obj.GetType());
                l.SetMetaTable(-2);
            }
        }

        private static void Table(Lua l, params object[] fields)
        {
            l.NewTable();
            for (int i = 0; i < fields.Length; i += 2)
            {
                l.PushNumber(Convert.ToDouble(fields[i + 1]));
                l.SetField(-2, (string)fields[i]);
            }
        }

        public static object ToObject(IntPtr L, int idx)
        {
            Lua l = Lua.FromIntPtr(L);
            object obj = null;
            if (l.Type(idx) == LuaType.UserData && l.RawLen(idx) == 4)
            {
                objects.TryGetValue(Marshal.ReadInt32(l.ToUserData(idx)), out obj);
            }
            return obj;
        }

        public static object ToVarObject(IntPtr L, int idx)
        {
            Lua l = Lua.FromIntPtr(L);
            switch (l.Type(idx))
            {
                case LuaType.Boolean: return l.ToBoolean(idx);
                case LuaType.Number: return l.ToNumber(idx);
                case LuaType.String: return l.ToString(idx, false);
                case LuaType.Function: return new LuaFunction(l, idx);
                case LuaType.UserData: return ToObject(L, idx);
                // A table gives null here, where tolua#'s ToVarObject returns a LuaTable for it.
                default: return null;
            }
        }

        public static string ToString(IntPtr L, int idx)
        {
            Lua l = Lua.FromIntPtr(L);
            return l.IsString(idx) ? l.ToString(idx, false) : null;
        }

        public static string CheckString(IntPtr L, int idx)
        {
            if (LuaDLL.lua_type(L, idx) == LuaTypes.LUA_TNIL) return null;
            if (LuaDLL.lua_isstring(L, idx) == 0) LuaDLL.Check(L, idx, LuaTypes.LUA_TSTRING);
            return LuaDLL.lua_tostring(L, idx);
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int idx)
        {
            if (LuaDLL.lua_type(L, idx) == LuaTypes.LUA_TNIL) return null;
            LuaDLL.Check(L, idx, LuaTypes.LUA_TFUNCTION);
            return new LuaFunction(Lua.FromIntPtr(L), idx);
        }

        public static object CheckObject(IntPtr L, int idx, Type type)
        {
            object obj = ToObject(L, idx);
            if (obj == null ? LuaDLL.lua_type(L, idx) != LuaTypes.LUA_TNIL : !type.IsInstanceOfType(obj))
            {
                throw new LuaException(string.Format("bad argument #{0} ({1} expected)", idx, type));
            }
            return obj;
        }

        public static byte[] CheckByteBuffer(IntPtr L, int idx)
        {
            return CheckString(L, idx) == null ? null : Lua.FromIntPtr(L).ToBuffer(idx, false);
        }

        public static char[] CheckCharBuffer(IntPtr L, int idx)
        {
            string s = CheckString(L, idx);
            return s == null ? null : s.ToCharArray();
        }

        public static string[] CheckStringArray(IntPtr L, int idx)
        {
            return CheckObjectArray<string>(L, idx);
        }

        public static T[] CheckObjectArray<T>(IntPtr L, int idx)
        {
            Lua l = Lua.FromIntPtr(L);
            idx = l.AbsIndex(idx);
            LuaDLL.Check(L, idx, LuaTypes.LUA_TTABLE);
            var array = new T[l.RawLen(idx)];
            for (int i = 0; i < array.Length; i++)
            {
                l.RawGetInteger(idx, i + 1);
                object value = ToVarObject(L, -1);
                l.Pop(1);
                array[i] = value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
            }
            return array;
        }

        public static Vector2 ToVector2(IntPtr L, int idx)
        {
            return new Vector2(Field(L, idx, "x"), Field(L, idx, "y"));
        }

        public static Color ToColor(IntPtr L, int idx)
        {
            return new Color(Field(L, idx, "r"), Field(L, idx, "g"), Field(L, idx, "b"), Field(L, idx, "a"));
        }

        private static float Field(IntPtr L, int idx, string name)
        {
            Lua l = Lua.FromIntPtr(L);
            LuaDLL.Check(L, idx, LuaTypes.LUA_TTABLE);
            l.GetField(l.AbsIndex(idx), name);
            float value = (float)l.ToNumber(-1);
            l.Pop(1);
            return value;
        }
    }
}
