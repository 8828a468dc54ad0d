using System;
using LuaFramework;
using LuaInterface;

/// <summary>
/// What a ManualFunction handler knows of its call: the class it was registered under, its name,
/// whether it is static, and the object it was called on.
/// </summary>
public class TryCatchInfo
{
    public Type type;
    public string name;
    public bool isStatic;

    /// <summary>
    /// The object at stack position 1; null for a static member.
    /// </summary>
    public object Self
    {
        get
        {
            return isStatic ? null : ToLua.ToObject(TryCatch.L, 1);
        }
    }
}

/// <summary>
/// Runs a ManualFunction for Lua: L and ret are shared by every call, and an exception from the
/// handler is logged instead of reaching Lua.
/// </summary>
public class TryCatch : TryCatchInfo
{
    public static IntPtr L;
    public static int ret;
    public static Type classType;

    private ManualFunction func;

    public TryCatch(ManualFunction func, string name, bool isStatic)
    {
        this.func = func;
        this.name = name;
        this.isStatic = isStatic;
        this.type = classType;
    }

    public void luaCsFunc(params object[] args)
    {
        L = (IntPtr)args[0];
        ret = 0;
        try
        {
            func(this);
        }
        catch (Exception e)
        {
            Util.LogError(type + "." + name + ": " + e);
        }
    }
}
