using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// State of the holiday event: the bag of GiftItems (id = Item), Santa, elves, snowmen and placed
/// trees or flowers. Saved apart from the main record, as base64 protobuf under its own
/// PlayerPrefs key. The require fields are tuning values and are not saved.
/// </summary>
[ProtoContract]
public class XmasMissionData : Singleton<XmasMissionData>
{
    public static string savePrefix = "XmasSave";

    // Seconds from a taken gift until Santa flies again.
    public double SantaInterval = 3600;
    // Parts one snowman takes from the bag, and souls one revival takes.
    public int hatRequire = 1;
    public int scarfRequire = 1;
    public int stickRequire = 1;
    public int carrotRequire = 1;
    public int buttonsRequire = 1;
    public int soulRequire = 4;

    [ProtoMember(10)]
    public List<GiftItem> Bag = new List<GiftItem>();
    [ProtoMember(20)]
    public DateTime LastGiftTime;
    [ProtoMember(30, IsRequired = true)]
    public int ElfCount = 4;
    [ProtoMember(40)]
    public DateTime LastCollectElfTimer;
    [ProtoMember(50)]
    public bool hasSnowman;
    // Snowman id -> area tag of its tile.
    [ProtoMember(60)]
    public Dictionary<int, int> Snowmans = new Dictionary<int, int>();
    // Position -> Item id (7 flower, 8 rainforest tree, 9 forest tree).
    [ProtoMember(70)]
    public Dictionary<CustomVector3, int> XmasObject = new Dictionary<CustomVector3, int>();

    public void SaveData()
    {
        MemoryStream ms = new MemoryStream();
        Serializer.Serialize(ms, this);
        PlayerPrefs.SetString(savePrefix, Convert.ToBase64String(ms.ToArray()));
    }

    /// <summary>
    /// Starts from a fresh event state; a local save is read over it. The cloud record carries no
    /// holiday data, so a restore from the cloud starts fresh.
    /// </summary>
    public void LoadData(bool isFromCloud)
    {
        Bag.Clear();
        Snowmans.Clear();
        XmasObject.Clear();
        LastGiftTime = LastCollectElfTimer = new DateTime();
        ElfCount = 4;
        hasSnowman = false;
        if (!isFromCloud && PlayerPrefs.HasKey(savePrefix))
        {
            Serializer.Merge(new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(savePrefix))), this);
        }
    }

    public int GetQuantity(Item id)
    {
        GiftItem have = Bag.Find(i => i.id == (int)id);
        return have == null ? 0 : have.quantity;
    }

    /// <summary>
    /// Adds item.quantity (negative removes) to the bag entry of item.id; the passed item is copied,
    /// never stored.
    /// </summary>
    public void UpdateBag(GiftItem item)
    {
        GiftItem have = Bag.Find(i => i.id == item.id);
        if (have == null)
        {
            have = new GiftItem(item.id, item.nameId, item.buyWeight, item.dropWeight, 0);
            Bag.Add(have);
        }
        have.quantity += item.quantity;
    }

    public void IncGift()
    {
        UpdateBag(new GiftItem((int)Item.Gift, 2122, 0, 0, 1));
    }

    public void IncSoul()
    {
        UpdateBag(new GiftItem((int)Item.Souls, 2128, 0, 0, 1));
    }
}
