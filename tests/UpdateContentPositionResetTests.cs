/*
 * Checks that UpdateContentPositionReset sets a content rect's vertical pivot after a frame. The
 * pivot is at the top (1) for a rect 300 units tall and at the centre (0.5) once it shrinks to 50.
 */
using UnityEngine;
using Xunit;

public class UpdateContentPositionResetTests
{
    [Fact]
    public void TallContentPivotsAtTheTopElseTheCentre()
    {
        Game.Start();
        var view = new GameObject("view");
        var content = new GameObject("content");
        content.transform.SetParent(view.transform, false);
        content.AddComponent<UpdateContentPositionReset>();
        var rect = (RectTransform)content.transform;
        rect.sizeDelta = new Vector2(100f, 300f);
        Engine.Frame();
        Assert.Equal(1f, rect.pivot.y);
        rect.sizeDelta = new Vector2(100f, 50f);
        Engine.Frame();
        Assert.Equal(0.5f, rect.pivot.y);
    }
}
