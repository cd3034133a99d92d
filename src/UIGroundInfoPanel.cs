/*
 * Shows the figures of one tile and runs its Rain or Sun action. OpenUIWithTileGround sets the
 * tile before opening. From then on Update redraws every frame while a tile is set, so the figures
 * follow changes made elsewhere. A button calls the tile's action and turns the returned code into
 * an animation with a cloud line, a cloud line about energy, or a floating localized message, then
 * redraws.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Info of the tile picked in watering mode: ground, water rank (water), food and the energy that
/// rain or sun would cost, with the Rain and Sun buttons. Sun shows only once it is unlocked.
/// </summary>
public class UIGroundInfoPanel : BasicUIController
{
    public Text groundText;
    public Text waterText;
    public Text foodText;
    public Text rainCostText;
    public Text sunCostText;
    public GameObject sunButton;

    public TileGround tagetInfoTileGround;

    public void OpenUIWithTileGround(TileGround tile)
    {
        tagetInfoTileGround = tile;
        OpenUI();
        Refresh();
    }

    void Update()
    {
        if (tagetInfoTileGround != null)
            Refresh();
    }

    private void Refresh()
    {
        TileGround tile = tagetInfoTileGround;
        bool sun = Singleton<Player>.Instance._playerData.SunAvailable;
        // Drops the EGT_ prefix from the enum name for display.
        groundText.text = tile._TileGroundData._CurrentGroundType.ToString().Replace("EGT_", "");
        waterText.text = tile._CurrentWaterRank + " (" + tile._TileGroundData._Water + ")";
        foodText.text = tile._TileGroundData._Food.ToString();
        rainCostText.text = tile.GetRainEnergyRequirement().ToString();
        // While sun is locked its cost text is blank and its button hidden.
        sunCostText.text = sun ? tile.GetSunEnergyRequirement().ToString() : string.Empty;
        sunButton.SetActive(sun);
    }

    public void OnClickRain()
    {
        ShowResult(tagetInfoTileGround.Rain(), true);
    }

    public void OnClickSun()
    {
        ShowResult(tagetInfoTileGround.Sun(), false);
    }

    /// <summary>
    /// rain picks the rain animation when the action succeeds. Any code other than SUCCESS,
    /// ENERGY_NOT_ENOUGH and the four listed below falls to text 2152.
    /// </summary>
    private void ShowResult(ERROR_CODE code, bool rain)
    {
        TileGround tile = tagetInfoTileGround;
        if (code == ERROR_CODE.SUCCESS)
        {
            if (rain)
                tile.PlayRainAnimation();
            else
                tile.PlaySunAnimation();
            Singleton<CloudManager>.Instance.TalkWhenWatering();
        }
        else if (code == ERROR_CODE.ENERGY_NOT_ENOUGH)
        {
            Singleton<CloudManager>.Instance.talkWhenLackOfEnergy();
        }
        else
        {
            // Text ids: 2042 hotel, 2066 reserve, 2150 water full, 2151 already dry, 2152 not now.
            int textId = code == ERROR_CODE.HOTEL_EFFECT ? 2042
                : code == ERROR_CODE.RESERVE ? 2066
                : code == ERROR_CODE.UPPERBOUND ? 2150
                : code == ERROR_CODE.LOWERBOUND ? 2151 : 2152;
            Singleton<UIManager>.Instance.setTextmessage(tile.transform.position,
                Singleton<TableManager>.Instance._LocalizationTextTable[textId].textDic[Singleton<Player>.Instance._CurrentLanguage]);
        }
        // Redraws at once so the new water rank and costs show after the action.
        Refresh();
    }
}
