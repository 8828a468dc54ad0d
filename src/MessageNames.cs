/*
 * Message name constants, a callback holder that calls either a C# or a Lua function, and a record
 * pairing a message name with its arguments.
 */
using UnityEngine;
using LuaFramework;
using LuaInterface;

public class MessageNames
{
    public const string Socket = "Socket";
    public const string Download = "Download";
    public const string Extract = "Extract";
    public const string Call = "Call";
}
public class MessageFunc
{
    public LuaFunction luaFunc;
    public CSFunction csFunc;

    public MessageFunc(CSFunction func)
    {
        csFunc = func;
    }
    public MessageFunc(LuaFunction func)
    {
        luaFunc = func;
    }
    /// <summary>
    /// Prefers the C# function when both are set, and does nothing when neither is set.
    /// </summary>
    public void Call(params object[] args)
    {
        if (csFunc != null)
        {
            csFunc(args);
        }
        else if (luaFunc != null)
        {
            luaFunc.Call(args);
        }
    }
}
public class MessageItem
{
    public string msg;
    public object[] args;

    public MessageItem(string msg, params object[] args)
    {
        this.msg = msg;
        this.args = args;
    }
}
