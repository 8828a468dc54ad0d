using LuaInterface;
using UnityEngine;

/// <summary>
/// Calls func with (gameObject) in each frame in which the object's localPosition has changed.
/// </summary>
public class OnMoveFunc : MonoBehaviour
{
    public LuaFunction func;
    private Vector3 last;

    void Awake()
    {
        last = transform.localPosition;
    }

    void Update()
    {
        if (transform.localPosition != last)
        {
            last = transform.localPosition;
            if (func != null)
            {
                func.Call(gameObject);
            }
        }
    }
}
