/*
 * Turns taps on the world map into actions on the tapped tile. OnMouseDown maps the first touch to
 * a tile and may highlight its grid cell. Update and OnMouseDrag then mark the gesture canceled
 * after a 0.5 s hold, a move of more than 50 pixels, a touch over UI or a second finger. OnMouseUp
 * runs the action for the current control state only if the gesture was not canceled.
 * currentOpenTile, isMouseDown and touchCanceled carry the gesture from press to release and are
 * cleared at its end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class WorldMapClickReceiver : MonoBehaviour {
    /// <summary>
    /// Screen position of the first touch at press time, in pixels; the drag check measures the
    /// distance from this point.
    /// </summary>
    private Vector2 beginTouchPosition;
    private bool isMouseDown;
    private bool touchCanceled;
    public TileGround currentOpenTile;
    public float longPressSecend;
    public WorldMapGrid worldMapGrid;
    // Update is called once per frame
    void Update()
    {
        // Counts only while a tile is under the press and nothing has canceled it yet. Past 0.5 s
        // the gesture is canceled, so a long hold ends with no action on release.
        if(isMouseDown && !touchCanceled && currentOpenTile != null)
        {
            longPressSecend += Time.deltaTime;
            if(longPressSecend >= 0.5f)
            {
                touchCanceled = true;
            }
        }
    }
    void OnMouseDown()
    {
        // Copied into a list so the count can be checked before touches[0] is read. With mouse
        // input the list is empty and no tile gets selected.
        var touches = new List<Touch>();
        touches.AddRange(Input.touches);
        if (touches.Count > 0)
        {
            // A press that starts over a UI element is ignored, and this gesture's state is left
            // as it was.
            if (EventSystem.current.IsPointerOverGameObject(touches[0].fingerId))
            {
                return;
            }
            beginTouchPosition = touches[0].position;
        }

        touchCanceled = false;
        isMouseDown = true;
        longPressSecend = 0;
        TileGround groundSelected = null;
        if(touches.Count > 0)
        {
            Vector3 worldPosition = Camera.main.ScreenToWorldPoint(touches[0].position);
            Vector2 tileIndex = PointToCoordinate(worldPosition.x, worldPosition.y);
            groundSelected = Singleton<Player>.Instance.GetTileByCoordinate((int)tileIndex.x, (int)tileIndex.y);
        }
        currentOpenTile = groundSelected;

        //高亮
        if (currentOpenTile != null)
        {
            // Only the three targeting states highlight the pressed cell; presses in ECS_None,
            // ECS_Snowman and ECS_XmasObject get no highlight.
            if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlRain
                || Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlMeteor
                || Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlCleaner)
            {
                worldMapGrid.SetGridSelected(currentOpenTile._AreaTag, true);
            }
        }
    }

    void OnMouseDrag()
    {
        var touches = new List<Touch>();
        touches.AddRange(Input.touches);

        if (touches.Count > 0)
        {
            if (!touchCanceled)
            {
                // A move of more than 50 pixels from the press point counts as a pan, not a tap,
                // so the gesture is canceled and the highlight removed.
                if (50f <
                    Vector2.Distance(beginTouchPosition, touches[0].position))
                {
                    touchCanceled = true;
                    if (currentOpenTile != null)
                    {
                        worldMapGrid.SetGridSelected(currentOpenTile._AreaTag, false);
                    }
                }
            }
            if (EventSystem.current.IsPointerOverGameObject(touches[0].fingerId))
            {
                touchCanceled = true;
                if (currentOpenTile != null)
                {
                    worldMapGrid.SetGridSelected(currentOpenTile._AreaTag, false);
                }
            }
        }

        // A second finger cancels the tap whatever the first finger did.
        if (Input.touchCount >= 2)
        {
            touchCanceled = true;
            if (currentOpenTile != null)
            {
                worldMapGrid.SetGridSelected(currentOpenTile._AreaTag, false);
            }
        }
    }

    void OnMouseUp()
    {
        var touches = new List<Touch>();
        touches.AddRange(Input.touches);
        if (touches.Count > 0)
        {
            if (EventSystem.current.IsPointerOverGameObject(touches[0].fingerId))
            {
                return;
            }
            beginTouchPosition = touches[0].position;
        }
        // Unity's bool conversion is false both for null and for a destroyed object, so a tile
        // removed during the press skips all actions.
        if ((bool)currentOpenTile)
        {
            if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlRain)
            {
                if (!touchCanceled && isMouseDown)
                {
                    // Tiles with the Hotel or Reserve effect only show a localized message at the
                    // pointer, looked up by text ids 2042 and 2066 in the current language; other
                    // tiles open the ground info panel.
                    if (currentOpenTile.HasEffect(TileGroundEffectType.Hotel))
                    {
                        Singleton<UIManager>.Instance.setTextmessage(Camera.main.ScreenToWorldPoint(Input.mousePosition), Singleton<TableManager>.Instance._LocalizationTextTable[2042].textDic[Singleton<Player>.Instance._CurrentLanguage]);
                    }
                    else if (currentOpenTile.HasEffect(TileGroundEffectType.Reserve))
                    {
                        Singleton<UIManager>.Instance.setTextmessage(Camera.main.ScreenToWorldPoint(Input.mousePosition), Singleton<TableManager>.Instance._LocalizationTextTable[2066].textDic[Singleton<Player>.Instance._CurrentLanguage]);
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.GetUIController<UIGroundInfoPanel>(UITAG.GroundInfo).OpenUIWithTileGround(currentOpenTile);
                    }
                }
            }
            else if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlMeteor)
            {
                // A meteor must be in stock. The use is counted before the effect runs, and then
                // the map goes back to play: monster colliders are re-enabled, the grid is hidden
                // around the camera and HideHomeScreen(false) is called.
                if (!touchCanceled && isMouseDown && Singleton<Player>.Instance._playerData.MeteorInvetory > 0)
                {
                    Singleton<Player>.Instance._playerData.MeteorInvetory--;
                    Singleton<Player>.Instance._playerData.UsedMeteor++;
                    Singleton<EventViewManager>.Instance.onPerformMeteorEffect(currentOpenTile);
                    Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(true);
                    // Converts the camera position to tile units; for example, a camera at (14.9,
                    // 8.55) gives (10, 5). DisplayVisibleGrid uses this tile as the center of the
                    // fade ring.
                    int curX = (int)(Camera.main.transform.position.x / 1.49f);
                    int curY = (int)(Camera.main.transform.position.y / 1.71f);
                    Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(curX, curY, false);
                    Singleton<UIManager>.Instance.HideHomeScreen(false);
                    Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "AfterMeteorite", string.Empty, Singleton<Player>.Instance._playerData.UsedMeteor);
                    Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "AfterMeteorite", currentOpenTile._AreaTag.ToString(), 0);
                }
            }
            else if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlCleaner)
            {
                // Same exit steps as the meteor branch, but with no used-count and no analytics.
                if (!touchCanceled && isMouseDown && Singleton<Player>.Instance._playerData.CleanerInvetory > 0)
                {
                    Singleton<Player>.Instance._playerData.CleanerInvetory--;
                    Singleton<EventViewManager>.Instance.onPerformCleanerEffect(currentOpenTile);
                    Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(true);
                    int curX = (int)(Camera.main.transform.position.x / 1.49f);
                    int curY = (int)(Camera.main.transform.position.y / 1.71f);
                    Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(curX, curY, false);
                    Singleton<UIManager>.Instance.HideHomeScreen(false);
                }
            }
            else if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_None)
            {
                if (!touchCanceled && isMouseDown)
                {
                    // Sound is skipped for rock and the four desert ground types, but the Gardener
                    // achievement count still rises on every tap that reaches this point.
                    currentOpenTile.PlantWave();
                    if (currentOpenTile._DisplayGroundType != GroundType.EGT_Rock
                        && currentOpenTile._DisplayGroundType != GroundType.EGT_Desert_1
                        && currentOpenTile._DisplayGroundType != GroundType.EGT_Desert_2
                        && currentOpenTile._DisplayGroundType != GroundType.EGT_Desert_3
                        && currentOpenTile._DisplayGroundType != GroundType.EGT_Desert_4)
                        Singleton<AudioManager>.Instance.PlayPlantSoundEffect();
                    Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.Gardener]++;
                    Singleton<Player>.Instance.achievementChecker(AchievementCounter.Gardener);
                    Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Map, "ClickPlant", string.Empty, 0);
                }
            }
            else if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_Snowman)
            {
                if (!touchCanceled && isMouseDown)
                {
                    // Snowman and object placement are one-shot: the state is set back to ECS_None
                    // right after.
                    Singleton<XmasEventManager>.Instance.BuildSnowman(currentOpenTile);
                    Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(true);
                    int curX = (int)(Camera.main.transform.position.x / 1.49f);
                    int curY = (int)(Camera.main.transform.position.y / 1.71f);
                    Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(curX, curY, false);
                    Singleton<UIManager>.Instance.HideHomeScreen(false);
                    Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
                }
            }
            // This is a plain if, not part of the else-if chain; because the snowman branch sets
            // ECS_None first, one release never runs both.
            if(Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_XmasObject)
            {
                if (!touchCanceled && isMouseDown)
                {
                    Vector3 touchWorldPosition = Camera.main.ScreenToWorldPoint(touches[0].position);

                    // The world y is also used as z for the placed object.
                    Singleton<XmasEventManager>.Instance.PutXmasObject(new Vector3(touchWorldPosition.x,touchWorldPosition.y,touchWorldPosition.y));
                    Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(true);
                    int curX = (int)(Camera.main.transform.position.x / 1.49f);
                    int curY = (int)(Camera.main.transform.position.y / 1.71f);
                    Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(curX, curY, false);
                    Singleton<UIManager>.Instance.HideHomeScreen(false);
                    Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
                }
            }

            // Any highlight from the press is removed whichever branch ran, including for canceled
            // gestures.
            worldMapGrid.SetGridSelected(currentOpenTile._AreaTag, false);
        }

        UIGroundInfoPanel infoPanel = Singleton<UIManager>.Instance.GetUIController<UIGroundInfoPanel>(UITAG.GroundInfo);
        // A completed tap on a different tile, or on no tile at all, closes an open info panel;
        // canceled gestures such as pans leave it open.
        if (infoPanel.tagetInfoTileGround != currentOpenTile && !touchCanceled && infoPanel.isOpened())
        {
            infoPanel.CloseUI();
        }
        isMouseDown = false;
        currentOpenTile = null;
    }

    /// <summary>
    /// Maps a world point to a column and row on a grid whose columns are 1.49 units wide and rows
    /// 1.72 high, with odd columns shifted down by 0.86, which is half a row. For example, (4.5,
    /// 2.0) gives column (int)3.02 = 3, which is odd, so y becomes 1.14 and the row is (int)0.66 =
    /// 0, giving (3, 0). The casts truncate toward zero.
    /// </summary>
    Vector2 PointToCoordinate(float x, float y)
    {
        int mapX = (int)(x / 1.49f);
        if (mapX % 2 == 1)
        {
            y -= 0.86f;
        }
        int mapY = (int)(y / 1.72f);
        
        return new Vector2(mapX, mapY);
    }
}
