/*
 * Drives the floating cloud character: its movement, idle wiggle, sleep, facial animations and
 * speech bubbles. Update runs a sleep countdown, a curved move started by MoveTo, a wiggle offset
 * layered on top, random roaming when AutoMove is on, a one-shot move into view, and random
 * chatter while the cloud is visible. Speech goes through UIManager's CloudTalk dialog, and
 * isTalking and isEmotion block new chatter. The reaction methods pick localized lines from
 * TableManager by fixed text IDs and fill in a monster name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudManager : Singleton<CloudManager>
{
    public Animator CloudObject;

    private Vector3 TargetPosition;
    private Vector3 ThirdPosition;
    private Vector3 BeginPosition;

    private float DurationTime;
    private float moveElapsed;
    private bool Moving;

    /// <summary>
    /// Offset applied last frame; Update removes it before adding the new one, so the wiggle never
    /// drifts the cloud away from its base position.
    /// </summary>
    private Vector3 WiggleOffset;
    private float wiggleTimer = 0f;

    public bool AutoMove;
    private bool moveToScreen;

    private bool isTalking;
    private Coroutine autoCloseTalk;

    /// <summary>
    /// Seconds left asleep; once it drops below 0 the cloud wakes with the Normal emotion.
    /// </summary>
    private float SleepDurationTimer;
    private bool Sleeping;

    private bool Wiggle = true;

    public float _amplitude = 0.5f;
    public float _mess = 0.5f;

    public GameObject smoke1;
    public GameObject smoke2;

    float autoTalkInterval = 5f;

    public bool isEmotion;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Sleeping)
        {
            SleepDurationTimer -= Time.deltaTime;
            if (SleepDurationTimer < 0)
            {
                Sleeping = false;
                SetEmotion(CloudEmotion.Normal);
            }
        }

        if (Moving)
        {
            moveElapsed += Time.deltaTime;
            float t = moveElapsed / DurationTime;
            // Quadratic Bezier from BeginPosition through control point ThirdPosition to
            // TargetPosition, with t = elapsed / duration; at t = 0.5 the point is a quarter of
            // each end plus half the control point.
            CloudObject.gameObject.transform.position = BeginPosition * (1 - t) * (1 - t) + ThirdPosition * (1 - t) * t * 2f + TargetPosition * t * t;

            if (DurationTime < moveElapsed)
            {
                Moving = false;
            }
        }

        if (Wiggle)
        {
            wiggleTimer += Time.deltaTime;
            if (wiggleTimer > 360)
            {
                wiggleTimer -= 360;
            }

            float Yoffset = 0;

            // _mess sets how fast the sine swings. The offset ranges from -_amplitude to
            // +_amplitude along a direction that turns 15 degrees per second about z.
            Yoffset += Mathf.Sin(360 * wiggleTimer * 0.017444445f * _mess);

            Vector3 tmpVector = new Vector3(0f, 1, 0f);
            tmpVector = Quaternion.Euler(0f, 0f, (wiggleTimer * 15f)) * tmpVector;
            Vector3 posOffset = _amplitude * Yoffset * tmpVector;

            // Removing the previous offset before adding the new one keeps the wiggle relative to
            // the base position, including a position just set by the move step above.
            var finalPosition = CloudObject.transform.position - WiggleOffset + posOffset;
            WiggleOffset = posOffset;

            CloudObject.transform.position = finalPosition;
        }



        if (AutoMove && !Moving && !Sleeping)
        {
            // Roaming picks evenly between two choices: a move to a random point up to 10 units
            // from the camera over 5 to 20 seconds, or a sleep of 5 to 20 seconds. The next choice
            // comes only after that move or sleep ends.
            if (Random.value > 0.5)
            {
                Vector3 Target = new Vector3(Camera.main.transform.position.x + Random.Range(-10f, 10f), Camera.main.transform.position.y + Random.Range(-10f, 10f), -10f);
                MoveTo(Target, Random.Range(5f, 20f), true);
            }
            else
            {
                CloudSleep(Random.Range(5f, 20f));
            }
        }

        // moveInScreen only raises this flag; the move itself starts here on the next Update,
        // which also clears the flag.
        if (moveToScreen)
        {
            Vector3 Target = new Vector3(Camera.main.transform.position.x + Random.Range(-5f, 5f), Camera.main.transform.position.y + Random.Range(-2.5f, 2.5f), -10f);
            MoveTo(Target, 2f, true);
            moveToScreen = false;
        }

        // Chatter needs the first child sprite on screen, no open talk, and a state other than
        // Newbie or Opening.
        if (CloudObject.gameObject.GetComponentInChildren<SpriteRenderer>().isVisible && !isTalking && Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Newbie && Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Opening)
        {
            // Once the interval reaches 0, each frame either talks (chance 1/2), resets the
            // interval to 5 (chance 1/4, from a second Random.value draw), or does nothing.
            if (autoTalkInterval <= 0 && Random.value > 0.5f)
            {
                AutoTalk();
            }
            else if (autoTalkInterval > 0)
            {
                autoTalkInterval -= Time.deltaTime;
            }
            else if (Random.value < 0.5f)
            {
                autoTalkInterval = 5f;
            }
        }

    }

    /// <summary>
    /// Fires the animator trigger for the emotion. YeahPose uses the YeahFinger trigger, only Hello
    /// sets isEmotion, and values not listed do nothing.
    /// </summary>
    public void SetEmotion(CloudEmotion emotion)
    {
        switch (emotion)
        {
            case CloudEmotion.Sleep:
                CloudObject.SetTrigger("Sleep");
                break;

            case CloudEmotion.Normal:
                CloudObject.SetTrigger("Normal");
                break;

            case CloudEmotion.Talk:
                CloudObject.SetTrigger("Talk");
                break;

            case CloudEmotion.Hello:
                CloudObject.SetTrigger("Hello");
                isEmotion = true;
                break;
            case CloudEmotion.PointLeft:
                CloudObject.SetTrigger("PointLeft");
                break;
            case CloudEmotion.YeahPose:
                CloudObject.SetTrigger("YeahFinger");
                break;
            case CloudEmotion.PointRight:
                CloudObject.SetTrigger("PointRight");
                break;
        }
    }

    /// <summary>
    /// With curve false the control point equals the target, so the path is a straight line that
    /// starts fast and eases to a stop. With curve true the control point sits up to 3 units off
    /// the target in x and y, which bends the path.
    /// </summary>
    public void MoveTo(Vector3 Target, float duration, bool curve)
    {
        TargetPosition = Target;
        BeginPosition = CloudObject.gameObject.transform.position;

        if (curve)
        {
            ThirdPosition = Target + new Vector3(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(-3f, 3f), 0f);
        }
        else
        {
            ThirdPosition = Target;
        }

        DurationTime = duration;
        moveElapsed = 0f;
        Moving = true;
    }

    public void CloudSleep(float duration)
    {
        SleepDurationTimer = duration;
        SetEmotion(CloudEmotion.Sleep);
        Sleeping = true;
    }

    public void setWiggle(bool isWiggle)
    {
        Wiggle = isWiggle;
    }

    /// <summary>
    /// Opens the bubble with no close timer; it stays open until EndTalk or a timed Talk closes it.
    /// </summary>
    public void Talk(string content)
    {
        Singleton<UIManager>.Instance.GetUIController<UICloudTalkDialog>(UITAG.CloudTalk).CloudTalk(content);
        isTalking = true;
    }

    /// <summary>
    /// Any earlier close timer is stopped, so only this one closes the bubble.
    /// </summary>
    public void Talk(string content, float autocloseTimer)
    {
        Singleton<UIManager>.Instance.GetUIController<UICloudTalkDialog>(UITAG.CloudTalk).CloudTalk(content);
        if (autoCloseTalk != null)
            StopCoroutine(autoCloseTalk);
        autoCloseTalk = StartCoroutine(AutoCloseTalk(autocloseTimer));
        isTalking = true;
    }

    //autoOpenTimer：自动延迟打开talkdialog的时间
    public void Talk(string content, float autoOpenTimer, float autoCloseTimer)
    {
        // The close timer counts both delays from now: open 2 and close 4 shows the text at 2
        // seconds and closes it at 6. The open coroutine is not stored, so a later Talk cannot
        // stop it.
        StartCoroutine(AutoOpenTalk(autoOpenTimer,content));
        if (autoCloseTalk != null)
            StopCoroutine(autoCloseTalk);
        autoCloseTalk = StartCoroutine(AutoCloseTalk(autoOpenTimer+autoCloseTimer));
        isTalking = true;
    }

    /// <summary>
    /// A newer timed Talk stops the close timer of the one before, so each text keeps its own time.
    /// </summary>
    IEnumerator AutoCloseTalk(float delay)
    {
        yield return new WaitForSeconds(delay);
        EndTalk();
    }
    IEnumerator AutoOpenTalk(float delayOpen, string content)
    {
        yield return new WaitForSeconds(delayOpen);
        Singleton<UIManager>.Instance.GetUIController<UICloudTalkDialog>(UITAG.CloudTalk).CloudTalk(content);
        isTalking = false;
    }

    public void EndTalk()
    {
        Singleton<UIManager>.Instance.GetUIController<UICloudTalkDialog>(UITAG.CloudTalk).CloseUI();
        isTalking = false;
    }

    public void SetFaceVisible(bool visible)
    {
        // Passing true includes inactive renderers, so hidden face parts can be shown again; parts
        // are matched by exact child name.
        foreach (SpriteRenderer SR in CloudObject.GetComponentsInChildren<SpriteRenderer>(true))
        {
            if (SR.name == "Eve")
            {
                SR.gameObject.SetActive(visible);
            }
            if (SR.name == "Mouth")
            {
                SR.gameObject.SetActive(visible);
            }

            if (SR.name == "Flush")
            {
                SR.gameObject.SetActive(visible);
            }
        }
    }

    public void OnClickCloud()
    {
        // A click counts only in Gameplay and only while neither a talk nor the Hello emotion is
        // active.
        if (Singleton<GameController>.Instance.CurrentGameState == GameState.EGS_Gameplay)
        {
            if (!isTalking && !isEmotion)
            {
                System.Random rd = new System.Random();
                // Index 0 plays Hello; any other index i reads text cloudTipsStart + i, so index 3
                // reads cloudTipsStart + 3, shown for 4 seconds.
                int tipsIndex = rd.Next(0, Singleton<GlobalDefine>.Instance.cloudTipsCount);
                if (tipsIndex == 0) //打招呼的文本ID为0，观察到 图集动画( 0.002s ) < 图集加载需要时间( 0.036s )，故增加判断改为动画
                {
                    SetEmotion(CloudEmotion.Hello);
                }
                else
                {
                    //从文本表获取对应文本表达
                    int tipsID = tipsIndex + Singleton<GlobalDefine>.Instance.cloudTipsStart;
                    Talk(Singleton<TableManager>.Instance._LocalizationTextTable[tipsID].textDic[Player.Instance._CurrentLanguage], 4f);
                }

                // Each accepted click, whether it waves or talks, adds one to the Loner counter,
                // checks the achievement and logs a ClickCloud event.
                Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.Loner]++;
                Singleton<Player>.Instance.achievementChecker(AchievementCounter.Loner);
                Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Map, "ClickCloud", string.Empty, 0);
            }
        }


    }

    public void moveInScreen()
    {
        moveToScreen = true;
    }

    /// <summary>
    /// Unlike a click, index 0 here reads the text at cloudTipsStart itself; while isEmotion is set
    /// nothing is said and the interval is not reset.
    /// </summary>
    public void AutoTalk()
    {
        if (!isEmotion)
        {
            System.Random rd = new System.Random();
            int tipsIndex = rd.Next(0, Singleton<GlobalDefine>.Instance.cloudTipsCount);
            //从文本表获取对应文本表达
            int tipsID = tipsIndex + Singleton<GlobalDefine>.Instance.cloudTipsStart;
            Talk(Singleton<TableManager>.Instance._LocalizationTextTable[tipsID].textDic[Player.Instance._CurrentLanguage], 4f);
            autoTalkInterval = 5f;
        }

    }

    public void TalkWhenReaction(MonsterData monData)
    {
        // The monster's display name is text 1000 plus its table id, and string.Format puts it
        // into each line.
        string monName = Singleton<TableManager>.Instance._LocalizationTextTable[1000 + monData._MonsterTableData.id].textDic[Player.Instance._CurrentLanguage];
        float seed = Random.value;
        if (monData._hungry)
        {
            moveInScreen();
            if (monData._Parent._TileGroundData._Toxic > 0 && Random.value > 0.5f)//出现拉屎时，可能不提醒食物问题
            {
                Talk(string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[2104].textDic[Player.Instance._CurrentLanguage], monName), 4f);
            }
            else if (seed > 0.5f)
            {
                Talk(string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[2103].textDic[Player.Instance._CurrentLanguage], monName), 4f);
            }
            else
            {
                Talk(string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[2102].textDic[Player.Instance._CurrentLanguage], monName), 4f);
            }
        }
        else if (monData._homeless)
        {
            moveInScreen();
            if (seed > 0.6f)
            {
                Talk(string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[2106].textDic[Player.Instance._CurrentLanguage], monName), 4f);
            }
            else if (seed > 0.3f)
            {
                Talk(string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[2107].textDic[Player.Instance._CurrentLanguage], monName), 4f);
            }
            else
            {
                Talk(string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[2108].textDic[Player.Instance._CurrentLanguage], monName), 4f);
            }
        }
        else if (seed > 0.7f)
        {
            // A monster that is neither hungry nor homeless gets a random reaction line only when
            // seed exceeds 0.7, about 30% of calls; otherwise the cloud stays put and says
            // nothing.
            moveInScreen();
            System.Random rd = new System.Random();
            int tipsIndex = rd.Next(0, Singleton<GlobalDefine>.Instance.cloudReactionCount);
            //从文本表获取对应文本表达
            int tipsID = tipsIndex + Singleton<GlobalDefine>.Instance.cloudReactionStart;
            Talk(string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[tipsID].textDic[Player.Instance._CurrentLanguage], monName), 4f);
        }
    }

    public void TalkWhenWatering()
    {
        // Runs on about 40% of calls, and never in the Newbie state.
        if (Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Newbie && Random.value > 0.6f)
        {
            List<TileGround> visibleTiles = new List<TileGround>();
            foreach (var tile in Player.Instance.GetAllTileGround())
            {
                // A tile counts as visible when any of its child sprites, active or not, is on
                // screen.
                var renderies = tile.gameObject.GetComponentsInChildren<SpriteRenderer>(true);

                for (int i = 0; i < renderies.Length; i++)
                {
                    if (renderies != null && renderies.Length > 0 && renderies[i].isVisible)
                    {
                        visibleTiles.Add(tile);
                        break;
                    }
                }
            }

            if (visibleTiles.Count <= 0)
            {
                return;
            }
            System.Random rd = new System.Random();
            int tileIndex = rd.Next(0, visibleTiles.Count);
            int tipsID = 0;
            if (!visibleTiles[tileIndex].IsTopWaterRank())
            {
                tipsID = 2064;
                if (visibleTiles[tileIndex]._CurrentWaterRank < 8 && Random.value > 0.5)
                {
                    tipsID = 2065;
                }
            }
            if (tipsID != 0)
            {
                Vector3 targetPos = new Vector3(visibleTiles[tileIndex].transform.position.x, visibleTiles[tileIndex].transform.position.y, -10);
                MoveTo(targetPos, 2f, false);
                Talk(Singleton<TableManager>.Instance._LocalizationTextTable[tipsID].textDic[Player.Instance._CurrentLanguage], 4f);
            }
        }
    }

    public void talkWhenLackOfEnergy()
    {
        // Does nothing while a bubble is open.
        if (!isTalking)
        {
            moveInScreen();
            Talk(Singleton<TableManager>.Instance._LocalizationTextTable[2061].textDic[Player.Instance._CurrentLanguage], 4f);
        }
    }

    public void playSmokeEffect()
    {
        StartCoroutine(SmokeEffect());
    }

    IEnumerator SmokeEffect()
    {
        // Spawns twenty puffs, one every 0.1 seconds for about 2 seconds, using smoke1 on even i
        // and smoke2 on odd. Each puff is parented to the cloud with a random animation speed from
        // 0.2 to 0.4, a random rotation and a scale from 0.6 to 1.
        for (int i = 0; i < 20; i++)
        {
            yield return new WaitForSeconds(0.1f);
            GameObject icon;
            if (i % 2 == 0)
            {
                icon = Instantiate(smoke1, CloudObject.transform);
            }
            else
            {
                icon = Instantiate(smoke2, CloudObject.transform);
            }

            icon.GetComponent<Animator>().speed = Random.Range(0.2f, 0.4f);
            icon.transform.rotation = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward);
            float size = Random.Range(0.6f, 1f);
            icon.gameObject.transform.localScale = new Vector3(size, size, 1f);
        }
    }

}
