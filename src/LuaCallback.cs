/*
 * Unity component that passes its transform and a state string to a Lua function.
 */
using LuaFramework;
using LuaInterface;
using UnityEngine;

public class LuaCallback : MonoBehaviour
{

	public LuaFunction func;

	public void Call(string state)
	{
		if (this.func != null)
		{
			this.func.Call(base.transform, state);
		}
	}
}
