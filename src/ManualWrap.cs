/*
 * Exposes C# to Lua through a LuaState. Register installs hand-written Transform and Component
 * members under the UnityEngine module, plus a global Cs table whose __index builds a
 * reflection-based wrapper the first time a type name is looked up. Every binding is a
 * ManualFunction lambda wrapped by TryCatch, and all helpers read and push through the static
 * TryCatch.L. The reflected wrappers resolve types with GetType, convert Lua arguments with
 * LuaToParams and call members through Type.InvokeMember. Register must run before any Cs lookup,
 * because every registration helper writes into the state it stores.
 */
using LuaFramework;
using LuaInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Converts the value on top of the Lua stack into a C# object; LuaToParams pushes the value before
/// calling one of these.
/// </summary>
public delegate object LuaToParamFunc(IntPtr L);
/// <summary>
/// The lambdas here work through the static TryCatch.L; the TryCatchInfo supplies the member name,
/// type and target only for reflected members.
/// </summary>
public delegate void ManualFunction(TryCatchInfo T);
public class ManualWrap
{
    /// <summary>
    /// The generic ToLua.CheckObjectArray, found by reflection on the first use of the "[]"
    /// converter and reused after that.
    /// </summary>
    private static MethodInfo CheckObjectArray;
    /// <summary>
    /// Converters for the {typeName, value} tables that LuaToParams accepts, keyed by type name.
    /// Numeric entries read a Lua number and cast it, so {"int", 5} becomes a boxed int 5, which
    /// lets InvokeMember match an int parameter instead of a double.
    /// </summary>
    private static Dictionary<string, LuaToParamFunc> paramMap = new Dictionary<string, LuaToParamFunc>()
    {
        {"int",         (IntPtr L) => (int)LuaDLL.lua_tonumber(L, -1) },
        {"uint",        (IntPtr L) => (uint)LuaDLL.lua_tonumber(L, -1) },
        {"double",      (IntPtr L) => LuaDLL.lua_tonumber(L, -1) },
        {"float",       (IntPtr L) => (float)LuaDLL.lua_tonumber(L, -1) },
        {"short",       (IntPtr L) => (short)LuaDLL.lua_tonumber(L, -1) },
        {"ushort",      (IntPtr L) => (ushort)LuaDLL.lua_tonumber(L, -1) },
        {"long",        (IntPtr L) => (long)LuaDLL.lua_tonumber(L, -1) },
        {"ulong",       (IntPtr L) => (ulong)LuaDLL.lua_tonumber(L, -1) },
        {"byte",        (IntPtr L) => (byte)LuaDLL.lua_tonumber(L, -1) },
        {"byteBuffer",  (IntPtr L) => ToLua.CheckByteBuffer(L, -1) },
        {"charBuffer",  (IntPtr L) => ToLua.CheckCharBuffer(L, -1) },
        {"stringArray", (IntPtr L) => ToLua.CheckStringArray(L, -1) },
        {"LuaByteBuffer",(IntPtr L) => new LuaByteBuffer(ToLua.CheckByteBuffer(L, -1)) },
        {"[]",          (IntPtr L) =>
            {
                if (CheckObjectArray == null)
                {
                    BindingFlags flag = BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly | BindingFlags.Public;
                    MethodInfo[] methods = typeof(ToLua).GetMethods(flag);
                    foreach (var mi in methods)
                        if (mi.IsGenericMethod && mi.Name == "CheckObjectArray")
                        {
                            CheckObjectArray = mi;
                            break;
                        }
                }
                // Position -2 still holds the type string pushed by LuaToParams, such as
                // "UnityEngine.Vector3[]". Removing the last two characters leaves
                // "UnityEngine.Vector3", which GetType resolves and closes the generic method
                // over.
                string type = LuaDLL.lua_tostring(L, -2);
                type = type.Remove(type.Length - 2);
                var m = CheckObjectArray.MakeGenericMethod(GetType(type));
                // Static call that reads the value table at the top of the stack into a typed
                // array.
                return m.Invoke(null, new object[] { L, -1 });
            }
        },
    };
    /// <summary>
    /// Assemblies referenced by the executing assembly, loaded by GetType on a miss while this list
    /// is empty.
    /// </summary>
    private static List<Assembly> list = new List<Assembly>();
    /// <summary>
    /// Type-name cache for GetType. Names that fail to resolve are stored with a null type, so they
    /// are not searched again.
    /// </summary>
    private static Dictionary<string, Type> map = new Dictionary<string, Type>();
    private static LuaState lua;

    #region func
    /// <summary>
    /// Pushes one result and sets TryCatch.ret to 1 to match the single value pushed.
    /// </summary>
    public static void Out(object obj)
    {
        ToLua.Push(TryCatch.L, obj);
        TryCatch.ret = 1;
    }
    /// <summary>
    /// Reads the target at position 1 as T. When the direct cast throws, the object is treated as a
    /// Component and T is fetched from its GameObject, so Self&lt;Graphic&gt;() on an Image's
    /// transform returns the Image. A null object casts to null without reaching the fallback.
    /// </summary>
    public static T Self<T>()
    {
        object obj = Vobject();
        T t = default(T);
        try
        {
            t = (T)obj;
        }
        catch (Exception)
        {
            Component c = (Component)obj;
            t = c.GetComponent<T>();
        }
        return t;
    }
    public static object Vobject(int pos = 1)
    {
        return ToLua.ToObject(TryCatch.L, pos);
    }
    /// <summary>
    /// The V* readers take Lua stack positions, and negative positions count from the top, so -1 is
    /// the last argument.
    /// </summary>
    public static string Vstring(int pos)
    {
        return ToLua.CheckString(TryCatch.L, pos);
    }
    public static bool Vbool(int pos)
    {
        return LuaDLL.luaL_checkboolean(TryCatch.L, pos);
    }
    public static int Vint(int pos)
    {
        return (int)LuaDLL.luaL_checkinteger(TryCatch.L, pos);
    }
    public static float Vfloat(int pos)
    {
        return (float)LuaDLL.luaL_checknumber(TryCatch.L, pos);
    }
    public static LuaFunction Vfunction(int pos)
    {
        return ToLua.CheckLuaFunction(TryCatch.L, pos);
    }
    /// <summary>
    /// Number of values on the stack, which for a call is the argument count including self.
    /// </summary>
    public static int ArgsCount()
    {
        return LuaDLL.lua_gettop(TryCatch.L);
    }
    /// <summary>
    /// Opens a class in the current module and records its type in TryCatch.classType. The
    /// RegFunction and RegVar calls that follow belong to this class until lua.EndClass.
    /// </summary>
    public static void BeginClass(Type t, Type baseType, string name = null)
    {
        lua.BeginClass(t, baseType, name);
        TryCatch.classType = t;
    }
    public static void RegFunction(string name, ManualFunction func, bool isStatic = false)
    {
        CSFunction csfunc = new TryCatch(func, name, isStatic).luaCsFunc;
        lua.RegFunction(name, csfunc);
    }
    /// <summary>
    /// A null getter or setter registers nothing for that side, which makes the variable read-only
    /// or write-only.
    /// </summary>
    public static void RegVar(string name, ManualFunction getFunc, ManualFunction setFunc, bool isStatic = false)
    {
        CSFunction getter = getFunc == null ? null : new TryCatch(getFunc, name, isStatic).luaCsFunc;
        CSFunction setter = setFunc == null ? null : new TryCatch(setFunc, name, isStatic).luaCsFunc;
        lua.RegVar(name, getter, setter);
    }
    #endregion

    #region ----------wrap----------
    #region Cs
    /// <summary>
    /// Module and class calls must pair and nest: Cs is closed before UnityEngine opens, and
    /// UnityEngine is closed before the global module.
    /// </summary>
    public static void Register(LuaState luaState)
    {
        lua = luaState;
        lua.BeginModule(null);
        #region wrap Cs
        BeginClass(typeof(ManualWrap), null, "Cs");
        // Runs when Cs.Name is not yet a raw field. It registers the reflected class, fetches the
        // global Cs_Name and rawsets it into Cs under the same key, so later lookups skip this
        // function.
        RegFunction("__index", (T) =>
        {
            string name = Vstring(2);
            RegisterClass(name);
            // The stack is now table(1), key(2), class(3). rawset pops only the two copies pushed
            // below, which leaves the class on top as the single return value.
            LuaDLL.lua_getglobal(TryCatch.L, "Cs_" + name);
            LuaDLL.lua_pushvalue(TryCatch.L, 2);
            LuaDLL.lua_pushvalue(TryCatch.L, 3);
            LuaDLL.lua_rawset(TryCatch.L, 1);
            TryCatch.ret = 1;
        });
        lua.EndClass();
        #endregion
        #region UnityEngine
        lua.BeginModule("UnityEngine");
        #region class
        #region Transform
        // Transform members below accept an optional child path as the second argument, resolved
        // by Transform_Child or Transform_Child_Param.
        BeginClass(typeof(Transform), typeof(Component));
        #region Func
        // Accepts tr:SetActive(flag) or tr:SetActive("path", flag); the flag is always the last
        // argument.
        RegFunction("SetActive", (T) =>
        {
            Transform_Child.gameObject.SetActive(Vbool(-1));
        });
        // Returns the component of the given Type if one is already present and adds one only when
        // it is missing, so repeated calls add no duplicates.
        RegFunction("AddComponent", (T) =>
        {
            Type type = (Type)ToLua.CheckObject(TryCatch.L, -1, typeof(Type));
            Transform parent = Transform_Child;
            Component c = parent.gameObject.GetComponent(type);
            if (c == null)
            {
                c = parent.gameObject.AddComponent(type);
            }
            Out(c);
        });
        RegFunction("SubGet", (T) =>
        {
            Transform parent = Transform_Child;
            Out(parent.GetComponent(Vstring(-1)));
        });
        // Takes no value argument, so any extra argument is the child path: tr:Hide() hides tr,
        // and tr:Hide("Panel") hides its child Panel.
        RegFunction("Hide", (T) =>
        {
            Transform_Child_Param(0).gameObject.SetActive(false);
        });
        RegFunction("Show", (T) =>
        {
            Transform_Child_Param(0).gameObject.SetActive(true);
        });
        RegFunction("SetText", (T) =>
        {
            Transform_Text(Vstring(-1));
        });
        // The last argument is a Texture2D. If it yields no texture, it is read as a name and
        // loaded with ResourceManager under "image". The sprite spans the whole texture with a
        // centred pivot.
        RegFunction("SetImage", (T) =>
        {
            Texture2D texture = (Texture2D)Vobject(-1);
            if (texture == null)
            {
                string rs = ToLua.ToString(TryCatch.L, -1);
                if (rs != null && rs != string.Empty)
                    texture = ResourceManager.LoadAsset<Texture2D>("image", rs);
            }
            Image image = Transform_Child.GetComponent<Image>();
            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        });
        #endregion
        #region Var
        RegVar("text", (T) =>
        {
            Out(Transform_Text());
        }, (T) =>
        {
            Transform_Text(Vstring(-1));
        });
        // Works on the Selectable on the same GameObject, such as a Button or Toggle.
        RegVar("interactable", (T) =>
        {
            Out(Self<Transform>().GetComponent<Selectable>().interactable);
        }, (T) =>
        {
            Self<Transform>().GetComponent<Selectable>().interactable = Vbool(-1);
        });
        RegVar("x", (T) =>
        {
            Out(Self<Transform>().localPosition.x);
        }, (T) =>
        {
            // localPosition returns a struct, so the vector is copied, changed and assigned back;
            // a component of the property's result cannot be assigned in place.
            Transform tr = Self<Transform>();
            Vector3 v = tr.localPosition;
            v.x = Vfloat(-1);
            tr.localPosition = v;
        });
        RegVar("y", (T) =>
        {
            Out(Self<Transform>().localPosition.y);
        }, (T) =>
        {
            Transform tr = Self<Transform>();
            Vector3 v = tr.localPosition;
            v.y = Vfloat(-1);
            tr.localPosition = v;
        });
        RegVar("z", (T) =>
        {
            Out(Self<Transform>().localPosition.z);
        }, (T) =>
        {
            Transform tr = Self<Transform>();
            Vector3 v = tr.localPosition;
            v.z = Vfloat(-1);
            tr.localPosition = v;
        });

        // width and height rebuild sizeDelta while keeping the other axis, for the same struct
        // reason as x, y and z.
        RegVar("width", (T) =>
        {
            Out(Self<Transform>().GetComponent<RectTransform>().sizeDelta.x);
        }, (T) =>
        {
            RectTransform tr = Self<Transform>().GetComponent<RectTransform>();
            tr.sizeDelta = new Vector2(Vfloat(-1), tr.sizeDelta.y);
        });
        RegVar("height", (T) =>
        {
            Out(Self<Transform>().GetComponent<RectTransform>().sizeDelta.y);
        }, (T) =>
        {
            RectTransform tr = Self<Transform>().GetComponent<RectTransform>();
            tr.sizeDelta = new Vector2(tr.sizeDelta.x, Vfloat(-1));
        });
        RegVar("size", (T) =>
        {
            Out(Self<Transform>().GetComponent<RectTransform>().sizeDelta);
        }, (T) =>
        {
            RectTransform tr = Self<Transform>().GetComponent<RectTransform>();
            tr.sizeDelta = ToLua.ToVector2(TryCatch.L, 2);
        });
        // Read-only, because no setter is registered for rect.
        RegVar("rect", (T) =>
        {
            Out(Self<Transform>().GetComponent<RectTransform>().rect);
        }, null);
        #endregion
        lua.EndClass();
        #endregion
        #region Component
        // Component members act on the component's own GameObject and take no child path, unlike
        // the Transform versions.
        BeginClass(typeof(Component), typeof(UnityEngine.Object));
        #region Func
        RegFunction("SetActive", (T) =>
        {
            Self<Component>().gameObject.SetActive(Vbool(-1));
        });
        RegFunction("Hide", (T) =>
        {
            Self<Component>().gameObject.SetActive(false);
        });
        RegFunction("Show", (T) =>
        {
            Self<Component>().gameObject.SetActive(true);
        });
        #endregion
        #region Var
        RegVar("activeSelf", (T) =>
        {
            Out(Self<Component>().gameObject.activeSelf);
        }, null);
        // The event variables are write-only. Each assigns the Lua function to a
        // PointerEventListener, which is added to the GameObject if none exists.
        RegVar("onClick", null, (T) =>
        {
            Transform_PointerEventListener.onClick = Vfunction(-1);
        });
        RegVar("onDown", null, (T) =>
        {
            Transform_PointerEventListener.onDown = Vfunction(-1);
        });
        RegVar("onUp", null, (T) =>
        {
            Transform_PointerEventListener.onUp = Vfunction(-1);
        });
        RegVar("onBeginDrag", null, (T) =>
        {
            Transform_PointerEventListener.onBeginDrag = Vfunction(-1);
        });
        RegVar("onDrag", null, (T) =>
        {
            Transform_PointerEventListener.onDrag = Vfunction(-1);
        });
        RegVar("onEndDrag", null, (T) =>
        {
            Transform_PointerEventListener.onEndDrag = Vfunction(-1);
        });
        // Accepts a function, which becomes the move handler, or a boolean: true clears the
        // handler, and false destroys the OnMoveFunc component on the transform.
        RegVar("onMove", null, (T) =>
        {
            var type = LuaDLL.lua_type(TryCatch.L, -1);
            if (type == LuaTypes.LUA_TBOOLEAN)
            {
                if (Vbool(-1))
                {
                    Transform_PointerEventListener.onMove = null;
                }
                else
                {
                    UnityEngine.Object.Destroy(Self<Transform>().GetComponent<OnMoveFunc>());
                }
            }
            else
            {
                Transform_PointerEventListener.onMove = Vfunction(-1);
            }
        });
        // Assigns the function at position 2 to the LuaCallback already on the GameObject; no
        // component is added here.
        RegVar("callback", null, (T) =>
        {
            Self<Component>().GetComponent<LuaCallback>().func = Vfunction(2);
        });
        #endregion
        #region UI
        #region Graphic
        // Self<Graphic>() lets these members, registered on Component, reach the Image or Text of
        // whatever component they are called on.
        RegVar("material", (T) =>
        {
            Out(Self<Graphic>().material);
        }, (T) =>
        {
            Self<Graphic>().material = (Material)Vobject(2);
        });
        RegVar("color", (T) =>
        {
            Out(Self<Graphic>().color);
        }, (T) =>
        {
            Self<Graphic>().color = ToLua.ToColor(TryCatch.L, 2);
        });
        #endregion
        #endregion
        lua.EndClass();
        #endregion
        #endregion
        // Closes UnityEngine; the next call closes the global module opened at the start.
        lua.EndModule();
        #endregion
        #region Common
        lua.EndModule();
        #endregion
        #endregion
    }
    #endregion

    #region ----------func----------
    #region Ex
    /// <summary>
    /// Tries Type.GetType first, then each assembly referenced by the executing assembly in list
    /// order, stopping at the first match. The result, null included, goes into map.
    /// </summary>
    public static Type GetType(string typeName)
    {
        Type t;
        if (!map.TryGetValue(typeName, out t))
        {
            t = Type.GetType(typeName);
            if (t == null)
            {
                // If the executing assembly references nothing, the list stays empty and this
                // block runs again on the next miss.
                if (list.Count == 0)
                {
                    //加载包含该类型的程序集
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    AssemblyName[] names = assembly.GetReferencedAssemblies();
                    foreach (AssemblyName name in names)
                        list.Add(Assembly.Load(name));
                }
                foreach (Assembly ass in list)
                {
                    t = ass.GetType(typeName);
                    if (t != null) break;
                }
            }
            map.Add(typeName, t);
        }
        return t;
    }
    /// <summary>
    /// Turns a Cs key into a type name by replacing underscores with dots, so UnityEngine_Vector3
    /// becomes UnityEngine.Vector3, and registers the global class Cs_UnityEngine_Vector3. Unknown
    /// names register nothing.
    /// </summary>
    public static void RegisterClass(string name)
    {
        string typeName = name.Replace('_', '.');
        Type type = GetType(typeName);
        if (type != null)
        {
            Util.LogError("register class " + name);
            lua.BeginModule(null);
            var flag = BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly | BindingFlags.Public;
            // Only members declared on this type are bound; the base type is passed to BeginClass
            // for inherited members.
            BeginClass(type, type.BaseType, "Cs_" + name);
            #region Construct
            // Both lead to ManualFunction_Call: __call for calling the class table, and New
            // registered as a static function.
            RegFunction("__call", ManualFunction_Call);
            RegFunction("New", ManualFunction_Call, true);
            #endregion
            #region Function
            MethodInfo[] ms = type.GetMethods(flag);
            string last = string.Empty;
            // A name equal to the previous one is skipped, so overloads listed next to each other
            // register once, and InvokeMember picks among them by the arguments at call time.
            // Special names such as property accessors and operators are left out.
            foreach (MethodInfo m in ms)
            {
                if (!m.IsSpecialName && last != m.Name)
                {
                    RegFunction(m.Name, ManualFunction_RegFunc, m.IsStatic);
                    last = m.Name;
                }
            }
            #endregion
            #region Variable
            // Every public field gets both a getter and a setter.
            FieldInfo[] fs = type.GetFields(flag);
            foreach (FieldInfo f in fs)
            {
                RegVar(f.Name, ManualFunction_RegVarGetField, ManualFunction_RegVarSetField, f.IsStatic);
            }
            PropertyInfo[] ps = type.GetProperties(flag);
            foreach (PropertyInfo p in ps)
            {
                MethodInfo get = p.GetGetMethod();
                MethodInfo set = p.GetSetMethod();
                // A public property has at least one public accessor, so when the getter is
                // missing the setter decides the static flag.
                var isStatic = get != null ? get.IsStatic : set.IsStatic;
                RegVar(p.Name,
                    get == null ? null : (ManualFunction)ManualFunction_RegVarGetProperty,
                    set == null ? null : (ManualFunction)ManualFunction_RegVarSetProperty
                    , isStatic);
            }
            #endregion
            #region Meta function
            // Prints the reflected type's full name, such as UnityEngine.Vector3.
            RegFunction("__tostring", (T) =>
            {
                Out(T.type.ToString());
            });
            #endregion
            lua.EndClass();
            lua.EndModule();
        }
    }
    /// <summary>
    /// Converts the stack values from pos up to the top into an argument array: with 4 values and
    /// pos 2, that is 3 arguments from positions 2, 3 and 4. Returns null when none remain, which
    /// InvokeMember treats as no arguments.
    /// </summary>
    public static object[] LuaToParams(int pos)
    {
        int count = ArgsCount() - pos + 1;
        if (count > 0)
        {
            List<object> list = new List<object>(count);
            object o = null;
            while (count > 0)
            {
                LuaToParamFunc func = null;
                LuaTypes lt = LuaDLL.lua_type(TryCatch.L, pos);
                //自定义支持的类型 {类型，值} 的格式
                if (lt == LuaTypes.LUA_TTABLE)
                {
                    // Pushes element 1, the type name. It stays on the stack until the pop below,
                    // so the "[]" converter can still read it at -2.
                    LuaDLL.lua_rawgeti(TryCatch.L, pos, 1);
                    if (LuaDLL.lua_isstring(TryCatch.L, -1) > 0)
                    {
                        string type = LuaDLL.lua_tostring(TryCatch.L, -1);
                        // Any array name maps to the single "[]" converter, which takes the
                        // element type from the string itself.
                        if (type.EndsWith("[]"))
                            type = "[]";
                        paramMap.TryGetValue(type, out func);
                        if (func != null)
                        {
                            // Pushes element 2, the value, which the converter reads at -1 before
                            // it is popped.
                            LuaDLL.lua_rawgeti(TryCatch.L, pos, 2);
                            o = func(TryCatch.L);
                            LuaDLL.lua_pop(TryCatch.L, 1);
                        }
                    }
                    // Pops element 1 whether or not it was a string, which restores the stack.
                    LuaDLL.lua_pop(TryCatch.L, 1);
                }
                // Plain values, and tables whose type name has no converter, go through
                // ToVarObject.
                if (func == null)
                {
                    o = ToLua.ToVarObject(TryCatch.L, pos);
                }
                list.Add(o);
                --count;
                ++pos;
            }
            return list.ToArray();
        }
        return null;
    }
    public static void ManualFunction_Call(TryCatchInfo T)
    {
        // __call gets the class table at position 1; New is called with ".", so its arguments start at 1.
        Out(T.type.InvokeMember(null, BindingFlags.CreateInstance, null, null, LuaToParams(T.isStatic ? 1 : 2)));
    }
    /// <summary>
    /// Static methods take arguments from position 1; instance calls skip self, and T.Self supplies
    /// the target.
    /// </summary>
    public static void ManualFunction_RegFunc(TryCatchInfo T)
    {
        Out(T.type.InvokeMember(T.name, BindingFlags.InvokeMethod, null, T.Self, LuaToParams(T.isStatic ? 1 : 2)));
    }
    public static void ManualFunction_RegVarGetField(TryCatchInfo T)
    {
        Out(T.type.InvokeMember(T.name, BindingFlags.GetField, null, T.Self, null));
    }
    /// <summary>
    /// LuaToParams(ArgsCount()) yields only the last stack value, the value being assigned, as a
    /// one-element array.
    /// </summary>
    public static void ManualFunction_RegVarSetField(TryCatchInfo T)
    {
        T.type.InvokeMember(T.name, BindingFlags.SetField, null, T.Self, LuaToParams(ArgsCount()));
    }
    public static void ManualFunction_RegVarGetProperty(TryCatchInfo T)
    {
        Out(T.type.InvokeMember(T.name, BindingFlags.GetProperty, null, T.Self, null));
    }
    public static void ManualFunction_RegVarSetProperty(TryCatchInfo T)
    {
        T.type.InvokeMember(T.name, BindingFlags.SetProperty, null, T.Self, LuaToParams(ArgsCount()));
    }
    #endregion

    #region Ex Transform
    /// <summary>
    /// Returns self, or the child at the path in position 2 when there are more than 1 + paramCount
    /// arguments. With paramCount 1, tr:SetActive("A/B", true) has 3 arguments and uses child A/B,
    /// while tr:SetActive(true) has 2 and uses tr. An empty path keeps self; a missing child gives
    /// null.
    /// </summary>
    public static Transform Transform_Child_Param(int paramCount = 0)
    {
        Transform transform = Self<Transform>();
        if (ArgsCount() > 1 + paramCount)
        {
            string child = ToLua.ToString(TryCatch.L, 2);
            if (child != null && child != string.Empty)
                transform = transform.FindChild(child);
        }
        return transform;
    }
    public static Transform Transform_Child
    {
        get
        {
            return Transform_Child_Param(1);
        }
    }
    /// <summary>
    /// Finds the PointerEventListener on the component's transform, adding one on first use.
    /// </summary>
    public static PointerEventListener Transform_PointerEventListener
    {
        get
        {
            Transform transform = Self<Component>().transform;
            PointerEventListener p = transform.GetComponent<PointerEventListener>();
            return p != null ? p : transform.gameObject.AddComponent<PointerEventListener>();
        }
    }
    /// <summary>
    /// Sets the text when text is non-null and returns it otherwise, on the transform or the child
    /// at position 2. A Text component takes precedence over an InputField. Returns an empty string
    /// when setting, or when the child or both components are missing.
    /// </summary>
    public static string Transform_Text(string text = null)
    {
        Transform t = Transform_Child;
        if (t != null)
        {
            //Text
            Text label = t.GetComponent<Text>();
            if (label == null)
            {
                //InputField
                InputField input = t.GetComponent<InputField>();
                if (input != null)
                {
                    if (text != null)
                        input.text = text;
                    else
                        return input.text;
                }
            }
            else
            {
                if (text != null)
                    label.text = text;
                else
                    return label.text;
            }
        }
        return string.Empty;
    }
    #endregion
    #endregion
}
