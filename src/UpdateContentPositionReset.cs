/*
 * Each frame, pins the pivot of this RectTransform to its top edge while it is taller than its
 * parent; otherwise it centers the pivot.
 */
using UnityEngine;

public class UpdateContentPositionReset : MonoBehaviour
{
    void Update()
    {
        RectTransform rect = this.GetComponent<RectTransform>();
        RectTransform parent = rect.parent.GetComponent<RectTransform>();
        if (rect.rect.height > parent.rect.height)
        {
            rect.pivot = new Vector2(0.5f, 1f);
        }
        else
        {
            rect.pivot = new Vector2(0.5f, 0.5f);
        }
    } 
}
