/*
 * Passes each value change of the Toggle on this GameObject to a Lua function, together with the
 * GameObject and the new on/off value. The listener is added on enable and removed on disable, so
 * repeated enable cycles never register it twice.
 */
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleEventListener : MonoBehaviour
{
    private Toggle _toggle;
    public LuaFunction OnValueChange;

	// Use this for initialization
	void Awake ()
	{
	    _toggle = GetComponent<Toggle>();
	}
    /// <summary>
    /// 脚本被启用时调用该函数
    /// </summary>
    void OnEnable()
    {
        if(_toggle != null)
        {            
            _toggle.onValueChanged.AddListener(ToggleValueChanged);
        }
    }

    void OnDisable()
    {
        if(_toggle != null)
        {
            _toggle.onValueChanged.RemoveListener(ToggleValueChanged);
        }
    }

    private void ToggleValueChanged(bool value)
    {
        if(OnValueChange != null)
        {            
            // Lua receives the GameObject first and the bool second.
            OnValueChange.Call(gameObject, value);
        }
    }

}
