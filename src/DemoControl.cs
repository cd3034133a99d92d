/*
 * Debug buttons that rewrite game state directly: grant resources, wipe the map, randomize water
 * or spawn monsters. Each marks the views it changed as dirty so they redraw. The object hides
 * itself on Start, so the buttons only work once something reactivates it.
 */
using UnityEngine;

public class DemoControl : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        this.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onClickEnergy()
    {
        // Fills energy and coin and refreshes the coin display, then adds 10 toxic to every tile.
        Player.Instance._playerData.Energy = 99999999;
        Player.Instance._playerData.GameCoin = 9999999;
        UIManager.Instance.refreshCoin();
        foreach (var tile in Player.Instance.GetAllTileGround())
        {
            tile._TileGroundData._Toxic += 10;
        }
    }

    public void onClickZero()
    {
        foreach (var tile in Player.Instance.GetAllTileGround())
        {
            // Monsters die from the end of the list backwards, and the list is cleared afterwards
            // in any case.
            for (int i = tile._TileGroundData._monsters.Count - 1; i > -1; i--)
            {
                tile._TileGroundData._monsters[i].Die();
            }
            tile._TileGroundData._monsters.Clear();
            tile._TileGroundData._Effects.Clear();
            tile._TileGroundData._Water = 0;
            tile._TileGroundData._Food = 0;
            tile._TileGroundData._Toxic = 0;
            // Each tile gets its own area tag from its coordinates: tile (3, 7) gets 3007.
            tile._TileGroundData._AreaTag = tile._CoorX * 1000 + tile._CoorY;
            tile.SetGroundWaterDirty();
            tile.SetGroundFoodDirty();
        }

        Player.Instance._EventManager._EventDataList.Clear();
        Player.Instance._EventManager.isEventEnable = true;
        Player.Instance._EventManager.ResetCountdwon();
        EventViewManager.Instance.isEventViewDirty = true;
        ToxicEffectControl.Instance.SetToxicEffectDirty();
        // Discovered monsters go back to Appear in the illustration book; energy and coin are set
        // to zero last.
        foreach (var monsterInfo in Player.Instance.monsterIllustration)
        {
            if (monsterInfo.Value.currentState == MonsterState.Discover)
            {
                monsterInfo.Value.currentState = MonsterState.Appear;
            }
        }
        Player.Instance._playerData.Energy = 0;
        Player.Instance._playerData.GameCoin = 0;
        UIManager.Instance.refreshCoin();
    }

    public void onClickRandomGround()
    {
        foreach (var tile in Player.Instance.GetAllTileGround())
        {
            tile._TileGroundData._Water = Random.Range(0, Singleton<GlobalDefine>.Instance.MaxWater);
            tile.SetGroundWaterDirty();
        }
        Player.Instance._EventManager.isEventEnable = true;
        Player.Instance._EventManager.ResetCountdwon();
        EventViewManager.Instance.isEventViewDirty = true;
    }

    public void onClickBornMonster()
    {
        // Tiles are visited in shuffled order, the Unity null check skips destroyed tiles, and
        // only non-null births are added to a tile.
        foreach (var tile in GlobalDefine.ShuffleList<TileGround>(Player.Instance.GetAllTileGround()))
        {
            if (tile)
            {
                var mon = tile.MonsterBorn();
                if (mon != null)
                {
                    tile._TileGroundData._monsters.Add(mon);
                }

            }
        }

        MonsterViewManager.Instance.SetMonsterViewDirty();
    }
}
