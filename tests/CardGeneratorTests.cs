/*
 * Drives the card generator panel through clicks and frames, then checks its labels, its seat
 * containers and the lines it logs. The constructor puts the shared scene into a known state
 * before each test: it finds the panel under the canvas, opens it if it is absent or hidden,
 * resets it and empties the log. Each test therefore starts with a full pool of nineteen cards,
 * four copies each. The helpers click a child by path and then step a frame, so every assertion
 * reads the UI after it has updated.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CardGeneratorTests
{
    readonly Transform panel;

    /// <summary>Each test starts from a reset panel, opened by its IMGUI button.</summary>
    public CardGeneratorTests()
    {
        Game.Start();
        panel = GameObject.Find("Canvas").transform.Find("CardGenerator(Clone)");
        if (panel == null || !panel.gameObject.activeSelf) Open();
        // Looked up again because opening may create the panel anew, which would leave the first
        // lookup null or stale.
        panel = GameObject.Find("Canvas").transform.Find("CardGenerator(Clone)");
        CardGenerator.Instance.ResetAction();
        Engine.Frame();
        // Drops whatever setup logged, so each test's Single() sees only its own lines.
        Game.Log();
    }

    static void Open()
    {
        Engine.Click(30f, 270f);
        Engine.Frame();
    }

    void Click(string path)
    {
        Engine.Click(panel.Find(path).gameObject);
        Engine.Frame();
    }

    void Deal(params int[] cards)
    {
        foreach (int card in cards) Click("Cards/" + card + "/CardContent");
        // One extra frame after the last click, so calling with no cards just steps a frame.
        Engine.Frame();
    }

    string Names(string container)
    {
        return string.Join(",", panel.Find(container).Cast<Transform>().Select(t => t.name));
    }

    string Remain(int card)
    {
        return panel.Find("Cards/" + card + "/Remain").GetComponent<Text>().text;
    }

    void DealBothSeats()
    {
        // Fifteen tiles go to chair0: the pairs of 0 to 6 and an 18. Chair1 then gets thirteen
        // once its seat is selected.
        Deal(0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 18);
        Click("kaipai/chair1");
        Deal(7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13);
    }

    [Fact]
    public void ValidDealWithBaoIsConfirmedBankerFirst()
    {
        DealBothSeats();
        Click("kaipai/bao");
        Deal(18, 17);
        // Chair0 stops at 14, although 15 tiles were clicked for it.
        Assert.Equal("14", panel.Find("kaipai/count_chair0").GetComponent<Text>().text);
        Assert.Equal("13", panel.Find("kaipai/count_chair1").GetComponent<Text>().text);
        Assert.Equal("2", Remain(0));
        Assert.Equal("17(Clone)", Names("kaipai/bao/chair0Content"));
        Click("kaipai/SureOpenCard");
        // The line lists chair0's first thirteen tiles and puts its fourteenth, the second 6, in
        // the last field. 17 is the tile held under bao.
        Assert.Equal("sureOpenCardData\t0\t17\t0,0,1,1,2,2,3,3,4,4,5,5,6\t7,7,8,8,9,9,10,10,11,11,12,12,13\t6", Game.Log().Single());
        Assert.False(panel.gameObject.activeSelf);
        Open();
        Assert.True(panel.Find("TouchCard").gameObject.activeSelf);
        Assert.False(panel.Find("kaipai").gameObject.activeSelf);
    }

    [Fact]
    public void PartialDealIsRefusedAndSeatedTilesGoBack()
    {
        Deal(3, 3, 3, 3);
        Assert.Equal("3,3,3,3", Names("kaipai/chair0/chair0Content"));
        // A card's pool entry disappears once its last copy is dealt.
        Assert.Null(panel.Find("Cards/3"));
        Click("kaipai/chair0/chair0Content/3/CardContent");
        Deal();
        // Clicking a seated tile sends it back, so the entry reappears with one copy.
        Assert.Equal("1", Remain(3));
        Click("kaipai/SureOpenCard");
        Assert.Empty(Game.Log());
        Assert.True(panel.Find("kaipai").gameObject.activeSelf);
    }

    [Fact]
    public void NewBankerReturnsTheOldBankersFourteenthTile()
    {
        DealBothSeats();
        Click("kaipai/BankerText/Toggle (1)");
        Engine.Frame();
        Assert.Equal("13", panel.Find("kaipai/count_chair0").GetComponent<Text>().text);
        Deal(14);
        // Chair0 held two 6s, leaving 2 in the pool, and the fourteenth tile taken back brings
        // this to 3. The 14 dealt next lands on chair1, which makes 14 tiles there.
        Assert.Equal("3", Remain(6));
        Assert.Equal(13, panel.Find("kaipai/chair0/chair0Content").childCount);
        Assert.Equal(14, panel.Find("kaipai/chair1/chair1Content").childCount);
    }

    [Fact]
    public void AfterConfirmAPoolTileIsChosenAsTheDrawnTile()
    {
        Click("kaipai/SureOpenCard");
        Assert.Equal("sureOpenCardData\t0\t255\tnil\tnil\tnil", Game.Log().Single());
        Open();
        Deal(5);
        Deal(7);
        // Only the last chosen tile stays as the drawn tile. The 5 is put back, so its count is 4
        // again.
        Assert.Equal("7", Names("TouchCard/touchContent"));
        Assert.Equal("4", Remain(5));
        Assert.Equal("3", Remain(7));
        Click("TouchCard/TouchCardId/Toggle (1)");
        Click("TouchCard/SureTouchCard");
        Assert.Equal("touchCardData\t1\t7", Game.Log().Single());
    }

    [Fact]
    public void ResetRestoresTheFullPool()
    {
        DealBothSeats();
        CardGenerator.Instance.ResetAction();
        Engine.Frame();
        Assert.Equal(string.Join(",", Enumerable.Range(0, 19)), Names("Cards"));
        Assert.All(Enumerable.Range(0, 19), card => Assert.Equal("4", Remain(card)));
        Assert.Equal(0, panel.Find("kaipai/chair0/chair0Content").childCount + panel.Find("kaipai/chair1/chair1Content").childCount);
    }

    [Fact]
    public void RemoveCardAndSelfChairIdFromLua()
    {
        // Typed arguments are passed as {'int', n} tables. Four removals use up every copy of card
        // 3.
        Game.Lua("for i = 1, 4 do Cs.CardGenerator.Instance:RemoveCard({'int', 3}) end Cs.CardGenerator.Instance:SetSelfChairId({'int', 1})");
        Engine.Frame();
        Assert.Null(panel.Find("Cards/3"));
        Assert.Equal(18, panel.Find("Cards").childCount);
        Assert.Equal("本方椅子id:1", panel.Find("Text").GetComponent<Text>().text);
    }
}
