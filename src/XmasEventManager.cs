/*
 * Runs the Christmas event in the scene while the Xmas UI reports it as available: a Santa who
 * flies across the view to be clicked, elves placed on random tiles to be collected, snowmen, and
 * placed Christmas objects. Saved progress lives in the XmasMissionData singleton, and this
 * component holds only scene objects and timers. Each frame Update advances the Santa and elf
 * cycles and rebuilds views when SnowmanDirty or XmasObjectsDirty is set, so code that changes
 * Snowmans or XmasObject must set the matching flag. Placing an object takes three calls in order:
 * OnDrawXmasTree records the gift id and asks for confirmation, YesForXmasTree switches to
 * placement mode, and PutXmasObject stores the object at a position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class XmasEventManager : Singleton<XmasEventManager>
{
    /// <summary>
    /// World units per second along the flight direction.
    /// </summary>
    public float SantaSpeed = 0.1f;
    public Vector3 StartPos;
    public Vector3 EndPos;
    /// <summary>
    /// True from the moment the gift interval has passed until the player clicks Santa; while
    /// false, Update only checks the interval.
    /// </summary>
    public bool SantaAppear;
    /// <summary>
    /// Starting true means that once Santa is due, a 30 second hidden rest comes before the first
    /// flight.
    /// </summary>
    public bool SantaRest = true;
    public Animator Santa;
    /// <summary>
    /// Seconds spent in the current rest or flight phase, reset to zero at each switch.
    /// </summary>
    public float SantaTimer;

    public List<GameObject> ElfList;
    /// <summary>
    /// Indexed in step with ElfList and read by OnClickElf, so a hidden or already collected elf
    /// ignores clicks.
    /// </summary>
    public List<bool> ElfActive;
    /// <summary>
    /// Countdown in seconds to the next elf placement; it starts at 0, so elves are placed on the
    /// first pass once a snowman exists.
    /// </summary>
    public float ElfRefrash = 0;

    /// <summary>
    /// Monster id given to the MonsterData created when a snowman is revived.
    /// </summary>
    public int SNOWMAN_ID = 50;
    public GameObject SnowmanPrefab;
    /// <summary>
    /// Scene object for each snowman, under the same keys as XmasMissionData.Snowmans.
    /// </summary>
    public Dictionary<int, GameObject> SnowmansObject = new Dictionary<int, GameObject>();
    public bool SnowmanDirty = true;

    public GameObject XmasTree;
    public GameObject XmasRainforestTree;
    public GameObject XmasFlower;
    /// <summary>
    /// Scene object for each placed Christmas object, keyed by the same position as
    /// XmasMissionData.XmasObject.
    /// </summary>
    public Dictionary<CustomVector3, GameObject> XmasObjectsView = new Dictionary<CustomVector3, GameObject>();
    public bool XmasObjectsDirty = true;

    /// <summary>
    /// Gift id chosen in OnDrawXmasTree and used later by PutXmasObject.
    /// </summary>
    public int CurrentXmasObjectID;

    // Use this for initialization
    void Start()
    {
        // Four entries, one for each elf slot that the refill rule in Update can fill.
        ElfActive.Add(false);
        ElfActive.Add(false);
        ElfActive.Add(false);
        ElfActive.Add(false);
    }

    // Update is called once per frame
    void Update()
    {
        // While the event is unavailable nothing below runs, not even hiding Santa or rebuilding
        // views.
        if (!Singleton<UIManager>.Instance.GetUIController<UIXmasMission>(UITAG.Xmas).IsXmasAvailable())
            return;

        // Outside gameplay Santa is hidden and the method returns before the elf and view steps,
        // so dirty flags wait until gameplay resumes.
        if (Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Gameplay)
        {
            Santa.gameObject.SetActive(false);
            return;
        }
        else
        {
            if (!SantaAppear)
            {
                // Santa is due once SantaInterval seconds have passed since LastGiftTime; for
                // example, an interval of 3600 with the last gift at 10:00 makes him due after
                // 11:00, local time.
                DateTime chockTime = Singleton<XmasMissionData>.Instance.LastGiftTime.AddSeconds(Singleton<XmasMissionData>.Instance.SantaInterval);
                if (chockTime < DateTime.Now)
                {
                    SantaAppear = true;

                    Santa.SetTrigger("Run");
                }
            }
            else
            {
                // Once due, Santa alternates between a 30 second hidden rest and a 15 second
                // visible flight until he is clicked.
                SantaTimer += Time.deltaTime;
                if (!SantaRest)
                {
                    if (SantaTimer > 15f)
                    {
                        SantaRest = true;
                        SantaTimer = 0;

                        Santa.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Moves along the unit direction from StartPos to EndPos and does not stop
                        // at EndPos; with the default speed of 0.1 he covers 1.5 units in a
                        // flight.
                        Santa.transform.position += SantaSpeed * Time.deltaTime * (EndPos - StartPos).normalized;
                    }
                }
                else
                {
                    if (SantaTimer > 30)
                    {
                        SantaRest = false;
                        SantaTimer = 0;

                        Santa.gameObject.SetActive(true);

                        // The target is the camera's x, with y jittered by up to 5 either way.
                        EndPos = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + UnityEngine.Random.Range(-5f,5f), -10);

                        // Santa starts on the far side of the target: an EndPos.x of 25 puts him
                        // at x = -30 flying right, and an EndPos.x of 10 puts him at x = 70 flying
                        // left, with y within 30 of the target.
                        StartPos = new Vector3((EndPos.x > 20f) ? -30f : 70f, EndPos.y + UnityEngine.Random.Range(-30f, 30f), -10);

                        Santa.transform.position = StartPos;

                        float ang = 0f;

                        // Vector2.Angle is unsigned, so the sign comes from whether the path
                        // rises. A rightward flight mirrors the sprite and tilts positive when
                        // rising; for example, (-30, 0) to (25, 10) gives about 10.3 degrees.
                        if (EndPos.x > StartPos.x)
                        {
                            ang = Vector2.Angle(Vector2.right, EndPos - StartPos);
                            Santa.transform.localScale = new Vector3(-1f, 1, 1);
                            ang *= (EndPos.y > StartPos.y) ? 1 : -1;
                        }
                        else
                        {
                            // For a leftward flight the angle is measured on the reversed vector,
                            // so it stays under 90 degrees and is negated when rising.
                            ang = Vector2.Angle(Vector2.right, StartPos - EndPos);
                            Santa.transform.localScale = new Vector3(1, 1, 1);
                            ang *= (EndPos.y > StartPos.y) ? -1 : 1;
                        }

                        Santa.transform.rotation = Quaternion.Euler(0, 0, ang);
                    }
                }
            }
        }

        // Elves exist only after a snowman has been built, because BuildSnowman sets hasSnowman.
        if (Singleton<XmasMissionData>.Instance.hasSnowman)
        {
            ElfRefrash -= Time.deltaTime;
            if (ElfRefrash < 0)
            {
                // While all four elves are present, the timer keeps moving to now, so the 12 hours
                // count from the last check that found a full set; after that the count refills to
                // four.
                if (Singleton<XmasMissionData>.Instance.ElfCount == 4)
                {
                    Singleton<XmasMissionData>.Instance.LastCollectElfTimer = DateTime.Now;
                }
                else if ((DateTime.Now - Singleton<XmasMissionData>.Instance.LastCollectElfTimer).TotalHours > 12d)
                {
                    Singleton<XmasMissionData>.Instance.LastCollectElfTimer = DateTime.Now;
                    Singleton<XmasMissionData>.Instance.ElfCount = 4;
                }

                // Every refresh puts each of the first ElfCount elves on a fresh random tile, so
                // elves that are not collected still move every 60 seconds.
                for (int i = 0; i < ElfList.Count; i++)
                {
                    if (i < Singleton<XmasMissionData>.Instance.ElfCount)
                    {
                        var tiles = Singleton<Player>.Instance.GetAllTileGround();
                        // Random.Range with int arguments excludes the upper bound, so the index
                        // stays within the tile list.
                        var tile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
                        ElfList[i].transform.position = tile.transform.position;
                        ElfList[i].SetActive(true);
                        ElfActive[i] = true;
                        ElfList[i].GetComponentInChildren<Animator>().SetTrigger("Normal");
                    }
                    else
                    {
                        ElfList[i].SetActive(false);
                        ElfActive[i] = false;
                    }
                }
                ElfRefrash = 60f;
            }
        }

        // Both flags start true, so the first gameplay frame builds the views from saved data.
        if (SnowmanDirty)
        {
            updateSnowmanView();
            SnowmanDirty = false;
        }

        if (XmasObjectsDirty)
        {
            updateXmasObjectView();
            XmasObjectsDirty = false;
        }
    }


    /// <summary>
    /// Adds a scene object for each saved snowman that has none yet; it never removes one, which is
    /// left to ReviveSnowman. The inner loop amounts to a key lookup on SnowmansObject.
    /// </summary>
    void updateSnowmanView()
    {
        foreach (var item in Singleton<XmasMissionData>.Instance.Snowmans)
        {
            bool alreadyInscene = false;
            foreach (var iteminscene in SnowmansObject)
            {
                if (item.Key == iteminscene.Key)
                {
                    alreadyInscene = true;
                    break;
                }
            }
            if (alreadyInscene)
                continue;

            var tile = Singleton<Player>.Instance.GetTileByTag(item.Value);
            GameObject inscene = UnityEngine.Object.Instantiate(SnowmanPrefab, gameObject.transform.position, gameObject.transform.rotation, gameObject.transform);

            float tmpx = UnityEngine.Random.Range(-0.3f, 0.3f);
            float tmpy = UnityEngine.Random.Range(-0.3f, 0.3f);
            // Offsets the snowman by up to 0.3 from the tile centre, using the same value for y
            // and z so its depth follows the vertical shift.
            inscene.transform.position = new Vector3(tmpx, tmpy, tmpy) + tile.transform.position;

            float tmpscale = UnityEngine.Random.Range(0.6f, 1f);
            // Size from 0.6 to 1 and a coin-flip mirror are picked at creation and not saved, so a
            // reload can change how a snowman looks.
            if (UnityEngine.Random.value > 0.5f)
            {
                inscene.transform.localScale = new Vector3(tmpscale, tmpscale, 1);
            }
            else
            {
                inscene.transform.localScale = new Vector3(-tmpscale, tmpscale, 1);
            }

            SnowmansObject.Add(item.Key, inscene);
        }
    }

    /// <summary>
    /// Works like updateSnowmanView, but keyed by the stored position and with a prefab chosen by
    /// item id.
    /// </summary>
    void updateXmasObjectView()
    {
        foreach (var item in Singleton<XmasMissionData>.Instance.XmasObject)
        {
            bool alreadyInscene = false;
            foreach (var iteminscene in XmasObjectsView)
            {
                if (item.Key == iteminscene.Key)
                {
                    alreadyInscene = true;
                    break;
                }
            }
            if (alreadyInscene)
                continue;

            GameObject inscene = null;
            // Only forest trees, rainforest trees and flowers have a prefab here.
            if (item.Value == (int)Item.ForestXmasTree)
            {
                inscene = UnityEngine.Object.Instantiate(XmasTree, gameObject.transform.position, gameObject.transform.rotation, gameObject.transform);
            }
            else if (item.Value == (int)Item.RainForestXmasTree)
            {
                inscene = UnityEngine.Object.Instantiate(XmasRainforestTree, gameObject.transform.position, gameObject.transform.rotation, gameObject.transform);
            }
            else if (item.Value == (int)Item.XmasFlower)
            {
                inscene = UnityEngine.Object.Instantiate(XmasFlower, gameObject.transform.position, gameObject.transform.rotation, gameObject.transform);
            }
            
            float tmpx = UnityEngine.Random.Range(-0.3f, 0.3f);
            float tmpy = UnityEngine.Random.Range(-0.3f, 0.3f);
            // The object sits exactly at its stored position, with no random offset.
            inscene.transform.position = new Vector3(item.Key.x, item.Key.y, item.Key.z);

            float tmpscale = UnityEngine.Random.Range(0.6f, 1f);
            if (UnityEngine.Random.value > 0.5f)
            {
                inscene.transform.localScale = new Vector3(tmpscale, tmpscale, 1);
            }
            else
            {
                inscene.transform.localScale = new Vector3(-tmpscale, tmpscale, 1);
            }

            XmasObjectsView.Add(item.Key, inscene);
        }
    }

    public void OnClickSanta()
    {
        // Setting SantaAppear to false at once means repeated clicks during the escape grant one
        // gift only, and resetting LastGiftTime restarts the interval from this click.
        if (SantaAppear)
        {
            Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Xmas, "ClickSanta", string.Empty, 0);

            SantaAppear = false;
            Singleton<XmasMissionData>.Instance.LastGiftTime = DateTime.Now;
            Singleton<XmasMissionData>.Instance.IncGift();
            StartCoroutine(SantaEscape());
        }
    }

    IEnumerator SantaEscape()
    {
        Santa.SetTrigger("Escape");
        yield return new WaitForSeconds(1.2f);

        // Scales the viewport point (0 to 1) to pixels; for example, (0.5, 0.25) on a 1920 by 1080
        // camera gives (960, 270) as the effect's start.
        Vector3 pos = Camera.main.WorldToViewportPoint(Santa.transform.position);
        Vector3 beginPos = new Vector3(pos.x * Camera.main.pixelWidth, pos.y * Camera.main.pixelHeight, 0);

        (Singleton<UIManager>.Instance.GetUIController<UIXmasMission>(UITAG.Xmas)).PlayGainGiftEffect(beginPos, 1);

        // Santa is hidden a quarter second after the effect starts.
        yield return new WaitForSeconds(0.25f);

        Santa.gameObject.SetActive(false);
    }

    public void OnClickElf(int index)
    {
        // The active check makes a second click during the one second collect animation do
        // nothing.
        if (ElfList.Count > index && ElfActive[index])
        {
            ElfList[index].GetComponentInChildren<Animator>().SetTrigger("Collect");
            Singleton<XmasMissionData>.Instance.IncSoul();
            ElfActive[index] = false;
            // Restarting the countdown means the other elves are not moved for a full minute after
            // a collection.
            ElfRefrash = 60f;
            // The lower count is what the refill rule in Update compares against four.
            Singleton<XmasMissionData>.Instance.ElfCount--;
            StartCoroutine(ElfDisable(index));
        }
    }

    IEnumerator ElfDisable(int index)
    {
        yield return new WaitForSeconds(1.0f);
        ElfList[index].SetActive(false);
    }

    IEnumerator DestroySnowmanLater(GameObject snowman)
    {
        // The scene object lingers 2.5 seconds, then monster views are flagged for refresh, after
        // ReviveSnowman has added the snowman monster to the tile.
        yield return new WaitForSeconds(2.5f);
        Destroy(snowman);
        Singleton<MonsterViewManager>.Instance.SetMonsterViewDirty();
    }

    public void BuildSnowman(TileGround tile)
    {
        int insertID = 0;
        // Picks the smallest free non-negative key; for keys {0, 1, 3} it stops at 2. Running
        // Count + 1 times is enough, since among 0 to Count at least one key is free.
        for (int i = 0; i <= Singleton<XmasMissionData>.Instance.Snowmans.Count; ++i )
        {
            if (Singleton<XmasMissionData>.Instance.Snowmans.ContainsKey(insertID))
            {
                insertID++;
            }
            else
            {
                break;
            }
        }

        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Xmas, "BuildSnowman", string.Empty, 0);

        // Stores the tile's area tag rather than the tile, so the view and revive code look the
        // tile up with GetTileByTag.
        Singleton<XmasMissionData>.Instance.Snowmans.Add(insertID, tile._AreaTag);
        SnowmanDirty = true;
        Singleton<XmasMissionData>.Instance.hasSnowman = true;
    
        // Negative counts take each required amount of hat, carrot, scarf, buttons and stick out
        // of the bag.
        Singleton<XmasMissionData>.Instance.UpdateBag(new GiftItem((int)Item.Hat, 2123, 1, 1, -Singleton<XmasMissionData>.Instance.hatRequire));
        Singleton<XmasMissionData>.Instance.UpdateBag(new GiftItem((int)Item.Carrot, 2127, 1, 1, -Singleton<XmasMissionData>.Instance.carrotRequire));
        Singleton<XmasMissionData>.Instance.UpdateBag(new GiftItem((int)Item.Scarf, 2124, 1, 1, -Singleton<XmasMissionData>.Instance.scarfRequire));
        Singleton<XmasMissionData>.Instance.UpdateBag(new GiftItem((int)Item.Buttons, 2126, 1, 1, -Singleton<XmasMissionData>.Instance.buttonsRequire));
        Singleton<XmasMissionData>.Instance.UpdateBag(new GiftItem((int)Item.Stick, 2125, 1, 1, -Singleton<XmasMissionData>.Instance.stickRequire));
    }

    public void ReviveSnowman(GameObject snowman)
    {
        int snowmanID = 0;
        // If the object is not found, snowmanID stays 0 and the entry with key 0 is the one
        // revived.
        foreach (var item in SnowmansObject)
        {
            if (snowman == item.Value)
            {
                snowmanID = item.Key;
            }
        }

        int areaTag = Singleton<XmasMissionData>.Instance.Snowmans[snowmanID];
        var tile = Singleton<Player>.Instance.GetTileByTag(areaTag);
        MonsterData snowmanMonster = MonsterData.CreateWithID(SNOWMAN_ID, tile);
        // The revived snowman becomes an ordinary monster with id SNOWMAN_ID on the same tile.
        tile._TileGroundData._monsters.Add(snowmanMonster);

        StartCoroutine(DestroySnowmanLater(snowman));

        // Entries are removed at once although the object is destroyed later, so updateSnowmanView
        // does not recreate it and BuildSnowman can reuse the key.
        SnowmansObject.Remove(snowmanID);
        Singleton<XmasMissionData>.Instance.Snowmans.Remove(snowmanID);
    }

    public void OnDrawXmasTree(int GiftID)
    {
        Singleton<UIManager>.Instance.GetUIController<UIXmasMission>(UITAG.Xmas).CloseUI();
        CurrentXmasObjectID = GiftID;

        string s = Singleton<TableManager>.Instance._LocalizationTextTable[2133].textDic[Singleton<Player>.Instance._CurrentLanguage];
        // Shows the localized confirmation in the player's current language, with YesForXmasTree
        // as the action for yes.
        Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp).show(s, YesForXmasTree, null, true, false, true);  
    }

    public void YesForXmasTree()
    {
        Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_XmasObject;
        // Turns off monster touch colliders so that taps during placement do not reach monsters.
        Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(false);

        // Camera position to grid cell, using a spacing of 1.49 by 1.71. For example, x=14.9 gives
        // column 10.
        int tileX = (int)(Camera.main.transform.position.x / 1.49f);
        int tileY = (int)(Camera.main.transform.position.y / 1.71f);
        Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(tileX, tileY, true);
        Singleton<UIManager>.Instance.HideHomeScreen(true);
    }

    public void PutXmasObject(Vector3 position)
    {
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Xmas, "XmasObject", string.Empty, 0);

        // Keys are positions, so placing a second object at an identical position makes
        // Dictionary.Add throw.
        Singleton<XmasMissionData>.Instance.XmasObject.Add(new CustomVector3(position.x, position.y, position.z), CurrentXmasObjectID);
        // Removes one unit of the chosen item from the bag, then flags the object view for rebuild
        // in Update.
        Singleton<XmasMissionData>.Instance.UpdateBag(new GiftItem(CurrentXmasObjectID, 2125, 1, 1, -1));
        XmasObjectsDirty = true;        
    }
}
