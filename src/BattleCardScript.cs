/*
 * Drives one battle card: Init deals it a face number and a corner value, and clicks on it are
 * sent either to a special-card choice or to selection. Selected cards are raised and kept in
 * BattleController.btl.orderList, numbered in click order. A card with number 5 opens the shared
 * special attack panel instead. The chosen attack is stored back on the card by
 * SpecialAttackNodeScript. BattleController.btl.IsDoing acts as a shared lock that the panel
 * clears and its node or close button sets again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;

public class BattleCardScript : MonoBehaviour
{
    /// <summary>
    /// True while the card's image is raised and the card sits in BattleController.btl.orderList;
    /// clickMove keeps the flag, the image offset and the list in step.
    /// </summary>
    public bool IsSelected = false;
    /// <summary>
    /// Selects the face sprite "base_&lt;CardNumber&gt;"; the value 5 is the one that makes
    /// SelectSpecialAttack open the special attack panel.
    /// </summary>
    public int CardNumber = 0;
    /// <summary> 左上黄色の数 </summary>
    public int LeftTopNum = 0;
    /// <summary>右下青色の数</summary>
    public int RightBottomNum = 0;
    /// <summary>個体値</summary>
    public int calcLevel = 1;
    /// <summary>持ち主</summary>
    public string owner = string.Empty;
    /// <summary>最初のやつフラグ(チュートリアル用)</summary>
    public bool first = false;
    /// <summary>
    /// Id of the special attack picked from the panel, with 0 meaning none; a nonzero value makes a
    /// later click ask to cancel the attack rather than simply deselect the card.
    /// </summary>
    public int spIdx = 0;

    public void onClickImage()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
        exeClickImage();
    }

    public void Init()
    {
        // Drops any panel link left on the card by SelectSpecialAttack, so a reused card starts
        // with no attack panel attached.
        if (this.gameObject.GetComponent<SwitchObjectView>() && this.gameObject.GetComponent<SwitchObjectView>().rtnObject() != null)
        {
            this.gameObject.GetComponent<SwitchObjectView>().removeObject();
        }
        this.gameObject.SetActive(true);
        Transform image = this.transform.FindChild("Image");
        Vector3 position = image.localPosition;
        //位置を戻しておく
        if (IsSelected == true)
        {
            if (this.owner == "p")
            {
                // Lowers the image by the amount clickMove raised it; owner still holds its
                // previous value here, because it is reassigned from the object name just below.
                image.localPosition = new Vector3(position.x, position.y + (IsSelected == true ? -Define.BATTLECARDS_MOVE_VALUE : Define.BATTLECARDS_MOVE_VALUE), position.z);
            }
        }
        IsSelected = false;
        //持ち主取得
        owner = this.name;
        // The card's level comes from whichever actor owns it, chosen by the name "p".
        calcLevel = this.owner == "p" ? BattleController.p_actor.level : BattleController.e_actor.level;
        //初期化フラグはすべておろす
        first = false;
        spIdx = 0;
        //チュートリアル判定
        string title = BattleController.btl.triggerCheckTutorial(string.Empty);
        if (title == "saisyo")
        {
            CardNumber = 1;
        }
        else if (title == "bikkurimaaku")
        {
            if (this.owner == "p")
            {
                CardNumber = 5;
            }
            else
            {
                CardNumber = 1;
            }
        }
        else
        {
            // The weights sum to 100, so each number's chance equals its weight in percent (1:
            // 30%, 2: 20%, 3: 10%, 4: 28%, 5: 12%), whatever order the entries are walked in.
            var weightList = new Dictionary<int, int>()
            {
                { 1, 30},
                { 4, 28},
                { 5, 12},
                { 2, 20},
                { 3, 10},
            };

            int totalWeight = 0;
            foreach (var item in weightList)
            {
                totalWeight += item.Value;
            } 

            // The integer overload excludes the upper bound, so randomValue is 0 to 99.
            var randomValue = UnityEngine.Random.Range(0, totalWeight);
            var checkValue = 0;
            var resultKey = 0;

            // Walks cumulative weights until randomValue falls below the running total; for
            // example, with the order as written, 45 passes 30 (key 1) and stops at 58, giving key
            // 4.
            foreach (var item in weightList)
            {
                checkValue += item.Value;
                resultKey = item.Key;

                if (randomValue < checkValue)
                {
                    break;
                }
            }
            CardNumber = resultKey;
        }

        // The integer Range(1, 6) yields 1 to 5, and both corners always get the same value.
        this.RightBottomNum = this.LeftTopNum = UnityEngine.Random.Range(1, 6);
        this.transform.FindChild("Image").FindChild("LeftTop").gameObject.GetComponent<Text>().text = LeftTopNum.ToString();
        this.transform.FindChild("Image").FindChild("RightBottom").gameObject.GetComponent<Text>().text = RightBottomNum.ToString();

        // Enemy cards show the "base_0" sprite, so their real face stays hidden until switchView.
        string CardName = owner == "p" ? "base_" + CardNumber.ToString() : "base_0";

        //パターンをセットする
        this.transform.FindChild("Image").GetComponent<Image>().sprite = Array.Find(BattleController.btl.sprite_card, sprite => sprite.name.Equals(CardName));
    }

    /// <summary>
    /// Overwrites both corner values with one number and refreshes their texts, without touching
    /// the face or the selection.
    /// </summary>
    public void changeNumber(int num)
    {
        LeftTopNum = num;
        RightBottomNum = num;
        this.transform.FindChild("Image").FindChild("LeftTop").gameObject.GetComponent<Text>().text = LeftTopNum.ToString();
        this.transform.FindChild("Image").FindChild("RightBottom").gameObject.GetComponent<Text>().text = RightBottomNum.ToString();
    }

    /// <summary>
    /// A selected card is first deselected through clickMove, which lowers it and removes it from
    /// the order list, and any chosen attack is dropped before the face changes.
    /// </summary>
    public void changePattern(int val)
    {
        if (IsSelected)
        {
            clickMove();
            if (spIdx > 0)
            {
                spIdx = 0;
            }
        }
        CardNumber = val;
        this.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Array.Find(BattleController.btl.sprite_card, sprite => sprite.name.Equals("base_" + CardNumber.ToString()));
    }

    /// <summary>
    /// Routes a click: first to an active special card choice, then to the special attack panel or
    /// cancel flow, and finally to toggling selection for player cards.
    /// </summary>
    private void exeClickImage()
    {
        // While a special card exists, clicks never select: a selected card ignores them, and an
        // unselected one only receives the special card's value if a choice is in progress.
        if (BattleSpecialCardScript.BtlSPCard != null)
        {
            if (IsSelected)
            {
                return;
            }
            else
            {
                if (BattleSpecialCardScript.BtlSPCard.IsChoosing)
                {
                    // The card takes the chosen special card's valu as its number and shows the
                    // matching face.
                    CardNumber = SingletonMonoBehaviour<GameData>.Instance.specialcard[BattleController.btl.SelectedSpecialCardNo].valu;
                    this.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Array.Find(BattleController.btl.sprite_card, sprite => sprite.name.Equals("base_" + CardNumber.ToString()));
                    BattleSpecialCardScript.BtlSPCard.endChoose();
                }
                return;
            }
        }
        // A card without SwitchObjectView has never opened the panel; the IsDoing lock stops it
        // while another card's panel is open.
        if (this.gameObject.GetComponent<SwitchObjectView>() == null)
        {
            if (BattleController.btl.IsDoing == false)
            {
                return;
            }
            SelectSpecialAttack();
        }
        else
        {
            if (this.gameObject.GetComponent<SwitchObjectView>().rtnObject() != null){
                // The panel was opened but no attack was chosen, so the click hides the panel and
                // toggles the card back down without asking.
                if (spIdx == 0)
                {
                    //クリック時に戻す
                    this.gameObject.GetComponent<SwitchObjectView>().deActive();
                    clickMove(this.gameObject);
                    return;
                }
                else
                {
                    if (BattleController.btl.IsDoing == false)
                    {
                        return;
                    }
                    // A chosen attack needs confirmation; only the yes button hides the panel,
                    // lowers the card and clears spIdx.
                    var msg = MainManager.Instance.scrMsgP();
                    msg.Init(true, true, false);
                    var hissatu = SingletonMonoBehaviour<GameData>.Instance.playerHissatsuAll[spIdx].name;
                    msg.txt.text = "必殺技「" + hissatu + "」を取り消します。よろしいですか？";
                    msg.yes.onClick.AddListener(() =>
                    {
                        //クリック時に戻す
                        this.gameObject.GetComponent<SwitchObjectView>().deActive();
                        clickMove(this.gameObject);
                        spIdx = 0;
                        msg.OnClickOkeyBtn();
                    });
                    return;
                }
            }
            else
            {
                if (BattleController.btl.IsDoing == false)
                {
                    return;
                }
                SelectSpecialAttack();
            }
        }
        //カードクリック時に戻す
        if (this.name.Contains("p"))
        {
            clickMove();
        }
    }

    public void switchIsSelected()
    {
        this.IsSelected = this.IsSelected ? false : true;
    }

    /// <summary>
    /// Marks the card selected without moving the image or touching the order list, shows the real
    /// face in place of "base_0", and activates every child of Image.
    /// </summary>
    public void switchView(bool bl = false)
    {
        IsSelected = true;
        GameObject image = this.transform.FindChild("Image").gameObject;
        image.GetComponent<Image>().sprite = Array.Find(BattleController.btl.sprite_card, sprite => sprite.name.Equals("base_" + CardNumber.ToString()));
        foreach (Transform t in image.transform)
        {
            t.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Sets IsDoing so the guards in exeClickImage pass, then replays a click; with spIdx still 0
    /// this hides the panel and lowers the card that was raised when the panel opened.
    /// </summary>
    public void cancelclick(GameObject obj)
    {
        BattleController.btl.IsDoing = true;
        obj.GetComponent<BattleCardScript>().onClickImage();
    }
    /// <summary>
    /// Opens the special attack panel for an unselected number-5 card and points every node in it
    /// at this card; other numbers do nothing here.
    /// </summary>
    private void SelectSpecialAttack()
    {
        if (IsSelected)
        {
            return;
        }
        if (CardNumber == 5)
        {
            BattleController.btl.triggerCheckTutorial("hissatsu");
            GameObject spec = null;
            //スペシャルアタックパネル作成
            BattleController.btl.IsDoing = false;
            foreach (Transform t in MainManager.Instance.ctrlBtl().gameObject.transform)
            {
                if (t.name == "SpecialAttackArea")
                {
                    t.gameObject.SetActive(true);
                    spec = t.gameObject;
                    break;
                }
            }
            if (this.gameObject.GetComponent<SwitchObjectView>() == null)
            {
                this.gameObject.AddComponent<SwitchObjectView>().setObject(spec);
            }
            else
            {
                this.gameObject.GetComponent<SwitchObjectView>().setObject(spec);
            }
            GameObject cont = spec.transform.FindChild("Contents").gameObject;
            // The panel is shared between cards, so old listeners are removed and close acts only
            // on the card that opened it last; during the battle tutorial close does nothing.
            spec.transform.FindChild("close").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            spec.transform.FindChild("close").gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (SingletonMonoBehaviour<GameData>.Instance.IsNeed_BtlTutorial == true)
                {
                    return;
                }

                spec.transform.FindChild("close").parent.gameObject.SetActive(false);
                cancelclick(this.gameObject);
            });
            // Nodes are built only the first time; after that the existing nodes are just
            // retargeted to this card.
            if (cont.transform.childCount <= 0)
            {
                foreach (GameData.SpecialAttack a in SingletonMonoBehaviour<GameData>.Instance.player[SingletonMonoBehaviour<MainManager>.Instance.selectPlayerId].sp.Values)
                {
                    // Only attacks flagged IsUse on the selected player get a node.
                    if (a.IsUse == false)
                    {
                        continue;
                    }
                    GameObject tmpNode = SingletonMonoBehaviour<MainManager>.Instance.InstantiateGameObject(Resources.Load("Prefabs/SpecialAttackNode") as GameObject, cont.transform);
                    foreach (Transform t in tmpNode.transform)
                    {
                        switch (t.name)
                        {
                            case "skill_name":
                                t.GetComponent<Text>().text = a.name;
                                break;
                            case "skill_detil":
                                t.GetComponent<Text>().text = a.explanation;
                                break;
                            case "skill_mp":
                                t.GetComponent<Text>().text = "MP" + a.costmp + "消費";
                                break;
                            case "skill_level":
                                t.GetComponent<Text>().text = "Lv." + a.level;
                                break;
                            default:
                                break;
                        }
                    }
                    var node = tmpNode.AddComponent<SpecialAttackNodeScript>();
                    tmpNode.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
                        node.clickNode();
                    });
                    node.idx = a.id;
                    node.card = this.gameObject;
                }
            }
            else
            {
                foreach (Transform t in cont.transform)
                {
                    var node = t.GetComponent<SpecialAttackNodeScript>();
                    node.card = this.gameObject;
                }
            }
        }
    }
    /// <summary>
    /// Moves the image down if the card is selected and up if not, flips IsSelected, then adds or
    /// removes this card in orderList without duplicates.
    /// </summary>
    private void clickMove(GameObject otherCard = null)
    {
        GameObject image;
        if (otherCard != null)
        {
            image = otherCard.transform.FindChild("Image").gameObject;
        }
        else
        {
            image = this.transform.FindChild("Image").gameObject;
        }
        Vector3 position = image.transform.localPosition;
        image.transform.localPosition = new Vector3(position.x, position.y + (IsSelected == true ? -Define.BATTLECARDS_MOVE_VALUE : Define.BATTLECARDS_MOVE_VALUE), position.z);
        this.switchIsSelected();
        if (IsSelected == true && BattleController.btl.orderList.Any(card => card == this.gameObject) == false)
        {
            BattleController.btl.orderList.Add(this.gameObject);
        }
        else if (IsSelected == false && BattleController.btl.orderList.Any(card => card == this.gameObject) == true)
        {
            BattleController.btl.orderList.Remove(this.gameObject);
        }
        // Renumbers every listed card's "no" badge from num_1 in list order; for example, removing
        // B from [A, B, C] leaves C showing num_2.
        for (int i = 0; i < BattleController.btl.orderList.Count; i++)
        {
            GameObject orderNo = BattleController.btl.orderList[i].transform.FindChild("no").gameObject;
            orderNo.GetComponent<Image>().sprite = Array.Find(BattleController.btl.sprite_card, sprite => sprite.name.Equals("num_" + (i + 1)));
        }
    }
    /// <summary>
    /// A button in the special attack panel that writes its attack id into the target card's spIdx
    /// and releases the IsDoing lock.
    /// </summary>
    public class SpecialAttackNodeScript : MonoBehaviour
    {
        public GameObject card;
        public int idx;
        public void clickNode()
        {
            this.card.GetComponent<BattleCardScript>().spIdx = this.idx;
            BattleController.btl.IsDoing = true;
            // The panel is hidden only when the node's grandparent is the SpecialAttackArea panel.
            if (this.transform.parent.parent.name.Contains("Area"))
            {
                this.transform.parent.parent.gameObject.SetActive(false);
            }
        }
    }
}
