using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CallbackTests
{
    [Fact]
    public void PointerCallbacksAndTheThreeSettingsOfOnMove()
    {
        Game.Start();
        var go = new GameObject("pointer");
        Game.Lua(@"
            pointer = Cs.UnityEngine_GameObject.Find('pointer').transform
            pointer.onClick = function(go, pos) print('click', pos.x) end
            pointer.onDown = function(go) print('down') end
            pointer.onUp = function(go) print('up') end
            pointer.onMove = function(go) print('moved') end
            pointer.x = 5");
        Engine.Click(go);
        Engine.Frame();
        Engine.Frame();
        // Engine.Send puts the object's local position in the event data, so the x of 5 set from
        // Lua comes back as pos.x, printed as 5.0 after print's tab; "moved" is expected ahead of
        // the pointer callbacks.
        Assert.Equal(new[] { "moved", "down", "up", "click\t5.0" }, Game.Log());
        // With onMove set to true, the OnMoveFunc component is expected to stay but print nothing
        // when the object moves to 6; false then removes the component.
        Assert.Empty(Game.Lua("pointer.onMove = true pointer.x = 6"));
        Engine.Frame();
        Assert.Empty(Game.Log());
        Assert.NotNull(go.GetComponent<OnMoveFunc>());
        Game.Lua("pointer.onMove = false");
        Assert.Null(go.GetComponent<OnMoveFunc>());
    }

    [Fact]
    public void ToggleEventListenerCallsLuaOnlyWhileActive()
    {
        Game.Start();
        var go = new GameObject("listened");
        Game.Lua(@"
            local type = Cs.ToggleEventListener
            local listener = Cs.UnityEngine_GameObject.Find('listened').transform:AddComponent(Cs.ManualWrap.GetType('ToggleEventListener'))
            listener.OnValueChange = function(go, isOn) print('changed', isOn) end");
        // The Toggle starts off and the click flips it on, so the listener reports true once.
        Engine.Click(go);
        Engine.Frame();
        Assert.Equal(new[] { "changed\ttrue" }, Game.Log());
        go.SetActive(false);
        go.GetComponent<Toggle>().isOn = false;
        Assert.Empty(Game.Log());
        go.SetActive(true);
        Engine.Click(go);
        Engine.Frame();
        Assert.Equal(new[] { "changed\ttrue" }, Game.Log());
    }

    [Fact]
    public void LuaCallbackCallsItsFunctionWithTransformAndState()
    {
        Game.Start();
        var go = new GameObject("animated");
        go.transform.localPosition = new Vector3(3f, 0f);
        Game.Lua(@"
            local t = Cs.UnityEngine_GameObject.Find('animated').transform
            t:AddComponent(Cs.ManualWrap.GetType('LuaCallback'))
            t.callback = function(tr, state) print('animation', tr.x, state) end");
        go.GetComponent<LuaCallback>().Call("end");
        // tr.x is expected to read the local x of 3 set from C#, printed as 3.0, then the state
        // passed to Call.
        Assert.Equal("animation\t3.0\tend", Game.Log().Single());
    }
}
