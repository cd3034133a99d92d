/*
 * Every three seconds works out an ice level from 1 to 4 from the player's tiles, shows the
 * matching one of four level objects, and notifies MonsterViewManager when the level changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class IceMountainView : MonoBehaviour
{
    float _timer;
    public GameObject IceLevel1;
    public GameObject IceLevel2;
    public GameObject IceLevel3;
    public GameObject IceLevel4;
    int lastLevel;
    List<TileGround> IceLand = new List<TileGround>();
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        _timer += Time.deltaTime;
        if (_timer >= 3)
        {
            int level = GetIceMountainLevel();
            IceLevel1.gameObject.SetActive(level == 1);
            IceLevel2.gameObject.SetActive(level == 2);
            IceLevel3.gameObject.SetActive(level == 3);
            IceLevel4.gameObject.SetActive(level == 4);
            _timer = 0;

            // lastLevel starts at 0 while levels are at least 1, so the first check always
            // notifies.
            if (lastLevel != level)
            {
                Singleton<MonsterViewManager>.Instance.SetIceMountainViewDirty();
                lastLevel = level;
            }
        }
    }

    public int GetIceMountainLevel()
    {
        // Height-0 tiles are collected once and cached; if there are none, the scan repeats on
        // every call.
        if (IceLand.Count <= 0)
        {
            foreach (TileGround tileGround in Singleton<Player>.Instance.GetAllTileGround())
            {
                if (tileGround._Height == 0)
                    IceLand.Add(tileGround);
            }
        }

        int IceLandLevelSum = 0;
        foreach (TileGround tileGround in IceLand)
        {
            IceLandLevelSum += tileGround._CurrentWaterRank;
        }
        // Integer division by 3, then clamping; e.g. ranks 2, 3 and 4 sum to 9 and give level 3,
        // while a sum of 2 gives 0, which is raised to 1.
        IceLandLevelSum /= 3;

        if (IceLandLevelSum < 1)
            IceLandLevelSum = 1;
        else if (IceLandLevelSum > 4)
            IceLandLevelSum = 4;

        return IceLandLevelSum;
    }
}
