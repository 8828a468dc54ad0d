/*
 * Declares two delegate types: one taking any number of object arguments and one taking none.
 */
using System;
using UnityEngine;
using LuaInterface;
using BindType = ToLuaMenu.BindType;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using LuaFramework;

public delegate void CSFunction(params object[] args);

public delegate void ThreadCallFunc();
