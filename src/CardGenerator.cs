/*
 * Builds a card-setup panel from a prefab and lets a user deal specific cards into two chair hands
 * and a single bao slot, then passes the result to Lua callbacks. Initialize creates the panel
 * once, wires its toggles and buttons, loads 19 sprites and fills a pool of 19 cards whose Remain
 * label starts at 4 copies. Each card is identified by its GameObject name, the integer 0 to 18,
 * which SortCards, GetCardArray and the callbacks parse back into a value. ButtonClicked moves
 * copies between the pool and the hands while keeping pool counts in step. SureOpenCardData sends
 * the hands and switches to touch mode, where one pool card is picked and then sent by
 * SureTouchCard. ResetAction returns everything to the starting layout.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.InteropServices;

public class CardGenerator : MonoBehaviour {

    /// <summary>
    /// Sprite asset name stems: WAN and TIAO take suffixes 1 to 9 to fill sprite slots 0–8 and
    /// 9–17, and HZ fills slot 18.
    /// </summary>
    private const string WAN = "wan_";
    private const string TIAO = "tiao_";
    private const string HZ = "z_zhong";

    public GameObject generatorPrefab;
    public GameObject cardPrefab;

    /// <summary>
    /// Static, so Initialize builds the panel only once; later calls leave it and every lookup
    /// untouched.
    /// </summary>
    private static GameObject generated;
    private static CardGenerator s_instance;

    /// <summary>
    /// Label of the OnGUI button that shows and hides the panel.
    /// </summary>
    private string active = "打开";
    private string deactive = "关闭";

	private const string cardPath = "";
    /// <summary>
    /// False while hands are being set up; SureOpenCardData sets it true, switching ButtonClicked
    /// to picking a touch card, and ResetAction clears it.
    /// </summary>
    private bool onTouchingCard;
    /// <summary>
    /// Stays -1 until SetSelfChairId is called; ResetAction sets it back to -1.
    /// </summary>
    private int selfChairId = -1;
    private int chairStartTouch = -1;

    private int bankerChairId; // 当前作为庄家的椅子id[0,1]
    /// <summary>
    /// Mirrors whether the panel is shown; OnGUI, SureOpenCardData, SureTouchCard and Close flip it
    /// and then apply it with SetActive.
    /// </summary>
    private bool actived = false;
    /// <summary>
    /// The pool of cards not yet dealt; each pool card's Remain label holds how many copies are
    /// left.
    /// </summary>
    private Transform cardContainer;
    private Transform chair0CardContainer;
    private Transform chair1CardContainer;
    /// <summary>
    /// Holds at most one card, placed by ButtonClicked while the bao toggle is selected.
    /// </summary>
    private Transform baoCardContainer;
    /// <summary>
    /// Holds the single card picked after opening; SureTouchCard reads it.
    /// </summary>
    private Transform touchContainer;

    private GameObject reset;
    private Text infoText;
    private Text touchText;
    private Text count_chair0;
    private Text count_chair1;
    private Toggle chair0Toggle, chair1Toggle;
    private Toggle chair0banker,chair1banker;
    private Toggle chair0Touching, chair1Touching;
    private Toggle baoToggle;

    private CanvasGroup touchCardGroup;
    /// <summary>
    /// Indexed by card value, so sprites[i] is the face for the card named i.
    /// </summary>
    private List<Sprite> sprites;
    private Transform touchCard;
    private Transform kaipai;
    public Transform canvas;

    /// <summary>
    /// Pairs a card with the integer parsed from its name so SortCards can order by value;
    /// cardRemain is not filled there.
    /// </summary>
    public class CardItem {
        public Transform card;
        public int cardValue;
        public int cardRemain;
    }
    public static CardGenerator Instance {
        get {
            return s_instance;
        }
    }

    /// <summary>
    /// Assigned from outside; the confirm buttons only call these when they are non-null.
    /// </summary>
    public LuaInterface.LuaFunction sureOpenCardDataCB;
    public LuaInterface.LuaFunction touchCardDataCB;

	/// <summary>
	/// Keeps the first instance as the singleton and destroys the GameObject of any later one; the
	/// canvas found here becomes the panel's parent.
	/// </summary>
	void Awake() {
		if (s_instance == null) {
			s_instance = this;
		}

		if (s_instance != this) {
			Destroy (gameObject);
		}
        
        canvas = GameObject.Find("Canvas").transform;
    }
    
    void OnEnable() {

    }
    void OnDisable() {

    }

    /// <summary>
    /// All work happens only while generated is null, and the lookups below expect the prefab's
    /// child paths to exist; the panel ends hidden, leaving OnGUI or Open to show it.
    /// </summary>
    void Initialize() {
        if (generated == null) {
                  

            generated = Instantiate(generatorPrefab) as GameObject;
            generated.transform.SetParent(canvas, false);

            cardContainer = generated.transform.FindChild("Cards");
            chair0CardContainer = generated.transform.FindChild("kaipai/chair0/chair0Content");
            chair1CardContainer = generated.transform.FindChild("kaipai/chair1/chair1Content");
            baoCardContainer = generated.transform.FindChild("kaipai/bao/chair0Content");
            touchContainer = generated.transform.FindChild("TouchCard/touchContent");
            touchCard = generated.transform.FindChild("TouchCard");
            kaipai = generated.transform.FindChild("kaipai");


            touchCardGroup = touchCard.GetComponent<CanvasGroup>();
            chair0Toggle = generated.transform.FindChild("kaipai/chair0").GetComponent<Toggle>();
            chair1Toggle = generated.transform.FindChild("kaipai/chair1").GetComponent<Toggle>();
            baoToggle = generated.transform.FindChild("kaipai/bao").GetComponent<Toggle>();
            infoText = generated.transform.FindChild("Text").GetComponent<Text>();
            chair0Touching = generated.transform.FindChild("TouchCard/TouchCardId/Toggle").GetComponent<Toggle>();
            chair1Touching = generated.transform.FindChild("TouchCard/TouchCardId/Toggle (1)").GetComponent<Toggle>();
            count_chair0 = generated.transform.FindChild("kaipai/count_chair0").GetComponent<Text>();
            count_chair1 = generated.transform.FindChild("kaipai/count_chair1").GetComponent<Text>();
            chair0banker = generated.transform.FindChild("kaipai/BankerText/Toggle").GetComponent<Toggle>();
            chair1banker = generated.transform.FindChild("kaipai/BankerText/Toggle (1)").GetComponent<Toggle>();

            chair0banker.onValueChanged.RemoveAllListeners();
            // Fires when the toggle turns on or off; bankerChairId changes only on turn-on, but in
            // both cases chair 1 gives up a 14th card, since only the banker may hold 14.
            // GetChild(13) is the highest card because hands are kept sorted.
            chair0banker.onValueChanged.AddListener((isOn) => {
                if (isOn) {
                    bankerChairId = 0;
                }
                if (chair1CardContainer.childCount == 14) {
                    Transform t = chair1CardContainer.GetChild(13);
                    // If the pool no longer has this card, the hand card itself goes back with a
                    // count of 1; otherwise the pool entry's count rises and the hand copy is
                    // destroyed.
                    if (!ChildContains(cardContainer, t.name)) {
                        t.SetParent(cardContainer, false);
                        SortCards(cardContainer);
                        SetRemain(t, 1);
                        SetRemainActive(t, true);
                    } else {
                        Transform instance = cardContainer.Find(t.name);
                        IncreteRemain(instance);
                        Destroy(t.gameObject);
                    }


                    UpdateCardCount();
                }

            });

            chair1banker.onValueChanged.RemoveAllListeners();
            // Same as above with the chairs swapped: chair 0's 14th card returns to the pool.
            chair1banker.onValueChanged.AddListener((isOn) => {
                if (isOn) {
                    bankerChairId = 1;
                }
                if (chair0CardContainer.childCount == 14) {
                    Transform t = chair0CardContainer.GetChild(13);
                    if (!ChildContains(cardContainer, t.name)) {
                        t.SetParent(cardContainer, false);
                        SortCards(cardContainer);
                        SetRemain(t, 1);
                        SetRemainActive(t, true);
                    } else {
                        Transform instance = cardContainer.Find(t.name);
                        IncreteRemain(instance);
                        Destroy(t.gameObject);
                    }
                    

                    UpdateCardCount();
                }
            });



                
            // RemoveAllListeners before AddListener leaves a single handler on each button.
            generated.transform.FindChild("kaipai/SureOpenCard").GetComponent<Button>().onClick.RemoveAllListeners();
            generated.transform.FindChild("kaipai/SureOpenCard").GetComponent<Button>().onClick.AddListener(SureOpenCardData);

            reset = generated.transform.FindChild("Reset").gameObject;

            generated.transform.FindChild("Reset").GetComponent<Button>().onClick.RemoveAllListeners();
            generated.transform.FindChild("Reset").GetComponent<Button>().onClick.AddListener(ResetAction);

            generated.transform.FindChild("TouchCard/SureTouchCard").GetComponent<Button>().onClick.RemoveAllListeners();
            generated.transform.FindChild("TouchCard/SureTouchCard").GetComponent<Button>().onClick.AddListener(SureTouchCard);


            sprites = new List<Sprite>();
            // Filled with 18 placeholders first so the loop can write both suits by index; the HZ
            // sprite is then appended at index 18, giving 19 entries to match the 19 cards.
            for (int i = 0; i < 18; i++) {
                sprites.Add(null);
            }
            for (int i = 1; i <= 9; i++) {
                sprites[i - 1] = LuaFramework.ResourceManager.LoadAsset<Sprite>("image", WAN + i);
                sprites[i - 1 + 9] = LuaFramework.ResourceManager.LoadAsset<Sprite>("image", TIAO + i);
            }
            sprites.Add(LuaFramework.ResourceManager.LoadAsset<Sprite>("image", HZ));
            
            FillinCardContainer();
            generated.SetActive(false);
        }
    }

    /// <summary>
    /// Creates cards named "0" to "18", each with its matching sprite and a Remain count of 4, and
    /// routes clicks on both the face and the count to ButtonClicked with that card. Because they
    /// are added in value order, the pool starts sorted.
    /// </summary>
    void FillinCardContainer() {
        for (int i = 0; i < 19; i++) {
            var newCard = Instantiate<GameObject>(cardPrefab);
            newCard.name = i.ToString();
            var cardContent = newCard.transform.FindChild("CardContent");
            cardContent.GetComponentInChildren<Image>(true).sprite = sprites[i];
            // The lambda captures newCard declared inside the loop, so each card reports its own
            // transform.
            UnityEngine.Events.UnityAction call = () => {
                ButtonClicked(newCard.transform);
            };
            cardContent.GetComponentInChildren<Button>(true).onClick.RemoveAllListeners();
            cardContent.GetComponentInChildren<Button>(true).onClick.AddListener(call);
            var remainBtn = newCard.transform.FindChild("Remain").GetComponentInChildren<Button>(true);
            remainBtn.onClick.RemoveAllListeners();
            remainBtn.onClick.AddListener(call);
            newCard.transform.SetParent(cardContainer, false);

            newCard.transform.FindChild("Remain").GetComponentInChildren<Text>(true).text = 4.ToString();
        }
    }

    /// <summary>
    /// The banker must hold exactly 14 cards and the other chair 13; e.g. banker 1 holding 14 with
    /// 13 in chair 0 passes, while 13 and 13 fails.
    /// </summary>
    private bool ValidOpenCardData() {
        if (bankerChairId == 0) {
            if (chair0CardContainer.childCount == 14 && chair1CardContainer.childCount == 13) {
                return true;
            }
        } else {
            if (chair1CardContainer.childCount == 14 && chair0CardContainer.childCount == 13) {
                return true;
            }
        }
        return false;
    }
    // 没有执行发牌操作
    private bool EmptyCardData() {
        // A lone bao card already makes this false, so that state must then pass
        // ValidOpenCardData.
        if (chair0CardContainer.childCount == 0 &&
           chair1CardContainer.childCount == 0 &&
           baoCardContainer.childCount == 0) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Proceeds only when nothing was dealt or the hand counts are valid; otherwise the click is
    /// ignored.
    /// </summary>
    void SureOpenCardData() {
        bool isEmpty = EmptyCardData();
        if (isEmpty || ValidOpenCardData()) {

        } else {
            return;
        }
        

        if (sureOpenCardDataCB != null) {
            OpenCardData data = GetOpenCardData(true);
            onTouchingCard = true;
            // Joins each hand with commas, e.g. values 0, 4 and 18 become "0,4,18".
            var chair0builder = new System.Text.StringBuilder();
            for (int i = 0; i < data.chair0.Length; i++) {
                chair0builder.Append(data.chair0[i]);
                if (i != data.chair0.Length - 1) {
                    chair0builder.Append(",");
                }
            }
            var chair1builder = new System.Text.StringBuilder();
            for (int i = 0; i < data.chair1.Length; i++) {
                chair1builder.Append(data.chair1[i]);
                if (i != data.chair1.Length - 1) {
                    chair1builder.Append(",");
                }
            }
            // With nothing dealt, only banker and bao card are sent and the rest are null;
            // otherwise the banker's hand string comes first, then the other chair's, then the
            // banker's 14th card.
            if (isEmpty) {
                sureOpenCardDataCB.Call( data.banker,
                    data.baoCard,null,null,null);
            } else {
                sureOpenCardDataCB.Call( data.banker,
                data.baoCard, data.banker == 0 ? chair0builder.ToString() : chair1builder.ToString(),
                data.banker == 0 ? chair1builder.ToString() : chair0builder.ToString(),
            data.bankAddCard);
            }
            // Hides the panel and, while it is hidden, swaps the setup view for the touch-card
            // view so the next opening shows touch mode.
            actived = !actived;
            generated.SetActive(actived);

            reset.SetActive(false);
            kaipai.gameObject.SetActive(false);
            touchCard.gameObject.SetActive(true);

        }
    }

    void SureTouchCard() {
        // Nothing is sent until a card has been picked.
        if (touchContainer.childCount == 0) {
            return;
        }
        var data = GetTouchCardData();
        if (touchCardDataCB != null) {
            touchCardDataCB.Call(data.chairId,data.needCard);
            
            actived = !actived;
            generated.SetActive(actived);
        }
    }

    /// <summary>
    /// Clears pool, hands and bao, refills the pool with 19 fresh cards, and restores the defaults:
    /// chair 0 as banker and as deal target, counts at 0, setup mode and the setup view.
    /// </summary>
    public void ResetAction() {
        DestroyContainerItem(cardContainer);
        DestroyContainerItem(chair0CardContainer);
        DestroyContainerItem(chair1CardContainer);
        DestroyContainerItem(baoCardContainer);

        FillinCardContainer();


        count_chair0.text = 0.ToString();
        count_chair1.text = 0.ToString();
        chair0banker.isOn = true;
        chair1banker.isOn = false;
        chair0Toggle.isOn = true;
        chair1Toggle.isOn = false;
        baoToggle.isOn = false;
        infoText.text = string.Empty;
        onTouchingCard = false;
        selfChairId = -1;
        chairStartTouch = -1;

        kaipai.gameObject.SetActive(true);
        touchCard.gameObject.SetActive(false);
        reset.SetActive(true);
    }

    void DestroyContainerItem(Transform container) {
        // Destroy takes effect at the end of the frame, so childCount still includes these cards
        // until then.
        for (int i = container.childCount - 1; i >= 0; i--) {
            Destroy(container.GetChild(i).gameObject);
        }
    }



    void UpdateCardCount() {
        // Counting waits a frame because cards passed to Destroy stay children until the frame
        // ends; reading childCount at once would still include them.
        StartCoroutine(UpdateCountNextFrame());
    }

    IEnumerator UpdateCountNextFrame() {
        yield return 0;
        count_chair0.text = chair0CardContainer.childCount.ToString();
        count_chair1.text = chair1CardContainer.childCount.ToString();
    }


    // 按钮点击的回调
    void ButtonClicked(Transform trans) {
        // Before opening, a click moves a card between the pool and the selected hand or bao;
        // after opening, only pool clicks count and they pick the touch card.
        if (!onTouchingCard) {
            //未执行开牌的业务逻辑
            if (trans.parent == chair0CardContainer) {
                // A hand card returns to the pool only while its own chair is the selected target.
                if (chair0Toggle.isOn) {
                    if (!ChildContains(cardContainer, trans.name)) {
                        trans.SetParent(cardContainer, false);
                        SortCards(cardContainer);
                        SetRemain(trans, 1);
                        SetRemainActive(trans, true);
                    } else {
                        var instance = cardContainer.Find(trans.name);
                        IncreteRemain(instance);
                        Destroy(trans.gameObject);
                    }
                }
            } else if (trans.parent == chair1CardContainer) {
                if (chair1Toggle.isOn) {
                    if (!ChildContains(cardContainer, trans.name)) {
                        trans.SetParent(cardContainer, false);
                        SortCards(cardContainer);
                        SetRemain(trans, 1);
                        SetRemainActive(trans, true);
                    } else {
                        var instance = cardContainer.Find(trans.name);
                        IncreteRemain(instance);
                        Destroy(trans.gameObject);
                    }
                }
            } else if (trans.parent == baoCardContainer) {
                // Removing the bao card leaves pool counts as they are, since placing it never
                // lowered them.
                if (baoToggle.isOn) {
                    Destroy(trans.gameObject);
                }
            } else {
                // A pool card goes to the first selected target, checked in order: chair 0, chair
                // 1, then bao.
                if (chair0Toggle.isOn) {
                    // The banker may hold 14 cards and the other chair 13; further clicks are
                    // ignored once the hand is full.
                    int maxCard = bankerChairId == 0 ? 14 : 13;
                    if (chair0CardContainer.childCount < maxCard) {
                        // With more than one copy left, the pool keeps the card with its count
                        // lowered and a clone goes to the hand; with the last copy the card itself
                        // moves. E.g. at Remain 2 the pool shows 1 and the hand gets a clone; the
                        // next click moves the card, leaving no entry in the pool.
                        if (GetRemain(trans) > 1) {
                            DecreteRemain(trans);
                            var newTrans = Instantiate<Transform>(trans);
                            // The clone's buttons are rebound so clicks report the clone rather
                            // than the pool card.
                            var oldBtns = newTrans.GetComponentsInChildren<Button>();
                            Array.ForEach(oldBtns, btn => {
                                btn.onClick.RemoveAllListeners();
                                btn.onClick.AddListener(() => {
                                    ButtonClicked(newTrans);
                                });
                            });
                            // Instantiate appends "(Clone)" to the name; trimming restores the
                            // plain number that SortCards and GetCardArray parse.
                            newTrans.name = TrimClone(newTrans.name);
                            newTrans.SetParent(chair0CardContainer, false);
                            SortCards(chair0CardContainer);
                            SetRemainActive(newTrans, false);
                        } else {
                            trans.SetParent(chair0CardContainer, false);
                            SortCards(chair0CardContainer);
                            SetRemainActive(trans, false);
                        }
                    }
                } else
                if (chair1Toggle.isOn) {
                    int maxCard = bankerChairId == 1 ? 14 : 13;
                    if (chair1CardContainer.childCount < maxCard) {
                        if (GetRemain(trans) > 1) {
                            DecreteRemain(trans);
                            var newTrans = Instantiate<Transform>(trans);
                            var oldBtns = newTrans.GetComponentsInChildren<Button>();
                            Array.ForEach(oldBtns, btn => {
                                btn.onClick.RemoveAllListeners();
                                btn.onClick.AddListener(() => {
                                    ButtonClicked(newTrans);
                                });
                            });
                            newTrans.name = TrimClone(newTrans.name);
                            newTrans.SetParent(chair1CardContainer, false);
                            SortCards(chair1CardContainer);
                            SetRemainActive(newTrans, false);
                        } else {
                            trans.SetParent(chair1CardContainer, false);
                            SortCards(chair1CardContainer);
                            SetRemainActive(trans, false);
                        }
                    }
                } else if (baoToggle.isOn) {
                    // The bao slot keeps one card: the old one is replaced, and the pool count is
                    // not lowered. The new copy keeps its "(Clone)" name, which GetOpenCardData
                    // trims.
                    if (baoCardContainer.childCount != 0) {
                        Transform oldTrans = baoCardContainer.GetChild(0);
                        Destroy(oldTrans.gameObject);
                    }

                    var newTrans = Instantiate<Transform>(trans);
                    SetRemainActive(newTrans, false);
                    newTrans.SetParent(baoCardContainer, false);
                    var oldBtns = newTrans.GetComponentsInChildren<Button>();
                    Array.ForEach(oldBtns, btn => {
                        btn.onClick.RemoveAllListeners();
                        btn.onClick.AddListener(() => {
                            ButtonClicked(newTrans);
                        });
                    });
                }
            }
            UpdateCardCount();
        }
        else {
            // In touch mode only pool cards respond, and only while the touch group is
            // interactable.
            if (trans.parent == cardContainer) {
                if (touchCardGroup.interactable == false) {
                    return;
                }
                // The previous pick goes back to the pool first, so the touch container holds at
                // most one card.
                if (touchContainer.childCount != 0) {
                    Transform firstTrans = touchContainer.GetChild(0);
                    if (!ChildContains(cardContainer, firstTrans.name)) {
                        firstTrans.SetParent(cardContainer, false);
                        SetRemain(firstTrans, 1);
                        SetRemainActive(firstTrans, true);
                    } else {
                        var instance = cardContainer.Find(firstTrans.name);
                        IncreteRemain(instance);
                        Destroy(firstTrans.gameObject);
                    }
                    
                }
                // Same copy-or-move rule as dealing into a hand.
                if (GetRemain(trans) > 1) {
                    DecreteRemain(trans);
                    var newTrans = Instantiate<Transform>(trans);
                    newTrans.name = TrimClone(newTrans.name);
                    newTrans.SetParent(touchContainer, false);
                    SetRemainActive(newTrans, false);
                } else {
                    trans.SetParent(touchContainer, false);
                    SetRemainActive(trans, false);
                }
                // One sort here puts a returned card back in order as well.
                SortCards(cardContainer);
            }
        }
        
    }
    /// <summary>
    /// Linear search of direct children by exact name.
    /// </summary>
    bool ChildContains(Transform p, string name) {
        foreach (Transform child in p) {
            if (child.name == name) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Expects s to contain "(Clone)" and returns the part before it, e.g. "7(Clone)" gives "7".
    /// </summary>
    string TrimClone(string s) {
        var index = s.IndexOf("(Clone)");
        return s.Remove(index);
    }

    /// <summary>
    /// Reads the count from the Text on the card's Remain child.
    /// </summary>
    int GetRemain(Transform t) {
        return Convert.ToInt32(t.FindChild("Remain").GetComponent<Text>().text);
    }

    void SetRemain(Transform t, int s) {
        SetRemain(t,s.ToString());
    }

    void SetRemain(Transform t, string s) {
        t.FindChild("Remain").GetComponent<Text>().text = s;
    }

    /// <summary>
    /// Counts live only in the label text, so each change is a parse followed by a rewrite.
    /// </summary>
    void DecreteRemain(Transform t) {
        int remain = GetRemain(t) - 1;
        SetRemain(t, remain);
    }
    void IncreteRemain(Transform t) {
        int remain = GetRemain(t) + 1;
        SetRemain(t, remain);
    }

    void SetRemainActive(Transform t, bool show) {
        t.FindChild("Remain").gameObject.SetActive(show);
    }

    /// <summary>
    /// Orders children by numeric name, e.g. "12", "3", "7" become 3, 7, 12, where a string sort
    /// would put "12" first; every child name must parse as an integer.
    /// </summary>
    void SortCards(Transform container) {
        var list = new List<CardItem>();
        for (int i = 0; i < container.childCount; i++) {
            list.Add(new CardItem() { card = container.GetChild(i), cardValue = Convert.ToInt32(container.GetChild(i).name)});
        }
        list.Sort((i1,i2)=> { 
           return  i1.cardValue.CompareTo(i2.cardValue);
        });
        
        for (int i = 0; i < list.Count; i++) {
            list[i].card.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Each click builds the panel if needed and toggles its visibility.
    /// </summary>
    void OnGUI() {
        if (GUI.Button(new Rect(0f, 250f, 60f, 50f), active)) {
            Initialize();
            actived = !actived;
            if (generated != null) {
                generated.SetActive(actived);
            }
        }
    }

    /// <summary>
    /// Needs Initialize to have run, since infoText is found there.
    /// </summary>
    public void SetSelfChairId(int id) {
        selfChairId = id;
        infoText.text = "本方椅子id:" + id;
    }

    /// <summary>
    /// When chair 0's banker toggle is on and it holds 14 cards, its last (highest, as the hand is
    /// sorted) card becomes bankAddCard and the hand is cut to 13; likewise for chair 1. Otherwise
    /// bankAddCard stays -1; baoCard is 255 for an empty slot, and byCard is set to null.
    /// </summary>
    OpenCardData GetOpenCardData(bool validateCheck = true) {
        int[] chair0 = GetCardArray(chair0CardContainer);
        int[] chair1 = GetCardArray(chair1CardContainer);
        int bankAddCard = -1;
        if (chair0banker.isOn && chair0CardContainer.childCount == 14) {
            bankAddCard = chair0[13];
            var hand = new int[13];
            for (int i = 0; i < 13; i++) {
                hand[i] = chair0[i];
            }
            chair0 = hand;
        } else
         if (chair1banker.isOn && chair1CardContainer.childCount == 14) {
            bankAddCard = chair1[13];
            
            var hand = new int[13];
            for (int i = 0; i < 13; i++) {
                hand[i] = chair1[i];
            }
            chair1 = hand;
        }

        OpenCardData data = new OpenCardData() {
            banker = bankerChairId,
            baoCard = baoCardContainer.childCount != 0 ? Convert.ToInt32(TrimClone(baoCardContainer.GetChild(0).name)) : 255,
            byCard = null,
            chair0 = chair0,
            chair1 = chair1,
            bankAddCard = bankAddCard,
        };
        return data;
    }
    /// <summary>
    /// Takes one copy of the card named by cardValue out of the pool: lowers its count, or destroys
    /// it at the last copy; a card not in the pool is ignored.
    /// </summary>
    public void RemoveCard(int cardValue) {
        Transform t = cardContainer.FindChild(cardValue.ToString());
        if (t != null) {
            var cardRemain = GetRemain(t);
            if (cardRemain > 1) {
                DecreteRemain(t);
            } else {
                Destroy(t.gameObject);
            }
        }
    }

    /// <summary>
    /// Destroy is deferred, so GetChild(0) still returns the picked card when its name is read
    /// below; chairId is 0 when chair 0's toggle is on, else 1.
    /// </summary>
    TouchCard GetTouchCardData() {
        Destroy(touchContainer.GetChild(0).gameObject);
        TouchCard result = new TouchCard() {
            chairId = chair0Touching.isOn ? 0 : 1,
            needCard = Convert.ToInt32(touchContainer.GetChild(0).name)
        };
        return result;
    }

    /// <summary>
    /// Values come in sibling order, so a sorted hand gives an ascending array.
    /// </summary>
    int[] GetCardArray(Transform container) {
        int[] result = new int[container.childCount];
        for (int i = 0; i < container.childCount; i++) {
            result[i] = Convert.ToInt32(container.GetChild(i).name);
        }
        return result;
    }


    /// <summary>
    /// Builds the panel on first use; enabling the component also lets OnGUI draw its button again.
    /// </summary>
    public void Open() {
        Initialize();
        this.enabled = true;
    }

    /// <summary>
    /// Disabling stops OnGUI; the panel is hidden only if shown, keeping actived in step.
    /// </summary>
    public void Close() {
        this.enabled = false;
        if (generated.activeSelf) {
            actived = !actived;
            generated.SetActive(actived);
        }
    }
}
/// <summary>
/// Pack = 1 removes padding: the 11-byte Header followed by the 4-byte tag, 15 bytes in all.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct GameDataHeader
{
	public Header header;
	public int tag;
};

/// <summary>
/// Packed size is 1 + 4 + 4 + 2 = 11 bytes, laid out in field order.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Header {
	public Byte m_NodeType;//标记类型:0x01手机客户端 0x02电脑客户端
	public UInt32 m_NodeID;//标记客户端号
	public UInt32 m_Reserve;//保留
	public UInt16 m_Command;//命令
}

/*----------------->>>HEAD_BASE 包头约义. 11字节<<<-------------------*/
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct HEAD_BASE  //包头
{
	public byte     iTargetType;//接收端类型,0表示为客户端包, 1表示为机器人包
	public ushort   iServerID;//如果此表示为客户端包, 则此数据无效
	public ushort   reve;
	public uint     dwReserve;
	public ushort   nCommand; // 命令码
};

enum NODE_TYPE //节点类型
{
	NODE_TYPE_HALL = 0x01,//大厅
	NODE_TYPE_PS = 0x02,//PS节点
	NODE_TYPE_MC = 0x03,//匹配节点
	NODE_TYPE_GS = 0x04,//游戏服务节点
	NODE_TYPE_CC = 0x05,//创建房间节点
	NODE_TYPE_CS = 0x06,//战绩服务器节点
	NODE_TYPE_SG = 0x07,//签到节点
	NODE_TYPE_IS = 0x08,//统计节点
	NODE_TYPE_DBE = 0x09,//DB节点
	NODE_TYPE_CHAT = 0x0A,//聊天服
    NODE_TYPE_GD = 0x27,

};

/// <summary>
/// Filled by GetOpenCardData: banker is 0 or 1, card values run 0 to 18, and baoCard 255 or
/// bankAddCard -1 mark an absent card.
/// </summary>
public class OpenCardData {
    public int banker;
    public int baoCard;
    public int[] byCard;
    public int[] chair0;
    public int[] chair1;
    public int bankAddCard;
}

/// <summary>
/// Filled by GetTouchCardData: chairId is 0 or 1 and needCard is the picked card's value.
/// </summary>
public class TouchCard {
    public int chairId;
    public int needCard;
}
