/*
 * Displays one area's character in the pub with its equipped name tag, house, floor and
 * decoration, plus a fading speech bubble. SetArea hands the display from the previous character
 * to the new one by swapping sorting layers and height, then applies each item through SetItem.
 * SetItem records the choice in equipItem and updates the matching renderer. OnDisable reapplies
 * the character's own items, and characters on adventure have these props hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;
using TapjoyUnity;

public class PubArea : MonoBehaviour
{
    public Text nameText;

    public CanvasGroup talkGroup;
    public Text talkText;
    public RectTransform talkTail;
    /// <summary>
    /// Seconds the bubble stays shown; Update counts it down every frame.
    /// </summary>
    float talkTimer = 0f;

    public SpriteRenderer nameTag, house, floor;
    public SkeletonAnimation deco;
    public Area area;
    public Dictionary<string, int> equipItem;
    public CostumePanel costumePanel;

    private void Update()
    {
        talkTimer -= Time.deltaTime;
        if (talkTimer > 0f)
        {
            if (talkGroup.alpha < 1f)
            {
                // At 5 alpha per second, a full fade takes 0.2 seconds. The tail follows the
                // character, so a local x of 0.5 places it at 100.
                talkGroup.alpha += Time.deltaTime * 5f;
            }
            talkTail.anchoredPosition = new Vector2(area.cheeze.localTransform.localPosition.x * 200f, talkTail.anchoredPosition.y);
        }
        else
        {
            if (talkGroup.alpha > 0f)
            {
                talkGroup.alpha -= Time.deltaTime * 5f;
                // The bubble object is deactivated only once it has fully faded out.
                if (talkGroup.alpha <= 0f)
                {
                    talkGroup.gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnDisable()
    {
        // On disable, the character's stored items are reapplied, including the costume on the
        // character itself.
        if (area != null)
        {
            SetItem("costume", area.cheeze.costume);
            SetItem("nametag", area.cheeze.nametag);
            SetItem("floor", area.cheeze.floor);
            SetItem("deco", area.cheeze.deco);
            SetItem("house", area.cheeze.house);
        }
        if (area != null && area.cheeze.status == Cheeze.STATUS_TYPE.ADVENTURE)
        {
            nameTag.gameObject.SetActive(false);
            nameText.gameObject.SetActive(false);
            house.gameObject.SetActive(false);
            floor.gameObject.SetActive(false);
            deco.gameObject.SetActive(false);
        }
    }

    public void SetArea(Area _area)
    {
        // Returns the previously shown character to the Cheeze layer and ground height before
        // taking the new one.
        if (area != null)
        {
            area.SetItem("costume", area.cheeze.costume);
            area.cheeze.GetComponent<Renderer>().sortingLayerName = "Cheeze";
            area.cheeze.localTransform.localPosition = new Vector3(area.cheeze.localTransform.localPosition.x, 0f, 0f);
        }
        
        area = _area;
        // The new character is drawn on the UI layer and lifted to y 0.25 while it is shown here.
        area.cheeze.GetComponent<Renderer>().sortingLayerName = "UI";
        area.cheeze.localTransform.localPosition = new Vector3(area.cheeze.localTransform.localPosition.x, 0.25f, 0f);

        nameText.text = area.cheeze.GetName();
        SetItem("costume", area.cheeze.costume);
        SetItem("nametag", area.cheeze.nametag);
        SetItem("house", area.cheeze.house);
        SetItem("floor", area.cheeze.floor);
        SetItem("deco", area.cheeze.deco);
        // An open costume panel is notified through ChangeArea.
        if (costumePanel.isActiveAndEnabled)
        {
            costumePanel.ChangeArea();
        }
        if (area.cheeze.status == Cheeze.STATUS_TYPE.ADVENTURE)
        {
            nameTag.gameObject.SetActive(false);
            nameText.gameObject.SetActive(false);
            house.gameObject.SetActive(false);
            floor.gameObject.SetActive(false);
            deco.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Requires area to be set, because every branch after the bookkeeping reads area or its
    /// character. Unknown item names are only recorded.
    /// </summary>
    public void SetItem(string item, int index)
    {
        if (equipItem == null) { equipItem = new Dictionary<string, int>(); }
        if (!equipItem.ContainsKey(item)) { equipItem.Add(item, index); }
        equipItem[item] = index;
        if (item.Equals("costume"))
        {
            // Index 5 selects the skin named costume_005.
            area.cheeze.SetCostume(string.Format("costume_{0:D3}", index));
        }
        else if (item.Equals("nametag"))
        {
            // Index 0 hides the tag and its text, but the sprite is still looked up.
            nameTag.gameObject.SetActive(index > 0);
            nameText.gameObject.SetActive(nameTag.gameObject.activeSelf);
            nameTag.sprite = area.GetItemSprite(item, index);
        }
        else if (item.Equals("house"))
        {
            house.gameObject.SetActive(index > 0);
            house.sprite = area.GetItemSprite(item, index);
        }
        else if (item.Equals("floor"))
        {
            floor.gameObject.SetActive(index > 0);
            floor.sprite = area.GetItemSprite(item, index);
        }
        else if (item.Equals("deco"))
        {
            // Unlike the other slots, the deco object stays active even for index 0, where it gets
            // an empty skeleton.
            deco.gameObject.SetActive(true);
            if (index > 0)
            {
                Google2u.ItemDecoOrderRow orderRow = null;
                // Index 1 uses the character's own decoration asset and order row, while higher
                // indices use shared ones; for example, 12 loads
                // chz_default/item_012/deco_012_SkeletonData.
                if (index == 1)
                {
                    orderRow = Google2u.ItemDecoOrder.Instance.GetRow(string.Format("{0}_deco_{1:D3}", area.cheeze.name, index));
                    deco.skeletonDataAsset = Resources.Load<SkeletonDataAsset>(string.Format("{0}/{0}_deco_SkeletonData", area.cheeze.name));
                }
                else
                {
                    orderRow = Google2u.ItemDecoOrder.Instance.GetRow(string.Format("deco_{0:D3}", index));
                    deco.skeletonDataAsset = Resources.Load<SkeletonDataAsset>(string.Format("chz_default/item_{0:D3}/deco_{0:D3}_SkeletonData", index));
                }

                deco.Initialize(true);
                deco.state.SetAnimation(0, string.Format("deco_{0:D3}", index), true);
                deco.GetComponent<Renderer>().sortingLayerName = "UI";
                // The decoration is drawn relative to the character: a row order of 2 over a
                // character order of 10 gives 12.
                deco.GetComponent<Renderer>().sortingOrder = orderRow._DecoOrder + area.cheeze.GetComponent<Renderer>().sortingOrder;
            }
            else
            {
                deco.skeletonDataAsset = null;
                deco.Initialize(true);
            }
        }
    }
}
