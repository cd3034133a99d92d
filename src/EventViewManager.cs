/*
 * Keeps the island's event visuals in step with the player's event list, and handles taps on event
 * ships, the hotel, the lake monster shadow and the cargo ship. Update rebuilds the views through
 * UpdateEventView whenever isEventViewDirty is set. The refresh timer sets that flag, and so do
 * the popup confirm and cancel handlers, which change the player's event manager and then flag a
 * rebuild instead of redrawing views themselves. UpdateEventView creates or removes the tour
 * group, hotel, lake experiment and hunter camp objects from the event list. It then picks which
 * arriving ship to show and checks the lake monster and sun unlocks. The meteor, cleaner and
 * poison effects spawn prefabs under this object and return the control state to ECS_None when
 * their own control mode is still active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
/// <summary>
/// Single scene instance reached through Singleton&lt;EventViewManager&gt;. Every view it spawns is
/// parented to its transform, so spawned objects share its rotation and are destroyed along with
/// it.
/// </summary>
public class EventViewManager : Singleton<EventViewManager>
{
    // Ori ship animator
    public Animator _TourGroupAnimator;
    /// <summary>
    /// Driven apart from the other two ships: its Exist flag follows isGoodShipReady at each
    /// rebuild and again after an ad reward is consumed.
    /// </summary>
    public Animator _GoodShipAnimator;
    /// <summary>
    /// Shares the arriving-ship role with _TourGroupAnimator. After a rebuild with an event chosen,
    /// exactly one of the two has Exist set, picked by a coin flip whatever the event type is.
    /// </summary>
    public Animator _HotelShipAnimator;

    // Tour group people prefabs
    public GameObject _HumanPrefab1;
    /// <summary>
    /// Each tour person is built from one of the two human prefabs, with even odds.
    /// </summary>
    public GameObject _HumanPrefab2;

    // Hotel prefab
    public GameObject _HotelPrefab;

    // Meteor prefab
    public GameObject _StonePrefab;
    /// <summary>
    /// Fires use these prefabs in turn, indexed by the running fire count modulo the list length,
    /// so the list must not be empty when a meteor lands.
    /// </summary>
    public List<GameObject> _FirePrefabs;

    // Cleaner prefab
    public GameObject _CleanerPrefab;

    // Posion prefab
    public GameObject _PosionPrefab;

    // Vending machine prefab
    public GameObject _DNAStorePrefab;
    public GameObject _DNARecoverPrefab;

    // Lake experiment
    public GameObject _ExperimentPrefab;

    // Hunter camp
    public GameObject _HunterCampPrefab;

    // Current event exist
    public IslandEventType _CurrentEventShip = IslandEventType.None;

    // Avoid dirty update
    private GameObject _HotelView;

    // Terurist ui node
    public GameObject _TourGroupSoundNode;

    // Camera control
    public MoveCamera _camera;

    // Lake monster
    public GameObject LakeMonsterShadow;
    /// <summary>
    /// Set by UpdateLakeMonster to the lake tile under the shown shadow, and read by
    /// OnClickLakeMonster as the tile for the new monster.
    /// </summary>
    public TileGround LakeTile;

    // Lake experiment
    private GameObject _LakeExperimentView;

    // Hunter camp
    private GameObject _HunterCampView;

    // Dirty flag
    public bool isEventViewDirty = true;

    // Cached People
    private List<GameObject> _TourGroupPeople = new List<GameObject>();

    // Refresh interval
    public float _refeshTimer = 30.0f;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Only update current state is gameplay
        if (Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Gameplay)
            return;

        // A rebuild runs at most once per frame, so several handlers flagging it in the same frame
        // cause only one rebuild.
        if (isEventViewDirty)
        {
            UpdateEventView();
            isEventViewDirty = false;
        }

        // The timer counts only gameplay frames, because the early return above skips it. It first
        // fires after 30 seconds of gameplay and, once reset to 100, every 100 seconds after that.
        _refeshTimer -= Time.deltaTime;
        if (_refeshTimer < 0)
        {
            isEventViewDirty = true;
            _refeshTimer = 100;
        }
    }

    #region Event Update Union
    /// <summary>
    /// Rebuilds every event view from the player's event list and rerolls the arriving ship. Each
    /// section scans the whole list. For the hotel, lake experiment and hunter, the last matching
    /// entry wins when several exist. Views are created only when missing, so repeated rebuilds
    /// keep the objects already in the scene.
    /// </summary>
    private void UpdateEventView()
    {
        // Update tour group 
        bool hasTourGroup = false;

        foreach (EventData data in Singleton<Player>.Instance._EventManager._EventDataList)
        {
            if (data._Type == IslandEventType.TourGroup)
            {
                hasTourGroup = true;
            }
        }

        // While a tour group event exists, people are topped up to five. Otherwise all of them are
        // removed, and the sound node is hidden.
        if (hasTourGroup)
        {
            CreateTourGroupPeople();
        }
        else
        {
            CleanTourGroupPeople();
        }
        
        // Update hotel
        bool hasHotel = false;
        EventData hotelEvent = null;

        foreach (EventData data in Singleton<Player>.Instance._EventManager._EventDataList)
        {
            if (data._Type == IslandEventType.Hotel)
            {
                hasHotel = true;
                hotelEvent = data;
            }
        }

        if (hasHotel)
        {
            // CreateHotel builds the hotel only when none exists, so a hotel already shown stays
            // where it was first placed.
            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(hotelEvent.Coordinate_x, hotelEvent.Coordinate_y);
            CreateHotel(tile.gameObject);
        }
        else
        {
            CleanHotel();
        }

        // Update lake experiment
        bool hasLakeExperiment = false;
        EventData lakeExpEvent = null;

        foreach (EventData data in Singleton<Player>.Instance._EventManager._EventDataList)
        {
            if (data._Type == IslandEventType.LakeExperiment)
            {
                hasLakeExperiment = true;
                lakeExpEvent = data;
            }
        }

        if (hasLakeExperiment)
        {
            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(lakeExpEvent.Coordinate_x, lakeExpEvent.Coordinate_y);
            // With no tile at the event's coordinates, nothing is created and any existing
            // experiment view is left as it is.
            if (tile)
            {
                CreateLakeExperiment(tile.gameObject);
            }
        }
        else
        {
            CleanLakeExperiment();
        }

        // Update monster hunter
        bool hasHunter = false;
        EventData hunterEvent = null;

        foreach (EventData data in Singleton<Player>.Instance._EventManager._EventDataList)
        {
            if (data._Type == IslandEventType.MonsterHunter)
            {
                hasHunter = true;
                hunterEvent = data;
            }
        }

        if (hasHunter)
        {
            // Unlike the hotel and the lake experiment, an existing hunter camp is moved to the
            // current event tile on every rebuild.
            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(hunterEvent.Coordinate_x, hunterEvent.Coordinate_y);
            if (tile)
            {
                CreateHunter(tile.gameObject);
            }
        }
        else
        {
            CleanHunter();
        }


        // Update coming ships
        List<IslandEventType> validEvents = new List<IslandEventType>();

        // Only types whose ready checks pass right now can arrive. NatureReserve, LakeExperiment
        // and MonsterHunter can be picked but send no analytics below.
        if (Singleton<Player>.Instance._EventManager.isHotelReady())
        {
            validEvents.Add(IslandEventType.Hotel);
        }
        if (Singleton<Player>.Instance._EventManager.isApeReady())
        {
            validEvents.Add(IslandEventType.Ape);
        }
        if (Singleton<Player>.Instance._EventManager.isLakeExperimentReady())
        {
            validEvents.Add(IslandEventType.LakeExperiment);
        }
        if (Singleton<Player>.Instance._EventManager.isMonsterHunterReady())
        {
            validEvents.Add(IslandEventType.MonsterHunter);
        }
        if (Singleton<Player>.Instance._EventManager.isNatureReserveReady())
        {
            validEvents.Add(IslandEventType.NatureReserve);
        }
        if (Singleton<Player>.Instance._EventManager.isTourGroupReady())
        {
            validEvents.Add(IslandEventType.TourGroup);
        }

        if (validEvents.Count <= 0)
        {
            _CurrentEventShip = IslandEventType.None;
        }
        else
        {
            // Random.Range with int bounds excludes the upper bound, so every ready type has equal
            // odds. With three ready types, index 0, 1 or 2 each comes up a third of the time.
            int randomIndex = Random.Range(0, validEvents.Count);
            _CurrentEventShip = validEvents[randomIndex];
        }

        // These analytics calls happen on every rebuild that picks one of these types, including
        // timer refreshes that pick the same type again.
        if (_CurrentEventShip == IslandEventType.Hotel)
            Singleton<AnalyticsManager>.Instance.ResortCome();
        else if (_CurrentEventShip == IslandEventType.Ape)
            Singleton<AnalyticsManager>.Instance.AnimalCome();
        else if (_CurrentEventShip == IslandEventType.TourGroup)
            Singleton<AnalyticsManager>.Instance.TouristCome();

        if (_CurrentEventShip == IslandEventType.None)
        {
            _TourGroupAnimator.SetBool("Exist", false);
            _HotelShipAnimator.SetBool("Exist", false);
        }
        else
        {
            // The ship model shown does not depend on the chosen type. Only _CurrentEventShip
            // decides what OnClickEventShip offers.
            if(Random.value > 0.5f)
            {
                _TourGroupAnimator.SetBool("Exist", true);
                _HotelShipAnimator.SetBool("Exist", false);
            }
            else
            {
                _TourGroupAnimator.SetBool("Exist", false);
                _HotelShipAnimator.SetBool("Exist", true);
            }
        }

        // The cargo ship is handled apart from the event ship, so both can be shown at once.
        bool isGoodShipAvailable = Singleton<Player>.Instance._EventManager.isGoodShipReady();
        if (isGoodShipAvailable)
            Singleton<AnalyticsManager>.Instance.CargoCome();

        _GoodShipAnimator.SetBool("Exist", isGoodShipAvailable);

        // Play sound
        if (_CurrentEventShip != IslandEventType.None)
        {
            // The ship sound plays on every rebuild that picks an event, timer refreshes included.
            Singleton<AudioManager>.Instance.PlayShipSoundEffect();
        }

        // Both unlock checks run at the end of every rebuild. Once the lake monster is unlocked,
        // its check only keeps the shadow hidden. Once the sun flag is saved, its check does
        // nothing.
        UpdateLakeMonster();
        UpdateSunAvailable();
    }
    #endregion

    #region Lake Monster
    /// <summary>
    /// Shows the lake monster's shadow while the monster is locked and one of two fixed tiles, (12,
    /// 6) and then (9, 7), is lake holding at least the food that monster 15's table row asks for;
    /// the first tile that qualifies wins. If the monster is unlocked or neither tile qualifies,
    /// the shadow is hidden. A missing table row returns early and leaves the shadow as it was.
    /// </summary>
    private void UpdateLakeMonster()
    {
        if (!Singleton<Player>.Instance._playerData.IsLakeMonsterAvailable)
        {
            MonsterTableData monsterData = Singleton<TableManager>.Instance.GetMonsterTableByID(15);
            if (monsterData == null)
                return;

            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(12, 6);
            if (tile._TileGroundData._CurrentGroundType == GroundType.EGT_Lake &&
                tile.GetRestFoodOnGround() >= monsterData.Food)
            {
                Vector3 tilepos = tile.transform.position;
                tilepos.z = 100;
                LakeTile = tile;
                LakeMonsterShadow.transform.position = tilepos;
                // A shadow already shown keeps the spin it has.
                if (!LakeMonsterShadow.activeSelf)
                    StartCoroutine(LakeMonsterMove());
                LakeMonsterShadow.SetActive(true);

                return;
            }
 
            tile = Singleton<Player>.Instance.GetTileByCoordinate(9, 7);
            if (tile._TileGroundData._CurrentGroundType == GroundType.EGT_Lake &&
                tile.GetRestFoodOnGround() >= monsterData.Food)
            {
                Vector3 tilepos = tile.transform.position;
                tilepos.z = 100;
                LakeTile = tile;
                LakeMonsterShadow.transform.position = tilepos;
                // A shadow already shown keeps the spin it has.
                if (!LakeMonsterShadow.activeSelf)
                    StartCoroutine(LakeMonsterMove());
                LakeMonsterShadow.SetActive(true);

                return;
            }            
        }

        LakeMonsterShadow.SetActive(false);
    }

    /// <summary>
    /// Turns the shadow about the z axis by -2 degrees every 0.02 seconds; 720 steps make two full
    /// turns in at least 14.4 seconds. The coroutine runs on this manager, not on the shadow, so
    /// hiding the shadow does not stop the current run. It only stops the next run from starting.
    /// </summary>
    IEnumerator LakeMonsterMove()
    {
        for (int i = 0; i < 720; i++)
        {
            LakeMonsterShadow.transform.localRotation = Quaternion.AngleAxis(i * -2.0f, Vector3.forward);
            yield return new WaitForSeconds(0.02f);
        }

        if(LakeMonsterShadow.activeSelf)
            StartCoroutine(LakeMonsterMove());
    }

    /// <summary>
    /// Unlocks the lake monster on tap. It saves the flag, hides the shadow, sends the cloud over
    /// the camera with a localized line, and queues monster 15 on LakeTile as the next monster with
    /// a tick value of 14400. It relies on LakeTile set by UpdateLakeMonster, the only place in
    /// this class that shows the shadow. A later tap does nothing, since the flag is already saved.
    /// </summary>
    public void OnClickLakeMonster()
    {
        // Check game state
        if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_Snapshot)
            return;

        if (!Singleton<Player>.Instance._playerData.IsLakeMonsterAvailable)
        {
            // Save data
            Singleton<Player>.Instance._playerData.IsLakeMonsterAvailable = true;

            LakeMonsterShadow.SetActive(false);

            // Cloud action
            Vector3 campos = Camera.main.transform.position;
            // The cloud's target keeps the camera's x and y and takes a z of -10.
            Singleton<CloudManager>.Instance.MoveTo(new Vector3(campos.x, campos.y, -10.0f), 2.0f, false);
            Singleton<CloudManager>.Instance.Talk(Singleton<TableManager>.Instance._LocalizationTextTable[2044].textDic[Singleton<Player>.Instance._CurrentLanguage], 2.0f);

            // Create next monster - lake monster
            MonsterData monsterData = MonsterData.CreateWithID(15, LakeTile);
            Singleton<Player>.Instance._playerData.NextMonsterData = monsterData;
            Singleton<Player>.Instance._playerData.NextMonsterTick = 14400;            
        }
    }
    #endregion

    #region Sun

    /// <summary>
    /// Unlocks the sun once the water ranks of all tiles add up to more than 600. Exactly 600 is
    /// not enough: 200 tiles at rank 3 fall short, and one more rank point anywhere tips it over.
    /// After the flag is saved the check is skipped, so the cloud line plays once.
    /// </summary>
    private void UpdateSunAvailable()
    {
        if (!Singleton<Player>.Instance._playerData.SunAvailable)
        {
            int total = 0;
            foreach (TileGround tile in Singleton<Player>.Instance.GetAllTileGround())
            {
                total += tile._CurrentWaterRank;
            }

            if (total > 600)
            {
                // Cloud action
                Vector3 campos = Camera.main.transform.position;
                Singleton<CloudManager>.Instance.MoveTo(new Vector3(campos.x, campos.y, -10.0f), 2.0f, true);
                Singleton<CloudManager>.Instance.Talk(Singleton<TableManager>.Instance._LocalizationTextTable[2045].textDic[Singleton<Player>.Instance._CurrentLanguage], 4.0f);

                // Save data
                Singleton<Player>.Instance._playerData.SunAvailable = true;
            }
        }
    }
    #endregion

    #region Tour Grioup
    private void CreateTourGroupPeople()
    {
        // Tops the group up to five people at once around the tour group tile. Each person wanders
        // around the centre of a tile within 2 of that tile.
        if(_TourGroupPeople.Count < 5)
        { 
            // Reads the tour group event's coordinates. UpdateEventView calls this method only
            // when such an event is in the list.
            EventData eventData = Singleton<Player>.Instance._EventManager.GetEventData(IslandEventType.TourGroup);
            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);
            List<TileGround> neartiles = Singleton<Player>.Instance.GetTileAreaByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y, 2);

            // Sound effect node change
            _TourGroupSoundNode.transform.position = tile.transform.position;
            // The sound node follows the group, and it is active only with sound effects on.
            _TourGroupSoundNode.SetActive(Singleton<Player>.Instance._playerData.isSEOn);

            for (int i = _TourGroupPeople.Count; i < 5; i++)
            {
                GameObject human = null;
                if (Random.value > 0.5f)
                {
                    human = Instantiate(_HumanPrefab1,
                        tile.transform.position,
                        gameObject.transform.rotation,
                        gameObject.transform);
                }
                else
                {
                    human = Instantiate(_HumanPrefab2,
                        tile.transform.position,
                        gameObject.transform.rotation,
                        gameObject.transform);
                }

                // Each person's wander centre is a random tile within 2 of the event tile. All of
                // them spawn on the event tile itself and then spread over nearby tiles.
                int index = Random.Range(0, neartiles.Count);
                Role role = human.GetComponent<Role>();
                Vector2 center = new Vector2(neartiles[index].transform.position.x, neartiles[index].transform.position.y);
                role.SetAroundCenter(center);
                _TourGroupPeople.Add(human);
            }
        }
    }

    /// <summary>
    /// Spawns people one at a time. Each run tests the count, waits 0.2 seconds, adds one person
    /// and starts the next run, and the chain stops when a run begins with five or more cached.
    /// From an empty list, five people appear over about one second. The count is tested before
    /// each run's wait, not after it.
    /// </summary>
    IEnumerator CreateTourGroupPerson()
    {
        if (_TourGroupPeople.Count < 5)
        {
            yield return new WaitForSeconds(0.2f);

            EventData eventData = Singleton<Player>.Instance._EventManager.GetEventData(IslandEventType.TourGroup);
            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);
            List<TileGround> neartiles = Singleton<Player>.Instance.GetTileAreaByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y, 2);

            GameObject human = null;
            if (Random.value > 0.5f)
            {
                human = Instantiate(_HumanPrefab1,
                    tile.transform.position,
                    gameObject.transform.rotation,
                    gameObject.transform);
            }
            else
            {
                human = Instantiate(_HumanPrefab2,
                    tile.transform.position,
                    gameObject.transform.rotation,
                    gameObject.transform);
            }

            // Here the person is cached before its centre is set, the reverse of the order in
            // CreateTourGroupPeople.
            _TourGroupPeople.Add(human);
            int index = Random.Range(0, neartiles.Count);
            Role role = human.GetComponent<Role>();
            Vector2 center = new Vector2(neartiles[index].transform.position.x, neartiles[index].transform.position.y);
            role.SetAroundCenter(center);

            StartCoroutine(CreateTourGroupPerson());
        }
    }

    /// <summary>
    /// Destroys every cached person and empties the list, so the next top-up starts from zero.
    /// </summary>
    private void CleanTourGroupPeople()
    {
        for(int i = 0; i < _TourGroupPeople.Count; i++)
        {
            Destroy(_TourGroupPeople[i]);
        }
        _TourGroupPeople.Clear();

        _TourGroupSoundNode.SetActive(false);
    }
    #endregion

    #region Hotel
    /// <summary>
    /// Creates the hotel only when none exists. Its AudioSource starts enabled only with sound
    /// effects on, and UpdateSoundEnable keeps it in step after that.
    /// </summary>
    private void CreateHotel(GameObject targer)
    {
        if (_HotelView == null)
        {
            _HotelView = Instantiate(_HotelPrefab,
            targer.transform.position,
            gameObject.transform.rotation,
            gameObject.transform);

            _HotelView.GetComponent<AudioSource>().enabled = Singleton<Player>.Instance._playerData.isSEOn;
        }
    }

    /// <summary>
    /// Tapping the hotel collects its diamonds, with the coin effect for what was paid out.
    /// </summary>
    public void OnClickHotel()
    {
        // GetHotelDiamond gives the amount paid out. The coin effect plays only for a positive
        // amount while the hotel view exists. The viewport point, 0 to 1 on each axis, is scaled
        // by the camera's pixel size, so (0.5, 0.25) on a 1920 by 1080 view becomes (960, 270).
        int value = Singleton<Player>.Instance._EventManager.GetHotelDiamond();
        if (value > 0 && _HotelView != null)
        {
            Vector3 catchPos = Camera.main.WorldToViewportPoint(_HotelView.transform.position);
            Singleton<UIManager>.Instance.PlayCoinEffect(new Vector3(catchPos.x * Camera.main.pixelWidth, catchPos.y * Camera.main.pixelHeight, 0.0f), value);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the field is cleared now. That lets a
    /// CreateHotel call later in the same frame build a new view.
    /// </summary>
    private void CleanHotel()
    {
        if (_HotelView != null)
        {
            Destroy(_HotelView);
            _HotelView = null;
        }
    }
    #endregion

    #region Hunter
    private void CreateHunter(GameObject target)
    {
        if (_HunterCampView == null)
        {
            _HunterCampView = Instantiate(_HunterCampPrefab,
            target.transform.position,
            gameObject.transform.rotation,
            gameObject.transform);            
        }
        else
        {
            _HunterCampView.transform.position = target.transform.position;
        }
    }

    private void CleanHunter()
    {
        if (_HunterCampView != null)
        {
            Destroy(_HunterCampView);
            _HunterCampView = null;
        }
    }
    #endregion

    #region Experment

    /// <summary>
    /// Like the hotel, an existing experiment view is never moved to a new tile.
    /// </summary>
    private void CreateLakeExperiment(GameObject targer)
    {
        if (_LakeExperimentView == null)
        {
            _LakeExperimentView = Instantiate(_ExperimentPrefab,
            targer.transform.position,
            gameObject.transform.rotation,
            gameObject.transform);
        }
    }

    private void CleanLakeExperiment()
    {
        if (_LakeExperimentView != null)
        {
            Destroy(_LakeExperimentView);
            _LakeExperimentView = null;
        }
    }
    #endregion

    /// <summary>
    /// Offers the arriving ship's event in a popup. Rain control is closed first, then snapshot
    /// mode blocks the tap. If the event chosen at the last rebuild is no longer ready, no popup
    /// opens and a rebuild is flagged so the next frame picks again. None has no case, so a tap
    /// with no event does nothing.
    /// </summary>
    public void OnClickEventShip()
    {
        // Check close water ui
        if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlRain)
        {
            UIFunctionButton uif = Singleton<UIManager>.Instance.GetUIController<UIFunctionButton>(UITAG.FunctionButton);
            uif.CloseWatering();
            Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
        }

        // Check game state
        if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_Snapshot)
            return;

        // Handle event ship button
        switch (_CurrentEventShip)
        {
            case IslandEventType.Ape:
                if (Singleton<Player>.Instance._EventManager.isApeReady())
                {
                    // Each case opens the shared TextPopUp with its own localized text and its own
                    // confirm and cancel handlers. The three trailing flags are the same in every
                    // case.
                    TextPopUp popUp = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
                    popUp.OpenUI();
                    popUp.show(Singleton<TableManager>.Instance._LocalizationTextTable[2008].textDic[Singleton<Player>.Instance._CurrentLanguage],
                                                        OnConfirmApe,
                                                        OnCancelApe,
                                                        true, false, true);
                }
                else
                {
                    isEventViewDirty = true;
                }
                break;
            case IslandEventType.Hotel:
                if (Singleton<Player>.Instance._EventManager.isHotelReady())
                {
                    TextPopUp popUp = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
                    popUp.OpenUI();
                    popUp.show(Singleton<TableManager>.Instance._LocalizationTextTable[2007].textDic[Singleton<Player>.Instance._CurrentLanguage],
                        OnConfirmHotel,
                        OnCancelHotel,
                        true, false, true);
                }
                else
                {
                    isEventViewDirty = true;
                }
                break;
            case IslandEventType.LakeExperiment:
                if (Singleton<Player>.Instance._EventManager.isLakeExperimentReady())
                {
                    TextPopUp popUp = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
                    popUp.OpenUI();
                    popUp.show(Singleton<TableManager>.Instance._LocalizationTextTable[2059].textDic[Singleton<Player>.Instance._CurrentLanguage],
                        OnConfirmLakeExperiment,
                        OnCancelLakeExperiment,
                        true, false, true);
                }
                else
                {
                    isEventViewDirty = true;
                }
                break;
            case IslandEventType.NatureReserve:
                if (Singleton<Player>.Instance._EventManager.isNatureReserveReady())
                {
                    TextPopUp popUp = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
                    popUp.OpenUI();
                    popUp.show(Singleton<TableManager>.Instance._LocalizationTextTable[2060].textDic[Singleton<Player>.Instance._CurrentLanguage],
                       OnConfirmNatureReserve,
                       OnCancelNatureReserve,
                       true, false, true);
                }
                else
                {
                    isEventViewDirty = true;
                }
                break;
            case IslandEventType.MonsterHunter:
                if (Singleton<Player>.Instance._EventManager.isMonsterHunterReady())
                {
                    TextPopUp popUp = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
                    popUp.OpenUI();
                    popUp.show(Singleton<TableManager>.Instance._LocalizationTextTable[2058].textDic[Singleton<Player>.Instance._CurrentLanguage],
                       OnConfirmMonsterHunter,
                       OnCancelMonsterHunter,
                       true, false, true);
                }
                else
                {
                    isEventViewDirty = true;
                }
                break;
            case IslandEventType.TourGroup:
                if (Singleton<Player>.Instance._EventManager.isTourGroupReady())
                {
                    TextPopUp popUp = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
                    popUp.OpenUI();
                    popUp.show(Singleton<TableManager>.Instance._LocalizationTextTable[2006].textDic[Singleton<Player>.Instance._CurrentLanguage],
                                                        OnConfirmTourGroup,
                                                        OnCancelTourGroup,
                                                        true, false, true);
                }
                else
                {
                    isEventViewDirty = true;
                }
                break;
        }        
    }

    /// <summary>
    /// Cancel puts the tour group on cooldown. Unlike the other event cancels, it does not call
    /// SetEventInterval.
    /// </summary>
    public void OnCancelTourGroup()
    {
        Singleton<AnalyticsManager>.Instance.TouristCancel();

        Singleton<Player>.Instance._EventManager.SetTourGroupCooldown();
        isEventViewDirty = true;
    }

    public void OnConfirmTourGroup()
    {
        Singleton<AnalyticsManager>.Instance.TouristAccept();

        // Readiness is tested again at confirm time. If it no longer holds, only the analytics
        // call above has any effect.
        if (Singleton<Player>.Instance._EventManager.isTourGroupReady())
        {
            // The new event's tile is focused below. The coin effect of 5 is placed where the tour
            // ship appears on screen.
            EventData tourdata = Singleton<Player>.Instance._EventManager.AddTourGroupEvent();

            // Add gold particle
            Vector3 catchPos = Camera.main.WorldToViewportPoint(_TourGroupAnimator.transform.position);
            Vector3 particlePos = new Vector3(catchPos.x * Camera.main.pixelWidth, catchPos.y * Camera.main.pixelHeight, 0.0f);
            Singleton<UIManager>.Instance.PlayCoinEffect(particlePos, 5);

            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(tourdata.Coordinate_x, tourdata.Coordinate_y);
            if (tile != null)
            {
                _camera.CameraFocus(tile.gameObject, 3.4f, 2.0f);
                Singleton<AudioManager>.Instance.PlayHumanDropSoundEffect();

                _TourGroupSoundNode.transform.position = tile.transform.position;
                _TourGroupSoundNode.SetActive(Singleton<Player>.Instance._playerData.isSEOn);

                // The coroutine adds people one by one. The rebuild flagged below also runs
                // CreateTourGroupPeople, which tops the group up at once if the new event is in
                // the list.
                StartCoroutine(CreateTourGroupPerson());
            }
            
            Singleton<TimeLineManager>.Instance.add(System.DateTime.Now, TimeLineEvent.TourGroupEvent, string.Empty);

            isEventViewDirty = true;
        }
    }

    public void OnCancelHotel()
    {
        Singleton<AnalyticsManager>.Instance.ResortCancel();

        // Cancel sets both the hotel cooldown and the shared event interval.
        Singleton<Player>.Instance._EventManager.SetHotelCooldown();
        Singleton<Player>.Instance._EventManager.SetEventInterval();
        isEventViewDirty = true;
    }

    public void OnConfirmHotel()
    {
        Singleton<AnalyticsManager>.Instance.ResortAccept();

        if (Singleton<Player>.Instance._EventManager.isHotelReady())
        {
            // The hotel is built at once instead of waiting for the flagged rebuild. That rebuild
            // then skips creation, because the view already exists.
            EventData eventData = Singleton<Player>.Instance._EventManager.AddHotelEvent();

            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);

            CreateHotel(tile.gameObject);

            _camera.CameraFocus(tile.gameObject, 3.4f, 2.0f);
            Singleton<TimeLineManager>.Instance.add(System.DateTime.Now, TimeLineEvent.HotelEvent, string.Empty);

            isEventViewDirty = true;
            Singleton<Player>.Instance._EventManager.SetEventInterval();
        }
    }

    public void OnCancelApe()
    {
        Singleton<AnalyticsManager>.Instance.AnimalCancel();

        Singleton<Player>.Instance._EventManager.SetApeCooldown();
        Singleton<Player>.Instance._EventManager.SetEventInterval();
        isEventViewDirty = true;
    }

    public void OnConfirmApe()
    {
        Singleton<AnalyticsManager>.Instance.AnimalAccept();

        if (Singleton<Player>.Instance._EventManager.isApeReady())
        {
            // No ape view is built here. The new event's tile is only focused, and the rebuild
            // does not create one either.
            EventData eventData = Singleton<Player>.Instance._EventManager.AddApeEvent();

            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);
            
            _camera.CameraFocus(tile.gameObject, 3.4f, 2.0f);
            Singleton<TimeLineManager>.Instance.add(System.DateTime.Now, TimeLineEvent.ApeEvent, string.Empty);

            isEventViewDirty = true;
            Singleton<Player>.Instance._EventManager.SetEventInterval();
        }
    }

    public void OnCancelNatureReserve()
    {
        Singleton<Player>.Instance._EventManager.SetNatureReserveCooldown();
        Singleton<Player>.Instance._EventManager.SetEventInterval();
        isEventViewDirty = true;
    }

    public void OnConfirmNatureReserve()
    {
        if (Singleton<Player>.Instance._EventManager.isNatureReserveReady())
        {
            EventData eventData = Singleton<Player>.Instance._EventManager.AddNatureReserveEvent();

            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);
            
            // Nature reserve, lake experiment and hunter focus at 3.7, where the tour group, hotel
            // and ape use 3.4.
            _camera.CameraFocus(tile.gameObject, 3.7f, 2.0f);


            isEventViewDirty = true;
            Singleton<Player>.Instance._EventManager.SetEventInterval();
        }
    }

    public void OnCancelLakeExperiment()
    {
        Singleton<Player>.Instance._EventManager.SetLakeExperimentCooldown();
        Singleton<Player>.Instance._EventManager.SetEventInterval();
        isEventViewDirty = true;
    }

    public void OnConfirmLakeExperiment()
    {
        if (Singleton<Player>.Instance._EventManager.isLakeExperimentReady())
        {
            EventData eventData = Singleton<Player>.Instance._EventManager.AddLakeExperimentEvent();

            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);
            
            _camera.CameraFocus(tile.gameObject, 3.7f, 2.0f);

            isEventViewDirty = true;
            Singleton<Player>.Instance._EventManager.SetEventInterval();
        }
    }

    public void OnCancelMonsterHunter()
    {
        Singleton<Player>.Instance._EventManager.SetMonsterHunterCooldown();
        Singleton<Player>.Instance._EventManager.SetEventInterval();
        isEventViewDirty = true;
    }

    public void OnConfirmMonsterHunter()
    {
        if (Singleton<Player>.Instance._EventManager.isMonsterHunterReady())
        {
            EventData eventData = Singleton<Player>.Instance._EventManager.AddMonsterHunterEvent();

            TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);

            // This is the only confirm handler that tests the tile before focusing the camera on
            // it.
            if(tile)
                _camera.CameraFocus(tile.gameObject, 3.7f, 2.0f);

            isEventViewDirty = true;
            Singleton<Player>.Instance._EventManager.SetEventInterval();
        }
    }

    // Event Method
    public void onPerformMeteorEffect(TileGround tile)
    {
        // The sound and timeline entry happen at once, before the meteor lands. The coroutine
        // plays the visuals and records the meteor event partway through.
        StartCoroutine(PerformMeteorEffect(tile));

        Singleton<AudioManager>.Instance.PlayMeteorSoundEffect();
        Singleton<TimeLineManager>.Instance.add(System.DateTime.Now, TimeLineEvent.MeteorEvent, string.Empty);        
    }

    /// <summary>
    /// The stone starts 10 units right of and above the tile and moves 0.2 per step for 50 steps,
    /// exactly 10 in all. It reaches the tile about 0.75 seconds after the first 0.4 second wait.
    /// </summary>
    private IEnumerator PerformMeteorEffect(TileGround tile)
    {
        // Focus into this tile
        _camera.CameraFocus(tile.gameObject, 8.0f, 2.0f);

        yield return new WaitForSeconds(0.4f);

        // Stone animation
        GameObject stone = Instantiate(_StonePrefab, new Vector3(tile.transform.position.x + 10.0f, tile.transform.position.y + 10.0f, 0.0f),
                                                gameObject.transform.rotation, 
                                                gameObject.transform);
        for (int i = 0; i < 50; i++)
        {
            stone.transform.position += new Vector3(-0.2f, -0.2f, 0);
            yield return new WaitForSeconds(0.015f);
        }        

        Singleton<UIManager>.Instance.playShineEffect();
        _camera.ShakeCamera(0.2f, 2f, true);

        // Add to event
        Singleton<Player>.Instance._EventManager.AddMeteorEvent(tile._CoorX, tile._CoorY);

        // The meteor event is recorded at impact, and the stone is removed 0.05 seconds later.
        yield return new WaitForSeconds(0.05f);

        GameObject.Destroy(stone);
        
        // Fire animation
        List<GameObject> fireList = new List<GameObject>();
        List<TileGround> neartiles = Singleton<Player>.Instance.GetTileAreaByCoordinate(tile._CoorX, tile._CoorY, 2);
        foreach (TileGround neartile in neartiles)
        {
            // The loop bound is drawn again at every test. Since Random.Range(1, 4) gives 1 to 3,
            // each tile within 2 of the impact gets at least one fire and at most three.
            for (int i = 0; i < Random.Range(1, 4); i++)
            {
                float posx = neartile.transform.position.x + Random.Range(-0.5f, 0.5f);
                float posy = neartile.transform.position.y + Random.Range(-0.5f, 0.5f);
                // A fire's z is its y minus 0.5, so depth follows its height on the map.
                GameObject fire = Instantiate(_FirePrefabs[fireList.Count % _FirePrefabs.Count],
                                        new Vector3(posx, posy, posy - 0.5f),
                                        gameObject.transform.rotation,
                                        gameObject.transform);
                fireList.Add(fire);
            }
        }

        yield return new WaitForSeconds(1.0f);

        // Fires go out one at a time in random order, one every 0.1 seconds, so 20 fires take two
        // seconds to clear.
        while (fireList.Count > 0)
        {
            GameObject fire = fireList[Random.Range(0, fireList.Count)];
            fireList.Remove(fire);
            GameObject.Destroy(fire);

            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.2f);

        // Only ECS_ControlMeteor is reset. Any other control state set during the animation is
        // kept.
        if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlMeteor)
        {
            // Back to normal state
            Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
        }
    }

    /// <summary>
    /// Offers the cargo ship's ad reward. Here snapshot mode is checked before rain control is
    /// closed, the reverse of the order in OnClickEventShip.
    /// </summary>
    public void OnClickGoodShip()
    {
        // Check game state
        if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_Snapshot)
            return;

        // Check close water ui
        if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlRain)
        {
            UIFunctionButton uif = Singleton<UIManager>.Instance.GetUIController<UIFunctionButton>(UITAG.FunctionButton);
            uif.CloseWatering();
            Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
        }

        if (Singleton<Player>.Instance._EventManager.isGoodShipReady())
        {
            TextPopUp popUp = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
            popUp.OpenUI();

            string infoString;
            // Both texts use entry 2036, filled with an amount from a per-level table indexed by
            // WindmillLevel - 1. Level 1 reads index 0, so WindmillLevel must be at least 1.
            if (Singleton<Player>.Instance._EventManager.isSuperGoodShipReady())
            {
                infoString = string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[2036].textDic[Singleton<Player>.Instance._CurrentLanguage],
                                                        Singleton<GlobalDefine>.Instance.EnergyPerSuperGoodShip[Singleton<Player>.Instance._playerData.WindmillLevel - 1]);
            }
            else
            {
                infoString = string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[2036].textDic[Singleton<Player>.Instance._CurrentLanguage],
                    Singleton<GlobalDefine>.Instance.EnergyPerADReward[Singleton<Player>.Instance._playerData.WindmillLevel - 1]);
            }

            popUp.show(infoString,
                                                OnConfirmGoodShip,
                                                OnCancelGoodShip,
                                                true, false, true);
        }
    }

    /// <summary>
    /// Declining changes nothing, and the cargo ship's animator flag is left as it was.
    /// </summary>
    public void OnCancelGoodShip()
    {

    }

    public void OnConfirmGoodShip()
    {
        // The reward type is fixed now and passed into the ad's finish callback, so the reward is
        // settled only after the ad ends.
        if (Singleton<Player>.Instance._EventManager.isGoodShipReady())
        {
            if (Singleton<Player>.Instance._EventManager.isSuperGoodShipReady())
            {
                Singleton<ADManager>.Instance.setFinishCallback(()=> OnFinishAD(ADRewardType.SuperEnergy));
            }
            else
            {
                Singleton<ADManager>.Instance.setFinishCallback(() => OnFinishAD(ADRewardType.Energy));
            }

            Singleton<ADManager>.Instance.playAD();
        }
    }

    /// <summary>
    /// OnConsumeAD decides whether the reward is granted; only then do the effect and the cargo
    /// ship update run. Int Random.Range excludes the top, so Diamond and Energy show 2 to 4 icons
    /// and SuperEnergy 20 to 49. The Exist flag is read again afterwards, so the ship hides once it
    /// is no longer ready.
    /// </summary>
    public void OnFinishAD(ADRewardType type)
    {
        if (Singleton<Player>.Instance._EventManager.OnConsumeAD(type))
        {
            // Add gold particle
            Vector3 catchPos = Camera.main.WorldToViewportPoint(_GoodShipAnimator.transform.position);
            Vector3 particlePos = new Vector3(catchPos.x * Camera.main.pixelWidth, catchPos.y * Camera.main.pixelHeight, 0.0f);

            switch (type)
            {
                case ADRewardType.Diamond:
                    Singleton<UIManager>.Instance.PlayCoinEffect(particlePos, Random.Range(2, 5));
                    break;
                case ADRewardType.Energy:
                    Singleton<UIManager>.Instance.PlayEnergyEffect(particlePos, Random.Range(2, 5));
                    break;
                case ADRewardType.SuperEnergy:
                    Singleton<UIManager>.Instance.PlayEnergyEffect(particlePos, Random.Range(20, 50));
                    break;
            }            

            _GoodShipAnimator.SetBool("Exist", Singleton<Player>.Instance._EventManager.isGoodShipReady());
        }
    }

    // Event Method
    public void onPerformCleanerEffect(TileGround tile)
    {
        // Clears toxicity on the tile and on its near grounds, then flags the toxic effect to
        // redraw. The cleaner object is placed on the tile with z equal to its y.
        tile._TileGroundData._Toxic = 0;
        foreach (TileGround neartile in tile.GetNearGrounds())
        {
            neartile._TileGroundData._Toxic = 0;
        }

        Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();

        GameObject clearer = Instantiate(_CleanerPrefab,
            new Vector3(tile.transform.position.x, tile.transform.position.y, tile.transform.position.y),
            gameObject.transform.rotation,
            gameObject.transform);

        // Only cleaner mode is reset, as in the other effect methods.
        if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlCleaner)
        {
            // Back to normal state
            Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
        }
    }

    /// <summary>
    /// Plays the poison prefab at the target, focuses the camera on it, re-enables monster touch
    /// colliders, shows the visible grid and the home screen, and leaves poison mode. The poisoning
    /// itself happens 1.5 seconds later in doPosionEffect.
    /// </summary>
    public void onPerformPosionEffect(TileGround tile, GameObject target, MonsterData data)
    {
        // Instantiate posion gameobject
        Instantiate(_PosionPrefab,
            new Vector3(target.transform.position.x, target.transform.position.y, target.transform.position.y),
            gameObject.transform.rotation,
            gameObject.transform);

        // Focus camera
        Camera.main.GetComponent<MoveCamera>().CameraFocus(target, 5f, 1.5f);

        // Active monster touch collider
        Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(true);

        // Active grid for every monster
        int tileX = (int)(Camera.main.transform.position.x / 1.49f);
        // Each camera coordinate is divided by its fixed factor and truncated toward zero, so a
        // camera y of 3.5 gives row 2.
        int tileY = (int)(Camera.main.transform.position.y / 1.71f);
        Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(tileX, tileY, false);
        Singleton<UIManager>.Instance.HideHomeScreen(false);

        // Set control state back
        if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_Poison)
        {
            // Back to normal state
            Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
        }

        // Coroutine for effect finish
        StartCoroutine(doPosionEffect(tile, data));
    }

    /// <summary>
    /// After 1.5 seconds, spends one poison: the tile gains one toxic point and the monster dies.
    /// With an empty inventory nothing happens, even though the visuals have already played.
    /// </summary>
    private IEnumerator doPosionEffect(TileGround tile, MonsterData data)
    {
        yield return new WaitForSeconds(1.5f);

        if (Singleton<Player>.Instance._playerData.PoisonInvetory > 0)
        {
            Singleton<Player>.Instance._playerData.PoisonInvetory -= 1;
            tile._TileGroundData._Toxic += 1;
            Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();

            data.Die();
        }
    }

    // Update sound enable
    public void UpdateSoundEnable()
    {
        // The sound node is active only while tour people exist and sound effects are on. The
        // hotel's AudioSource follows the same sound effect setting.
        _TourGroupSoundNode.SetActive(_TourGroupPeople.Count > 0 &&  Singleton<Player>.Instance._playerData.isSEOn);
        if (_HotelView != null)
            _HotelView.GetComponent<AudioSource>().enabled = Singleton<Player>.Instance._playerData.isSEOn;
    }

    // DNAStore
    public void onPerformDNAStoreEffect(GameObject target)
    {
        // Instantiate DNA store gameobject
        Instantiate(_DNAStorePrefab,
            new Vector3(target.transform.position.x, target.transform.position.y, target.transform.position.y),
            gameObject.transform.rotation,
            gameObject.transform);
    }

    // DNA Recover
    // Create DNARecover effect
    public void onPerformDNARecoverEffect(GameObject target)
    {
        // Instantiate gameobject
        Instantiate(_DNARecoverPrefab,
            new Vector3(target.transform.position.x, target.transform.position.y, target.transform.position.y),
            gameObject.transform.rotation,
            gameObject.transform);
    }
}
