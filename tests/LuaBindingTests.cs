/*
 * Runs Lua chunks through the game's console message and checks how the Cs binding reaches .NET
 * types and the scene. Arguments are typed with {'type', value} tables. The transform helpers set
 * text, layout and images on a hierarchy built in C#. A handler that fails on a bad argument is
 * logged as an error, and the rest of the chunk still runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LuaBindingTests
{
    [Fact]
    public void CsBindingConstructsCallsAndConvertsTypedArguments()
    {
        var log = Game.Lua(@"
            local sb = Cs.System_Text_StringBuilder.New('a')
            sb:Append({'int', 5})
            sb.Capacity = {'int', 64}
            print(sb:ToString(), sb.Length, sb.Capacity, tostring(sb))
            print(Cs.System_Math.Max({'int', 3}, {'int', 5}), Cs.System_Math.Max(3, 5))
            print(Cs.System_String.Join('-', {'stringArray', {'x', 'y'}}), Cs.System_Array.IndexOf({'System.Int32[]', {4, 5}}, {'int', 5}))
            print(Cs.System_Text_Encoding.UTF8:GetString({'byteBuffer', 'raw'}), Cs.System_String({'charBuffer', 'chars'}))");
        // tostring on a wrapped object gives its .NET type name.
        Assert.Contains("a5\t2\t64\tSystem.Text.StringBuilder", log);
        // An untyped Lua number reaches the double overload of Math.Max, hence 5.0 beside the int
        // result 5.
        Assert.Contains("5\t5.0", log);
        // A type tag may also be a full .NET type name such as System.Int32[]. The 5 sits at index
        // 1 of {4, 5}.
        Assert.Contains("x-y\t1", log);
        // byteBuffer and charBuffer turn a Lua string into a byte array or a char array.
        Assert.Contains("raw\tchars", log);
    }

    [Fact]
    public void TransformAndComponentHelpers()
    {
        Game.Start();
        var root = new GameObject("helpers");
        root.AddComponent<InputField>();
        var label = new GameObject("label");
        label.transform.SetParent(root.transform, false);
        label.AddComponent<Text>();
        var icon = new GameObject("icon");
        icon.transform.SetParent(root.transform, false);
        icon.AddComponent<Image>();
        var log = Game.Lua(@"
            local t = Cs.UnityEngine_GameObject.Find('helpers').transform
            t.text = 'typed'
            t:SetText('label', 'hello')
            t.x = 5
            t.width = 40
            t.size = {x = 7, y = 8}
            t.interactable = false
            t:SetImage('icon', 'wan_1')
            t:SubGet('label', 'Text').color = {r = 1, g = 0, b = 0, a = 1}
            t:AddComponent(Cs.ManualWrap.GetType('LuaCallback'))
            t:AddComponent(Cs.ManualWrap.GetType('LuaCallback'))
            print(t.text, t:SubGet('label', 'Text').activeSelf, t.x, t.height)
            t:Hide('label')
            t:SubGet('icon', 'Image'):Hide()");
        // The height reads 8 because the later size table, written to sizeDelta, overrides the
        // width set just before it.
        Assert.Contains("typed\ttrue\t5.0\t8.0", log);
        Assert.Equal("typed", root.GetComponent<InputField>().text);
        Assert.False(root.GetComponent<InputField>().interactable);
        Assert.Equal("hello", label.GetComponent<Text>().text);
        Assert.Equal(1f, label.GetComponent<Text>().color.r);
        Assert.Equal(7f, ((RectTransform)root.transform).sizeDelta.x);
        Assert.Equal(5f, root.transform.localPosition.x);
        // The sprite set by SetImage is expected to be backed by a texture one pixel wide.
        Assert.Equal(1, icon.GetComponent<Image>().sprite.texture.width);
        // The second AddComponent of LuaCallback adds nothing, so only one is found.
        Assert.Single(root.transform.GetComponentsInChildren<LuaCallback>());
        Assert.False(label.activeSelf);
        Assert.False(icon.activeSelf);
    }

    [Fact]
    public void FailingHandlerIsLoggedAndLuaGoesOn()
    {
        Game.Start();
        new GameObject("failing");
        var errors = new List<string>();
        // A separate listener catches the errors, since Game's own log keeps only plain messages.
        Application.LogCallback onLog = (text, stack, type) => errors.Add(text);
        Application.logMessageReceived += onLog;
        var log = Game.Lua(@"
            Cs.UnityEngine_GameObject.Find('failing').transform:SetActive('yes')
            print('after')");
        Application.logMessageReceived -= onLog;
        Assert.Contains(errors, line => line.Contains("SetActive") && line.Contains("bad argument"));
        // The error stops only the failing call: the next print still runs and the object stays
        // active.
        Assert.Equal(new[] { "after" }, log);
        Assert.True(GameObject.Find("failing").activeSelf);
    }
}
