using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Calls the Lua pointer callbacks with (gameObject, position); ManualWrap's Component setters fill
/// them in.
/// </summary>
public class PointerEventListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public LuaFunction onClick;
    public LuaFunction onDown;
    public LuaFunction onUp;
    public LuaFunction onBeginDrag;
    public LuaFunction onDrag;
    public LuaFunction onEndDrag;

    /// <summary>
    /// Hands the function to the object's OnMoveFunc, adding one where there is none; null keeps
    /// the OnMoveFunc but stops its calls.
    /// </summary>
    public LuaFunction onMove
    {
        set
        {
            OnMoveFunc move = GetComponent<OnMoveFunc>();
            if (move == null)
            {
                move = gameObject.AddComponent<OnMoveFunc>();
            }
            move.func = value;
        }
    }

    public void OnPointerClick(PointerEventData eventData) { Call(onClick, eventData); }
    public void OnPointerDown(PointerEventData eventData) { Call(onDown, eventData); }
    public void OnPointerUp(PointerEventData eventData) { Call(onUp, eventData); }
    public void OnBeginDrag(PointerEventData eventData) { Call(onBeginDrag, eventData); }
    public void OnDrag(PointerEventData eventData) { Call(onDrag, eventData); }
    public void OnEndDrag(PointerEventData eventData) { Call(onEndDrag, eventData); }

    private void Call(LuaFunction func, PointerEventData eventData)
    {
        if (func != null)
        {
            func.Call(gameObject, eventData.position);
        }
    }
}
