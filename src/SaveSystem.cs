/*
 * Keeps the game as one protobuf-serialized SaveData, Base64-encoded under the PlayerPrefs key
 * SaveData.savePrefix. save fills a SaveData from the player, the tile list and the timeline,
 * writes it locally, hands the same string to Player.saveToCloud and then calls
 * XmasMissionData.SaveData. load turns either the local string or a given cloud string back into a
 * SaveData by the same steps in reverse. IsRecorded reports whether a local string exists.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;

using ProtoBuf;

public class SaveSystem
{
    public static bool IsRecorded()
    {
        return PlayerPrefs.HasKey(SaveData.savePrefix);
    }

    public static void save(Player p, List<TileGroundData> tile, Dictionary<System.DateTime, TimeLineData> timeLineDic)
    {
        // Saving is refused outside the gameplay state, which leaves both the local and the cloud
        // copies unchanged.
        if (Singleton<GameController>.Instance._CurrentGameState == GameState.EGS_Gameplay)
        {
            SaveData saveData = new SaveData();

            saveData.playerData = p._playerData;

            saveData.tileGroundDatas = tile;
            saveData.eventManager = p._EventManager;
            saveData.monsterIllustration = p.monsterIllustration;
            saveData.timeLineDic = timeLineDic;

            MemoryStream ms = new MemoryStream();
            ProtoBuf.Serializer.Serialize(ms, saveData);

            string saveDataBase64 = System.Convert.ToBase64String(ms.ToArray());
            PlayerPrefs.SetString(SaveData.savePrefix, saveDataBase64);

            Singleton<Player>.Instance.saveToCloud(saveDataBase64);

            Singleton<XmasMissionData>.Instance.SaveData();
        }
        else
        {
            Debug.Log("Not in gameplay , Can't save");
        }
    }

    public static SaveData load(bool isFromCloud , string cloudData)
    {
        if (!isFromCloud)
        {
            string saveDataBase64 = PlayerPrefs.GetString(SaveData.savePrefix);

            byte[] bytes = System.Convert.FromBase64String(saveDataBase64);

            MemoryStream ms = new MemoryStream(bytes);
            SaveData data = ProtoBuf.Serializer.Deserialize<SaveData>(ms);

            return data;
        }
        else
        {
            byte[] bytes = System.Convert.FromBase64String(cloudData);

            MemoryStream ms = new MemoryStream(bytes);
            SaveData data = ProtoBuf.Serializer.Deserialize<SaveData>(ms);

            return data;
        }

    }
}

[ProtoContract]
public class SaveData
{
    public static string savePrefix = "Save";

    /// <summary>
    /// The ProtoMember numbers are the field tags in stored saves; changing or reusing one stops
    /// existing saves from reading back into that field.
    /// </summary>
    [ProtoMember(10)]
    public PlayerData playerData;

    [ProtoMember(30)]
    public List<TileGroundData> tileGroundDatas;




    [ProtoMember(50)]
    public EventManager eventManager;

    [ProtoMember(60)]
    public Dictionary<int, MonsterIllustrationData> monsterIllustration;

    [ProtoMember(80)]
    public Dictionary<DateTime, TimeLineData> timeLineDic;
}
