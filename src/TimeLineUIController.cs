/*
 * Draws the timeline screen step by step. Opening it reduces the manager's entries to a sorted
 * list of timestamps and sizes the scroll content. setNext then alternates between placing a node
 * and a line, each placed right of currentObject. A node moves straight on, while a line waits
 * until its TimeLineItem finishes filling and calls setNext back. After the last node an end line
 * plays, and Update scrolls the content left once the drawing passes half a screen width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// time line ui controller.
/// </summary>
public class TimeLineUIController : BasicUIController, IPointerClickHandler
{
    public Image startLine;
    public GameObject node;
    public GameObject line;
    public GameObject group;
    public Text title;
    public GameObject scrollView;
    public GameObject scrollViewContent;
    public GameObject endLine;

    /// <summary>
    /// The line length for each gap between entries is TotalHours / normalizeTimeInterval *
    /// normalizeLegnth, clamped to [minLineLength, maxLineLength]. setLine and calcTimelineLength
    /// both use this rule.
    /// </summary>
    public float minLineLength = 30f;
    public float maxLineLength = 200f;
    public float normalizeTimeInterval = 1f;
    public float normalizeLegnth = 93f;

    private GameObject currentObject;
    private List<GameObject> objectList;
    /// <summary>
    /// Counts the steps left to place: 2n - 1 for n timestamps (n nodes and n - 1 lines). At zero
    /// or below, setNext plays the end line.
    /// </summary>
    private int objectCount;
    private int timeListCounter;
    /// <summary>
    /// Flips after each node, so every second node is drawn mirrored below the line.
    /// </summary>
    private bool isReverse;
    private bool moveScrollview;
    private bool isSetLine;
    private float currentSize = 1f;
    private Vector3 contentStartPosition;

    private List<DateTime> timeList = new List<DateTime>();
    private Dictionary<DateTime, TimeLineData> timeLineData = new Dictionary<DateTime, TimeLineData>();

    //stay time in time line
    private float stayInterval = 0f;
    private bool startCount = false;

    public override bool OpenUI()
    {
        base.OpenUI();
        
        init(TimeLineManager.Instance.timeLineDic);

        startCount = true;

        return true;
    }

    public override bool CloseUI()
    {
        base.CloseUI();
        //log stay time
        Singleton<AnalyticsManager>.Instance.LogTimingEvent(AnalyticsEventCategory.Timeline.ToString(), (long)stayInterval, "InTimeline");
        stayInterval = 0f;
        startCount = false;
        return true;
    }

    public void init(Dictionary<DateTime, TimeLineData> data)
    {

        title.text = TableManager.Instance._LocalizationTextTable[2046].textDic[Player.Instance._CurrentLanguage];
        //clear all in group
        if(objectList == null)
        {
            // The first open creates the list and remembers the content position; later opens
            // destroy the previous nodes and lines and restore that position.
            objectList = new List<GameObject>();
            contentStartPosition = scrollViewContent.transform.localPosition;
        }
        else
        {
            for (int i = 0; i < objectList.Count; ++i)
            {
                DestroyObject(objectList[i]);
            }
            objectList.Clear();
            // The content scrolls back to where the first viewing started.
            scrollViewContent.transform.localPosition = contentStartPosition;
        }
        
        //init data
        timeListCounter = 0;
        timeList.Clear();
        timeLineData = data;

        analysisData(data);

        // Empty data gives -1, so the first setNext skips the nodes and plays the end line at
        // once.
        objectCount = timeList.Count * 2 - 1;
       
        currentSize = (float)Screen.width / (float)1334;

        isSetLine = false;
        isReverse = false;
        moveScrollview = false;
        endLine.GetComponent<Image>().fillAmount = 0f;
        endLine.GetComponent<TimeLineItem>().stopPlay();



        //set content position
        float deltaLength = calcTimelineLength();
        // The content width is the estimated timeline length plus the start line's left edge x, so
        // the scroll range covers everything drawn.
        deltaLength += startLine.transform.localPosition.x - startLine.GetComponent<RectTransform>().sizeDelta.x / 2;
        scrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(deltaLength, scrollViewContent.GetComponent<RectTransform>().sizeDelta.y);

        //show
        startLine.gameObject.SetActive(true);

        // The first setNode measures from currentObject's TimeLineItem, so the start line must
        // carry that component.
        currentObject = startLine.gameObject;
    }

    public void setNode()
    {
        string lineText;

        GameObject newNode = Instantiate(node);

        // Spaces the centers by half of each width, so consecutive pieces meet edge to edge along
        // x; y and z follow the previous piece.
        float deltaX = currentObject.GetComponent<TimeLineItem>().deltaX / 2 + newNode.GetComponent<TimeLineNodeItem>().deltaX / 2;
        Vector3 newPos = new Vector3(currentObject.transform.localPosition.x + deltaX, currentObject.transform.localPosition.y, currentObject.transform.localPosition.z);

        newNode.transform.SetParent(group.transform);
        newNode.transform.localPosition = newPos;
        newNode.transform.localScale = new Vector3(1f, 1f, 1f);

        lineText = TableManager.Instance._LocalizationTextTable[timeLineData[timeList[timeListCounter]].textId].textDic[Player.Instance._CurrentLanguage];
        
        string iconName = timeLineData[timeList[timeListCounter]].icon;
        // A non-empty note is parsed as a monster id with int.Parse. If that monster is recorded
        // in a state other than Undiscover or Appear, a built icon name is used instead; for
        // example, id 7 becomes Icon_007_Undiscover and id 12 becomes Icon_012_Undiscover.
        if (timeLineData[timeList[timeListCounter]].note != string.Empty && timeLineData[timeList[timeListCounter]].note != null)
        {
            int monsterID = int.Parse(timeLineData[timeList[timeListCounter]].note);
            if (Player.Instance.monsterIllustration.ContainsKey(monsterID))
            {
                if (Player.Instance.monsterIllustration[monsterID].currentState != MonsterState.Undiscover && Player.Instance.monsterIllustration[monsterID].currentState != MonsterState.Appear)
                {
                    string iconPrefix = (monsterID < 10) ? TimeLineManager.Instance.iconPrefix + "0" : TimeLineManager.Instance.iconPrefix;
                    iconName = iconPrefix + monsterID.ToString() + "_Undiscover";
                }
            }
        }

        newNode.GetComponent<TimeLineNodeItem>().init(iconName, lineText);

        if (isReverse)
            newNode.GetComponent<TimeLineNodeItem>().setReverse();
        isReverse = !isReverse;

        currentObject = newNode;
        objectList.Add(newNode);

        checkIfMoveScrollview();
        // A node has no animation, so the next step (a line, or the end line after the last node)
        // starts right away.
        setNext();
    }

    public void setLine()
    {
        float lineLength = 0f;


        // The length comes from the gap to the next timestamp. With the defaults, a 30-minute gap
        // gives 46.5, a 10-minute gap gives 15.5 raised to 30, and a 3-hour gap gives 279 cut to
        // 200. Without a next entry, the length stays 0 and becomes minLineLength.
        if (timeListCounter + 1 < timeList.Count)
        {
            TimeSpan calcSpan = timeList[timeListCounter + 1].Subtract(timeList[timeListCounter]);
            //calc normalize time line
            lineLength = (float)calcSpan.TotalHours / normalizeTimeInterval * normalizeLegnth;
        }


        //set line to max & min value
        lineLength = (lineLength < minLineLength) ? minLineLength : lineLength;
        lineLength = (lineLength > maxLineLength) ? maxLineLength : lineLength;

        GameObject newLine = Instantiate(line, group.transform);
        newLine.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(lineLength, newLine.transform.GetComponent<RectTransform>().sizeDelta.y);

        float deltaX = currentObject.GetComponent<TimeLineNodeItem>().deltaX / 2 + newLine.GetComponent<TimeLineItem>().deltaX / 2;
        Vector3 newPos = new Vector3(currentObject.transform.localPosition.x + deltaX, currentObject.transform.localPosition.y, currentObject.transform.localPosition.z);

        newLine.transform.SetParent(group.transform);
        newLine.transform.localPosition = newPos;
        newLine.transform.localScale = new Vector3(1f, 1f, 1f);

        currentObject = newLine;
        objectList.Add(newLine);

        newLine.GetComponent<TimeLineItem>().play();

        checkIfMoveScrollview();
        timeListCounter++;
    }

    public void setNext()
    {
        if (objectCount <= 0)
        {
            // Clearing this stops the scrolling in Update once every node and line is placed.
            moveScrollview = false;
            setEndLine();
            return;
        }

        objectCount--;

        // Places node, line, node and so on, so with 3 timestamps the five steps are node, line,
        // node, line, node.
        isSetLine = !isSetLine;
        if (!isSetLine)
        {
            setLine();
        }
        else
        {
            setNode();
        }
    }

    private void setEndLine()
    {
        endLine.transform.localPosition = new Vector3(currentObject.transform.localPosition.x + currentObject.GetComponent<RectTransform>().sizeDelta.x, endLine.transform.localPosition.y);

        endLine.GetComponent<TimeLineItem>().play();
    }

    //check if need move scrollview
    private void checkIfMoveScrollview()
    {
        if (!moveScrollview)
        {
            // Scrolling starts once the newest piece's world x is half a screen width past the
            // content's, and only if the content is wider than the scroll view. It then stays on
            // until setNext reaches the end.
            if (currentObject.transform.position.x >= scrollViewContent.transform.position.x + (Screen.width / 2))
            {
                if (scrollViewContent.GetComponent<RectTransform>().sizeDelta.x > scrollView.GetComponent<RectTransform>().sizeDelta.x)
                {
                    moveScrollview = true;
                }
            }
        }
    }

    //analysis data for input game state within 24hrs, only show same event
    private void analysisData(Dictionary<DateTime, TimeLineData> data)
    {
        Dictionary<DateTime, TimeLineData> tempData = new Dictionary<DateTime, TimeLineData>();
        GameState lastState = GameState.EGS_None;
        // Walks the data in enumeration order and collects runs of consecutive entries with the
        // same game state. Each run is reduced by calcData and its times are appended to timeList.
        // For example, states A, A, B, A give three runs: {A, A}, {B} and {A}.
        for (int i = 0; i < data.Count; ++i)
        {
            if (tempData.Count <= 0)
            {
                tempData.Add(data.ElementAt(i).Key, data.ElementAt(i).Value);
                lastState = data.ElementAt(i).Value.state;

                if(data.Count == 1)
                {
                    timeList.Add(data.ElementAt(i).Key);
                    tempData.Clear();
                }

            }
            else if (lastState != data.ElementAt(i).Value.state)
            {
                timeList.AddRange(calcData(tempData));
                tempData.Clear();
                tempData.Add(data.ElementAt(i).Key, data.ElementAt(i).Value);
                lastState = data.ElementAt(i).Value.state;
            }
            else
            {
                tempData.Add(data.ElementAt(i).Key, data.ElementAt(i).Value);

                // The run that contains the last key is flushed here; a run started by the last
                // entry is flushed after the loop.
                if(data.ElementAt(i).Key == data.Last().Key)
                {
                    timeList.AddRange(calcData(tempData));
                    tempData.Clear();
                }
            }

            
        }//end for

        //check all same event, but last event not add in list
        if (tempData.Count != 0)
        {
            timeList.AddRange(calcData(tempData));
            tempData.Clear();
        }
        
    }

    //calc one game state timeline data, return list<datetime> after calculated
    private List<DateTime> calcData(Dictionary<DateTime, TimeLineData> data)
    {

        List<System.DateTime> timeList = new List<DateTime>();

        // For merged (isCollect) entries, these record per icon the time of the first entry met
        // and how many were met. Other entries keep every time.
        Dictionary<string, System.DateTime> collectedList = new Dictionary<string, DateTime>();
        Dictionary<string, int> collectedCount = new Dictionary<string, int>();

        foreach (KeyValuePair<DateTime, TimeLineData> d in data)
        {
            if (d.Value.isCollect)
            {
                if (collectedList.ContainsKey(d.Value.icon))
                {
                    collectedCount[d.Value.icon]++;
                }
                else
                {
                    collectedList.Add(d.Value.icon, d.Key);
                    collectedCount.Add(d.Value.icon, 1);
                }
            }
            else
                timeList.Add(d.Key);
        }

        // After sorting by count and reversing, the loop takes only the first pair, so the only
        // merged time kept is that of the most frequent icon. For example, ForestGrow at 10:00,
        // 11:00 and 12:00 plus BushGrow at 10:30 leave only 10:00. When counts tie, the order from
        // List.Sort decides.
        var sortedList = collectedCount.ToList();
        sortedList.Sort((pair1, pair2) =>
        {
            return pair1.Value.CompareTo(pair2.Value);
        });

        sortedList.Reverse();
        foreach (KeyValuePair<string, int> kvp in sortedList)
        {
            timeList.Add(collectedList[kvp.Key]);
            break;
        }

        timeList.Sort();
        return timeList;
    }

    
    //calc time line content length
    public float calcTimelineLength()
    {
        float length = 0f;
        // Estimates the drawn width. Each entry adds 66.2, the first entry also adds the start
        // line width, and each later entry adds its clamped line length minus 33.8 (never below
        // 0). The last entry also adds the end line width minus 33.8. Two entries an hour apart
        // with the defaults give 66.2 + start + 66.2 + 59.2 + end - 33.8.
        for(int i=0; i<timeList.Count; ++i)
        {
            if(i == 0)
            {
                length += 66.2f; //default
                length += startLine.GetComponent<RectTransform>().sizeDelta.x;
            }
            else
            {
                length += 66.2f;

                float lineLength= 0f;             
                TimeSpan calcSpan = timeList[i].Subtract(timeList[i-1]);
                //calc normalize time line
                lineLength = (float)calcSpan.TotalHours / normalizeTimeInterval * normalizeLegnth;
                

                //set line to max & min value
                lineLength = (lineLength < minLineLength) ? minLineLength : lineLength;
                lineLength = (lineLength > maxLineLength) ? maxLineLength : lineLength;

                //time line x position : -33.8 ~ 33.8
                lineLength = (lineLength > 33.8f) ? lineLength - 33.8f : 0f;

                length += lineLength;

                if(i == timeList.Count - 1)
                {
                    length += endLine.GetComponent<RectTransform>().sizeDelta.x - 33.8f;
                }
            }
            
        }
        return length;
    }

    //if push anywhere on screen can leave time line
    public void OnPointerClick(PointerEventData eventData)
    {
        UIManager.Instance.onClickHideTimeLine();
    }

    void Update()
    {
        if (moveScrollview)
        {
            // moveScrollview is true only after a line is placed, because the last node clears it
            // through setNext, so currentObject here carries a TimeLineItem. The content moves by
            // that line's drawSpeed plus 2.5 each frame.
            float moveDelta = currentObject.GetComponent<TimeLineItem>().drawSpeed + 2.5f;
            scrollViewContent.transform.localPosition = new Vector3(scrollViewContent.transform.localPosition.x - moveDelta, scrollViewContent.transform.localPosition.y, scrollViewContent.transform.localPosition.z);
        }


        if (startCount)
        {
            stayInterval += Time.deltaTime;
        }
    }
}
