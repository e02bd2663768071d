/*
 * Runs a timed tap-to-juggle minigame. A character walks back and forth and tosses items upward,
 * and the player taps items to knock them back up for one point each. An item that collides with
 * this object's collider is removed, and outside fever that stuns the character for three seconds.
 * Reset must run first, because it builds the per-slot physics caches that Pause, Resume and Tick
 * index. Tick drives each frame: level thresholds, the five-second fever phase held in feverTime
 * and feverGroup.interactable, the penalty blink, walking, throwing, arrows and input, which
 * TouchEvent turns into hits. itemArray, itemRigid, arrowArray and effectArray are parallel arrays
 * that share one index per item slot.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class Minigame_02 : MinigameCommon
{
    private enum ITEM_CODE
    {
        ITEM,
        FEVER
    }
    
    private enum ITEM_STATE
    {
        READY,
        THROW,
        OUT
    }

    /// <summary>
    /// Character that throws the items. Its local z serves only as a walking-direction flag
    /// (positive walks right, negative walks left), and its skeleton red channel is read back to
    /// drive the penalty blink.
    /// </summary>
    public SkeletonAnimation chz;
    /// <summary>
    /// Fever overlay. interactable marks fever as fully on: it is set once alpha reaches 1 and
    /// cleared once alpha fades back to 0. alpha is the fade itself.
    /// </summary>
    public CanvasGroup feverGroup;
    /// <summary>
    /// Seconds of fever left. Fever sets it to 5, and Tick counts it down only while the overlay is
    /// interactable.
    /// </summary>
    private float feverTime;
    /// <summary>
    /// Number of leading item slots thrown outside fever: 1, 2 or 3 by level. Fever throws use
    /// every slot.
    /// </summary>
    private int itemCount;
    /// <summary>
    /// Penalty blink direction: true while darkening toward 0.5, false while brightening back to 1.
    /// </summary>
    private bool blink;
    /// <summary>
    /// Seconds of stun left after a drop. While it is positive there are no normal throws or
    /// walking, and the character blinks in the condition animation.
    /// </summary>
    private float paneltyTime;
    /// <summary>
    /// Cooldown between throws: 0.5 s normally and 0.2 s in fever. Because it is set inside the
    /// throw loops, no second item launches in the same frame.
    /// </summary>
    private float throwDelay;
    
    public Sprite feverSprite;
    public Sprite[] itemSprite;

    public RectTransform itemGroup;
    public RectTransform[] arrowArray;
    public RectTransform[] itemArray;
    public RectTransform[] effectArray;
    public Animator effect;

    /// <summary>
    /// Cached Rigidbody2D for each item slot, filled once by Reset.
    /// </summary>
    private Rigidbody2D[] itemRigid;
    /// <summary>
    /// Linear and angular velocity for each slot, saved by Pause and restored by Resume.
    /// </summary>
    private Vector2[] itemPauseVec;
    private float[] itemPauseVecAngle;

    public override void Reset()
    {
        // The caches are built only on the first Reset and reused afterwards, so itemArray has to
        // keep the same length between rounds.
        if (itemRigid == null)
        {
            itemRigid = new Rigidbody2D[itemArray.Length];
            for (int i = 0; i < itemArray.Length; i++)
            {
                itemRigid[i] = itemArray[i].GetComponent<Rigidbody2D>();
            }
        }

        if (itemPauseVec == null)
        {
            itemPauseVec = new Vector2[itemArray.Length];
        }

        if (itemPauseVecAngle == null)
        {
            itemPauseVecAngle = new float[itemArray.Length];
        }
        
        // Random.Range with ints excludes the upper bound, so an area from 0 to openArea-1 is
        // picked. Its character's skeleton data and skin are copied onto chz.
        Area area = AreaManager.instance.GetArea(UnityEngine.Random.Range(0, AreaManager.instance.openArea));
        chz.skeletonDataAsset = area.cheeze.spine.skeletonDataAsset;
        chz.Initialize(true);
        chz.skeleton.SetSkin(area.cheeze.spine.skeleton.skin.name);
        chz.skeleton.SetToSetupPose();
        chz.state.SetAnimation(0, "idle_01", true);
        paneltyTime = 0.0f;

        index = 2;
        // The round lasts 60 seconds. With goal 100, Tick's level thresholds fall at 20, 60 and
        // 100 points.
        timer = 60.0f;
        score = 0;
        level = 0;
        goal = 100;
        // level starts at 0, so this LevelUp lands on level 1: one item and no reward.
        LevelUp();
        feverTime = 0.0f;
        feverGroup.interactable = false;
        feverGroup.alpha = 0.0f;
        
        // Freezes any item bodies still active from an earlier round until Resume.
        Pause();
    }

    /// <summary>
    /// Advances level and sets the thrown slot count and the reward. Level 4 only raises the reward
    /// and keeps itemCount at 3. Levels above 4 change nothing but the counter.
    /// </summary>
    public override void LevelUp()
    {
        level++;
        switch (level)
        {
            case 1:
                itemCount = 1;
                reward = 0;
                break;
            case 2:
                itemCount = 2;
                reward = 3;
                break;
            case 3:
                itemCount = 3;
                reward = 6;
                break;
            case 4:
                reward = 9;
                break;
        }
    }

    public override void Over()
    {
        Pause();
        // Undoes any penalty darkening so the end animation shows at full color.
        chz.skeleton.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
        
        // A level above 1 means at least the first threshold was reached (20 points with goal
        // 100), so the character cheers; otherwise it plays condition.
        if (level > 1)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("cheer_loud");
            chz.state.SetAnimation(0, "cheers", true);
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("mg_01_stress");
            chz.state.SetAnimation(0, "condition", true);
        }
    }

    public override void Resume()
    {
        // Only active items are restored, each taking back the velocity and spin saved by the last
        // Pause.
        for (int i = 0; i < itemArray.Length; i++)
        {
            if (itemArray[i].gameObject.activeSelf)
            {
                itemRigid[i].isKinematic = false;
                itemRigid[i].velocity  = itemPauseVec[i];
                itemRigid[i].angularVelocity = itemPauseVecAngle[i];
            }
        }
    }

    /// <summary>
    /// A kinematic body still moves at its velocity, so velocity and spin are saved for Resume
    /// and then zeroed. A body already paused keeps what was saved.
    /// </summary>
    public override void Pause()
    {
        for (int i = 0; i < itemArray.Length; i++)
        {
            if (itemArray[i].gameObject.activeSelf && !itemRigid[i].isKinematic)
            {
                itemPauseVec[i] = itemRigid[i].velocity;
                itemPauseVecAngle[i] = itemRigid[i].angularVelocity;
                itemRigid[i].isKinematic = true;
                itemRigid[i].velocity = Vector2.zero;
                itemRigid[i].angularVelocity = 0.0f;
            }
        }
    }

    public override void Tick()
    {
        // The thresholds are checked in level order, so at most one level is gained per frame.
        // Level 1 moves on at 20 points and level 2 at 60, and both start fever; level 3 moves on
        // at 100 without fever.
        if (level == 1 && score >= goal * 0.2)
        {
            LevelUp();

            Fever();
        }
        else if (level == 2 && score >= goal * 0.6)
        {
            LevelUp();

            Fever();
        }
        else if (level == 3 && score >= goal)
        {
            LevelUp();
        }

        //chz
        if (!feverGroup.interactable)
        {
            // This branch covers fever fading in (feverTime above 0 while the overlay is not yet
            // interactable) and normal play. The else branch covers fever fully on and fever
            // fading out.
            if (feverTime > 0)
            {
                // At 2 alpha per second the fade in takes about half a second. The early return
                // skips the timer, the cooldown, the arrows and input, so the round clock stops
                // for those frames.
                if (feverGroup.alpha < 1.0f)
                {
                    feverGroup.alpha += Time.deltaTime * 2.0f;
                }
                else
                {
                    feverGroup.interactable = true;
                }

                return;
            }
            else
            {
                // At 4 per second, one swing of the red channel between 1 and 0.5 takes 0.125 s. A
                // full dark-light cycle takes 0.25 s, so a 3 s penalty gives about twelve blinks.
                // All three channels take the same value, so the tint is grey.
                paneltyTime -= Time.deltaTime;   
            
                if (paneltyTime > 0.0f)
                {
                    if (blink)
                    {
                        if (chz.skeleton.r > 0.5f)
                        {
                            chz.skeleton.SetColor(new Color(chz.skeleton.r - Time.deltaTime * 4.0f, 
                                chz.skeleton.r - Time.deltaTime * 4.0f,
                                chz.skeleton.r - Time.deltaTime * 4.0f, 1.0f));
                        }
                        else
                        {
                            blink = !blink;
                        }
                    }
                    else
                    {
                        if (chz.skeleton.r < 1.0f)
                        {
                            float value = chz.skeleton.r + Time.deltaTime * 4.0f;
                            // Clamping lets the channel land exactly on 1, so the else branch can
                            // flip the direction.
                            value = (value > 1.0f ? 1.0f : value);
                            chz.skeleton.SetColor(new Color(value, value, value, 1.0f));
                        }
                        else
                        {
                            blink = !blink;
                        }
                    }
                }

                // Holds condition for the whole penalty. When the penalty runs out, the character
                // switches back to idle and loses any leftover darkening.
                if (paneltyTime > 0.0f && !chz.AnimationName.Equals("condition"))
                {
                    chz.state.SetAnimation(0, "condition", true);
                }
                else if (paneltyTime <= 0.0f && chz.AnimationName.Equals("condition"))
                {
                    chz.state.SetAnimation(0, "idle_01", true);
                    chz.skeleton.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
                }
            
                // feverTime is already at most 0 in this branch, so walking depends only on the
                // penalty being over.
                if (feverTime <= 0.0f && paneltyTime <= 0.0f)
                {
                    // idle_01 turns into a walk on the next frame, in the direction held in z, for
                    // example z = 1 gives walk_r.
                    if (chz.AnimationName.Equals("idle_01"))
                    {
                        if (chz.transform.localPosition.z > 0.0f)
                        {
                            chz.state.SetAnimation(0, "walk_r", true);
                        }
                        else
                        {
                            chz.state.SetAnimation(0, "walk_l", true);
                        }
                    }

                    // The walk bounces between x = 200 and x = -200. z flips between 1 and -1 to
                    // record the new direction.
                    if (chz.transform.localPosition.z > 0.0f)
                    {
                        if (chz.transform.localPosition.x > 200)
                        {
                            chz.state.SetAnimation(0, "walk_l", true);
                            chz.transform.localPosition = 
                                new Vector3(chz.transform.localPosition.x, chz.transform.localPosition.y, -1.0f);
                        }
                    }
                    else if (chz.transform.localPosition.z < 0.0f)
                    {
                        if (chz.transform.localPosition.x < -200)
                        {
                            chz.state.SetAnimation(0, "walk_r", true);
                            chz.transform.localPosition = 
                                new Vector3(chz.transform.localPosition.x, chz.transform.localPosition.y, 1.0f);
                        }
                    }

                    // Moves 100 units per second along x in the z direction. While cheers plays
                    // after a throw, no walk animation is playing, so the character stands still.
                    if (chz.AnimationName.Contains("walk"))
                    {
                        chz.transform.localPosition += 
                            new Vector3(100.0f * Time.deltaTime * (chz.transform.localPosition.z > 0.0f ? 1 : -1), 0.0f);   
                    }
                }
            
                //item
                for (int i = 0; i < itemCount; i++)
                {
                    // Only the first itemCount slots are thrown. A slot is refilled once its item
                    // is gone and the cooldown has run out.
                    if (paneltyTime <= 0.0f && !itemArray[i].gameObject.activeSelf && throwDelay <= 0.0f)
                    {
                        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("fruits_throw");

                        chz.state.SetAnimation(0, "cheers", false);
                        chz.state.AddAnimation(0, "idle_01", true, 0.0f);
                    
                        throwDelay = 0.5f;
                        itemArray[i].gameObject.SetActive(true);
                        // Items launch 50 units above the character. The cheer plays once, then
                        // idle_01 is queued.
                        itemArray[i].localPosition = chz.transform.localPosition + new Vector3(0.0f, 50.0f);
                        // Outside fever each slot gets its own sprite back, replacing the fever
                        // sprite that Fever set.
                        itemArray[i].GetComponent<Image>().sprite = itemSprite[i];

                        // The direction is randAngle radians from straight up, within ±0.3. (sin,
                        // cos) is already unit length, so the speed is 12 plus 1 to 2. For
                        // example, randAngle 0.3 with an extra 1.5 gives (0.296, 0.955) × 13.5 ≈
                        // (4.0, 12.9).
                        float randAngle = Random.Range(-0.3f, 0.3f);
                        Vector2 vec = new Vector2(Mathf.Sin(randAngle), Mathf.Cos(randAngle));
                        itemRigid[i].velocity = vec.normalized * 12.0f + vec.normalized * Random.Range(1.0f, 2.0f);
                    }
                }
            }
        }
        else
        {
            // Once feverTime runs out, the overlay fades at 2 alpha per second while items keep
            // being thrown. When alpha reaches 0 the character goes idle, the penalty is cleared
            // and every item is switched off, so normal play restarts with no items in flight.
            if (feverTime <= 0)
            {
                if (feverGroup.alpha > 0.0f)
                {
                    feverGroup.alpha -= Time.deltaTime * 2.0f;
                }
                else
                {
                    feverGroup.interactable = false;
                    chz.state.SetAnimation(0, "idle_01", true);
                    paneltyTime = 0.0f;
                    for (int i = 0; i < itemArray.Length; i++)
                    {
                        itemArray[i].gameObject.SetActive(false);
                    }
                    
                    return;
                }
            }
            
            feverTime -= Time.deltaTime;

            // Fever throws use every slot, not only itemCount, every 0.2 s. They keep the fever
            // sprite because no sprite is set here.
            for (int i = 0; i < itemArray.Length; i++)
            {
                if (!itemArray[i].gameObject.activeSelf && throwDelay <= 0.0f)
                {
                    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("fruits_throw");
                    
                    throwDelay = 0.2f;
                    itemArray[i].gameObject.SetActive(true);
                    itemArray[i].localPosition = chz.transform.localPosition + new Vector3(0.0f, 50.0f);
                    float randAngle = Random.Range(-0.3f, 0.3f);
                    Vector2 vec = new Vector2(Mathf.Sin(randAngle), Mathf.Cos(randAngle));
                    itemRigid[i].velocity = vec.normalized * 12.0f + vec.normalized * Random.Range(1.0f, 2.0f);
                }
            }
        }

        // Reached in normal play and in fever, but not during the fade in or on the frame fever
        // ends.
        timer -= Time.deltaTime;
        throwDelay -= Time.deltaTime;
        
        for (int i = 0; i < itemArray.Length; i++)
        {
            if (itemArray[i].gameObject.activeSelf)
            {
                // While fever is fully on, each slot's effect follows its item so the fever hit
                // animation plays on it.
                if (feverGroup.interactable)
                    effectArray[i].anchoredPosition = itemArray[i].anchoredPosition;
                
                // Above y 450 an item gets its arrow, which follows the item's x and keeps its own
                // y.
                if (itemArray[i].localPosition.y >= 450.0f && !arrowArray[i].gameObject.activeSelf)
                {
                    arrowArray[i].gameObject.SetActive(true);
                }
                else if (itemArray[i].localPosition.y < 450.0f && arrowArray[i].gameObject.activeSelf)
                {
                    arrowArray[i].gameObject.SetActive(false);
                }

                if (arrowArray[i].gameObject.activeSelf)
                {
                    arrowArray[i].localPosition = new Vector3(itemArray[i].localPosition.x, arrowArray[i].localPosition.y, 0.0f);   
                }
            }
            else
            {
                // Hides the arrows of removed items.
                if (arrowArray[i].gameObject.activeSelf)
                {
                    arrowArray[i].gameObject.SetActive(false);
                }
            }
        }
        
        //점수
        if (Application.isMobilePlatform)
        {
            // On mobile each touch is forwarded with its own phase. Only Began scores in
            // TouchEvent.
            for (int i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.touches[i];
                TouchEvent(touch.phase, touch.position);
            }
        }
        else
        {
            // The left mouse button maps to Began on the press frame, Moved while held and Ended
            // on release.
            if (Input.GetMouseButtonDown(0))
            {
                TouchEvent(TouchPhase.Began, Input.mousePosition);
            }
            else if (Input.GetMouseButton(0))
            {
                TouchEvent(TouchPhase.Moved, Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                TouchEvent(TouchPhase.Ended, Input.mousePosition);
            }
        }
    }

    /// <summary>
    /// Hit test for one press. The point is converted into itemGroup space and ignored outside
    /// ±half its size around the origin. Every active item whose centre lies within one item width
    /// of the point is hit, so overlapping items can each score on a single tap.
    /// </summary>
    private void TouchEvent(TouchPhase phase, Vector3 position)
    {
        if (phase == TouchPhase.Began)
        {
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                itemGroup, position, UIController.instance.uiCamera, out pos);   

            if (pos.x < -itemGroup.sizeDelta.x / 2.0f || pos.x > itemGroup.sizeDelta.x / 2.0f ||
                pos.y < -itemGroup.sizeDelta.y / 2.0f || pos.y > itemGroup.sizeDelta.y / 2.0f)
            {
                return;
            }

            for (int i = 0; i < itemArray.Length; i++)
            {
                if (itemArray[i].gameObject.activeSelf)
                {
                    var offset = itemArray[i].anchoredPosition - pos;
                    if (offset.sqrMagnitude < itemArray[i].sizeDelta.x * itemArray[i].sizeDelta.x)
                    {
                        if (!effect.isActiveAndEnabled)
                        {
                            effect.gameObject.SetActive(true);    
                        }
                        
                        effect.transform.localPosition = pos;
                        effect.Play("AdvenAttack", -1, 0.0f);
                        score++;

                        // The knock-back angle is offset.x / (1.25 × width), and offset is the
                        // item minus the tap, so tapping right of centre sends the item left. For
                        // width 100 and a tap 50 to the right: angle -0.4, direction (-0.389,
                        // 0.921), speed 9 to 10.
                        Vector2 normalVec = new Vector2(Mathf.Sin(offset.x / (itemArray[i].sizeDelta.x * 1.25f)), Mathf.Cos(offset.x / (itemArray[i].sizeDelta.x * 1.25f)));
                        itemRigid[i].velocity = 
                            normalVec.normalized * 8.0f + normalVec.normalized * Random.Range(1.0f, 2.0f);
                        // Fever hits play the slot's fever effect and a different sound, but still
                        // score one point.
                        if (feverGroup.interactable)
                        {
                            effectArray[i].GetComponent<Animator>().Play("Minigame02ItemFever");
                            DarkTonic.MasterAudio.MasterAudio.PlaySound("achievement");
                        }
                        else
                        {
                            DarkTonic.MasterAudio.MasterAudio.PlaySound("fruits_shooting");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Whatever touches this collider is switched off. For an item, that frees its slot for the
    /// next throw in Tick. Outside fever, a drop starts a 3 s penalty only if none is running, so
    /// drops during a penalty do not extend it.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!feverGroup.interactable && paneltyTime <= 0.0f)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("mg_01_stress");

            paneltyTime = 3.0f;
            chz.state.SetAnimation(0, "condition", true);
        }
        
        collision.collider.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears any penalty, gives every item the fever sprite and sets 5 s of fever. Tick then sees
    /// feverTime above 0 while the overlay is not yet interactable, and runs the fade in.
    /// </summary>
    private void Fever()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("cheer_loud");

        chz.state.SetAnimation(0, "cheers", true);
        
        paneltyTime = 0.0f;

        for (int i = 0; i < itemArray.Length; i++)
        {
            itemArray[i].GetComponent<Image>().sprite = feverSprite;
        }

        feverTime = 5.0f;
    }
}
