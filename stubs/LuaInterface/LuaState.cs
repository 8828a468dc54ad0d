// Stand-in for tolua#'s LuaState, LuaFunction, LuaByteBuffer, LuaException and Lua_Debug: class
// tables, modules and calls, handing the work on to KeraLua (Lua 5.4).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public class LuaState
    {
        private class ClassInfo
        {
            public Type baseType;
            public int table;
            public readonly Dictionary<string, CSFunction> getters = new Dictionary<string, CSFunction>();
            public readonly Dictionary<string, CSFunction> setters = new Dictionary<string, CSFunction>();
        }

        internal static LuaState main;
        private readonly Lua L;
        private readonly List<KeraLua.LuaFunction> delegates = new List<KeraLua.LuaFunction>();
        private readonly Dictionary<Type, ClassInfo> classes = new Dictionary<Type, ClassInfo>();
        private readonly Stack<int> modules = new Stack<int>();
        private readonly KeraLua.LuaFunction gc;
        private ClassInfo current;

        public LuaState()
        {
            L = new Lua();
            L.Encoding = Encoding.UTF8;
            main = this;
            L.Register("print", Keep(l =>
            {
                Debug.Log(string.Join("\t", Enumerable.Range(1, l.GetTop()).Select(i => l.ToString(i, true))));
                return 0;
            }));
            gc = Keep(l =>
            {
                if (l.Type(1) == LuaType.UserData && l.RawLen(1) == 4) ToLua.objects.Remove(Marshal.ReadInt32(l.ToUserData(1)));
                return 0;
            });
            Class(typeof(object), null);
        }

        /// <summary>
        /// The name is handed to KeraLua's LoadFile as a path, as it is, with no extension added.
        /// tolua#'s DoFile instead reads the file through its LuaFileUtils search paths.
        /// </summary>
        public void DoFile(string fileName)
        {
            if (L.LoadFile(fileName) != LuaStatus.OK || L.PCall(0, 0, 0) != LuaStatus.OK)
            {
                string error = L.ToString(-1, false);
                L.Pop(1);
                throw new LuaException(error);
            }
        }

        /// <summary>The function at a dotted path from the globals, or null.</summary>
        public LuaFunction GetFunction(string name)
        {
            int top = L.GetTop();
            L.PushGlobalTable();
            foreach (string part in name.Split('.'))
            {
                if (L.Type(-1) != LuaType.Table) break;
                L.GetField(-1, part);
                L.Remove(-2);
            }
            LuaFunction func = L.Type(-1) == LuaType.Function ? new LuaFunction(L, -1) : null;
            L.SetTop(top);
            return func;
        }

        /// <summary>null opens the globals; a name opens, or makes, that table in the current module.</summary>
        public void BeginModule(string name)
        {
            if (name == null)
            {
                L.PushGlobalTable();
            }
            else
            {
                L.RawGetInteger(LuaRegistry.Index, modules.Peek());
                if (L.GetField(-1, name) != LuaType.Table)
                {
                    L.Pop(1);
                    L.NewTable();
                    L.PushCopy(-1);
                    L.SetField(-3, name);
                }
                L.Remove(-2);
            }
            modules.Push(L.Ref(LuaRegistry.Index));
        }

        public void EndModule()
        {
            L.Unref(LuaRegistry.Index, modules.Pop());
        }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            current = Class(t, baseType);
            L.RawGetInteger(LuaRegistry.Index, modules.Peek());
            L.RawGetInteger(LuaRegistry.Index, current.table);
            L.SetField(-2, name ?? t.Name);
            L.Pop(1);
        }

        public void EndClass()
        {
            current = null;
        }

        public void RegFunction(string name, CSFunction func)
        {
            L.RawGetInteger(LuaRegistry.Index, current.table);
            L.PushString(name);
            L.PushCFunction(Keep(l =>
            {
                func(l.Handle);
                return TryCatch.ret;
            }));
            L.RawSet(-3);
            L.Pop(1);
        }

        public void RegVar(string name, CSFunction getter, CSFunction setter)
        {
            if (getter != null) current.getters[name] = getter;
            if (setter != null) current.setters[name] = setter;
        }

        internal void PushClass(Lua l, Type type)
        {
            l.RawGetInteger(LuaRegistry.Index, ClassOf(type).table);
        }

        /// <summary>The class of the nearest registered type up the base chain.</summary>
        private ClassInfo ClassOf(Type type)
        {
            ClassInfo info = null;
            for (; type != null && !classes.TryGetValue(type, out info); type = type.BaseType)
            {
            }
            return info;
        }

        /// <summary>One class table per type, its own metatable, made on first use.</summary>
        private ClassInfo Class(Type t, Type baseType)
        {
            ClassInfo info;
            if (classes.TryGetValue(t, out info)) return info;
            info = classes[t] = new ClassInfo { baseType = baseType };
            L.NewTable();
            L.PushCopy(-1);
            L.SetMetaTable(-2);
            L.PushCFunction(Keep(l => Index(l, info)));
            L.SetField(-2, "__index");
            L.PushCFunction(Keep(l => NewIndex(l, info)));
            L.SetField(-2, "__newindex");
            L.PushCFunction(gc);
            L.SetField(-2, "__gc");
            info.table = L.Ref(LuaRegistry.Index);
            return info;
        }

        /// <summary>Where the lookup starts: a userdata's own runtime type, else the class itself.</summary>
        private ClassInfo Start(Lua l, ClassInfo info)
        {
            object self = ToLua.ToObject(l.Handle, 1);
            return self == null ? info : ClassOf(self.GetType());
        }

        private ClassInfo Parent(ClassInfo info)
        {
            return info.baseType == null ? null : ClassOf(info.baseType);
        }

        /// <summary>A raw key of the class table, then the key's getter, then the base class.</summary>
        private int Index(Lua l, ClassInfo info)
        {
            string key = l.Type(2) == LuaType.String ? l.ToString(2, false) : null;
            CSFunction getter;
            for (ClassInfo c = Start(l, info); c != null; c = Parent(c))
            {
                l.RawGetInteger(LuaRegistry.Index, c.table);
                l.PushCopy(2);
                if (l.RawGet(-2) != LuaType.Nil) return 1;
                l.Pop(2);
                if (key != null && c.getters.TryGetValue(key, out getter))
                {
                    l.SetTop(1);
                    getter(l.Handle);
                    return TryCatch.ret;
                }
            }
            return 0;
        }

        private int NewIndex(Lua l, ClassInfo info)
        {
            string key = l.Type(2) == LuaType.String ? l.ToString(2, false) : null;
            CSFunction setter;
            for (ClassInfo c = Start(l, info); c != null; c = Parent(c))
            {
                if (key != null && c.setters.TryGetValue(key, out setter))
                {
                    l.Remove(2);
                    setter(l.Handle);
                    return 0;
                }
            }
            if (l.Type(1) == LuaType.Table) l.RawSet(1);
            else Debug.LogError("no field or property to set: " + key);
            return 0;
        }

        /// <summary>Keeps the delegate handed to KeraLua alive; an exception stops here, logged.</summary>
        private KeraLua.LuaFunction Keep(Func<Lua, int> body)
        {
            KeraLua.LuaFunction func = ptr =>
            {
                try
                {
                    return body(Lua.FromIntPtr(ptr));
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    return 0;
                }
            };
            delegates.Add(func);
            return func;
        }
    }

    public class LuaFunction
    {
        private readonly Lua state;
        internal readonly int reference;

        internal LuaFunction(Lua l, int idx)
        {
            state = l.MainThread;
            l.PushCopy(idx);
            reference = l.Ref(LuaRegistry.Index);
        }

        /// <summary>A protected call; a Lua error becomes LuaException.</summary>
        public void Call(params object[] args)
        {
            args = args ?? new object[0];
            int top = state.GetTop();
            state.RawGetInteger(LuaRegistry.Index, reference);
            foreach (object arg in args)
            {
                ToLua.Push(state.Handle, arg);
            }
            LuaStatus status = state.PCall(args.Length, 0, 0);
            string error = status == LuaStatus.OK ? null : state.ToString(-1, false);
            state.SetTop(top);
            if (error != null) throw new LuaException(error);
        }
    }

    public class LuaByteBuffer
    {
        public byte[] buffer;

        public LuaByteBuffer(byte[] buf)
        {
            buffer = buf;
        }
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// This struct has no fields here, while tolua#'s Lua_Debug mirrors Lua's lua_Debug record with
    /// fields such as source and currentline.
    /// </summary>
    public struct Lua_Debug
    {
    }
}
