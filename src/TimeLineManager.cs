/*
 * Keeps the game's timeline of events keyed by timestamp. add turns an event kind into a
 * TimeLineData through a fixed lookup and files it under a free timestamp, setTimelineData reloads
 * stored entries, and saveTimeLine returns a copy built in time order. Keys must be unique, so
 * both add overloads move a colliding entry to a later timestamp. The timeline UI reads
 * timeLineDic directly when it opens.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

public class TimeLineManager : Singleton<TimeLineManager>
{
    public Dictionary<DateTime, TimeLineData> timeLineDic = new Dictionary<DateTime, TimeLineData>();

    public string iconPrefix = "Icon_0";

    /// <summary>
    /// Returns a new dictionary filled by inserting pairs in ascending key order and leaves
    /// timeLineDic itself unsorted. A null timeLineDic gives an empty result.
    /// </summary>
    public Dictionary<DateTime, TimeLineData> saveTimeLine()
    {
        Dictionary<DateTime, TimeLineData> sortedTimeLine = new Dictionary<System.DateTime, TimeLineData>();

        if (timeLineDic != null)
        {
            var sortedList = timeLineDic.ToList();
            sortedList.Sort((pair1, pair2) =>
            {
                return pair1.Key.CompareTo(pair2.Key);
            });

            foreach (KeyValuePair<DateTime, TimeLineData> tl in sortedList)
            {
                sortedTimeLine.Add(tl.Key, tl.Value);
            }

        }

        return sortedTimeLine;
    }

    /// <summary>
    /// Each event maps to a sprite name, a localization text id and a flag for whether entries of
    /// that kind are merged in the timeline view. An event not listed leaves a null sprite name and
    /// text id 0. The TimeLineData constructor stamps the current game state.
    /// </summary>
    private TimeLineData createTimeLineData(TimeLineEvent e, string noteString = "")
    {
        string spriteName = null;
        bool collect = false;
        int textId = 0;
        switch (e)
        {
            case TimeLineEvent.HotelEvent:
                spriteName = "Hotel";
                textId = 6004;
                collect = false;
                break;
            case TimeLineEvent.ApeEvent:
                spriteName = "Ape";
                textId = 6005;
                collect = false;
                break;
            case TimeLineEvent.MeteorEvent:
                spriteName = "Meteor";
                textId = 6006;
                collect = false;
                break;
            case TimeLineEvent.TourGroupEvent:
                spriteName = "TourGroup";
                textId = 6003;
                collect = false;
                break;
            case TimeLineEvent.ForestDecline:
                spriteName = "ForestDecline";
                textId = 6014;
                collect = true;
                break;
            case TimeLineEvent.GrasslandDecline:
                spriteName = "GrasslandDecline";
                textId = 6012;
                collect = true;
                break;
            case TimeLineEvent.BushDecline:
                spriteName = "BushDecline";
                textId = 6013;
                collect = true;
                break;
            case TimeLineEvent.LakeDisappear:
                spriteName = "LakeDisappear";
                textId = 6008;
                collect = false;
                break;
            case TimeLineEvent.LakeAppear:
                spriteName = "LakeAppear";
                textId = 6007;
                collect = false;
                break;
            case TimeLineEvent.GrasslandGrow:
                spriteName = "GrasslandGrow";
                textId = 6009;
                collect = true;
                break;
            case TimeLineEvent.BushGrow:
                spriteName = "BushGrow";
                textId = 6010;
                collect = true;
                break;
            case TimeLineEvent.ForestGrow:
                spriteName = "ForestGrow";
                textId = 6011;
                collect = true;
                break;
            case TimeLineEvent.NewMonster:
                spriteName = "NewMonster";
                textId = 6015;
                collect = false;
                break;


        }

        TimeLineData timeLineData = new TimeLineData(spriteName, textId, collect, noteString);
        return timeLineData;
    }

    //if not use same timestamp
    public void add(DateTime t, TimeLineEvent e, string note = "")
    {
        TimeLineData timeLineData = createTimeLineData(e, note);
        if (!timeLineDic.ContainsKey(t))
            timeLineDic.Add(t, timeLineData);
        //same timestamp increase 1s until free
        else if (timeLineDic.ContainsKey(t))
        {
            // Probes forward one second at a time. If t and t+1s are both taken, the entry lands
            // at t+2s.
            int offsetSeconds = 1;
            while (true)
            {
                if (!timeLineDic.ContainsKey(t.AddSeconds(offsetSeconds)))
                {
                    timeLineDic.Add(t.AddSeconds(offsetSeconds), timeLineData);
                    break;
                }
                offsetSeconds++;
            }
        }
    }

    //for reset in compose Map
    public void add(DateTime t, TimeLineData s)
    {
        // A collision shifts the key by one millisecond only once. If t+1ms is also present,
        // Dictionary.Add throws an ArgumentException.
        if (!timeLineDic.ContainsKey(t))
            timeLineDic.Add(t, s);
        //same timestamp increase 1ms
        else if (timeLineDic.ContainsKey(t))
            timeLineDic.Add(t.AddMilliseconds(1), s);
    }

    public void setTimelineData(Dictionary<DateTime, TimeLineData> data)
    {

        if (data != null)
        {
            foreach (KeyValuePair<DateTime, TimeLineData> timeLineData in data)
            {
                // Keeps entries less than 24 hours older than the current local time; future
                // timestamps give a negative span and are also kept. A key already in timeLineDic
                // makes Add throw, and null data adds nothing.
                if (DateTime.Now.Subtract(timeLineData.Key) < new TimeSpan(24, 0, 0))
                {
                    timeLineDic.Add(timeLineData.Key, timeLineData.Value);
                }
            }
        }
    }




}
