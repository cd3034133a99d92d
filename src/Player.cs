/*
 * Keeps the player's saved state and runs the game's fixed-step simulation. PlayerData holds the
 * serialized values: energy capped at a maximum, coins, timers, achievement arrays, inventories,
 * the next monster waiting to be born, settings and mission data. Player's Update adds real time
 * to GameUpdateTimer and runs one GameUpdate per 1.5 seconds of it, up to 100 per frame. Each tick
 * updates water, grounds, monsters, field-guide states, achievements, events, missions and energy.
 * LoadRecord credits time spent away, capped at one day, into that timer, so the catch-up ticks
 * run over the following frames. Saves happen every 60 seconds of gameplay, after coin changes and
 * on pause, and can be sent to Play Games saved games.
 */
using UnityEngine;
using System;
using ProtoBuf;
using System.Linq;
using System.Collections.Generic;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

/// <summary>
/// Protobuf finds each field in saved data by its ProtoMember number, so changing or reusing a
/// number stops existing saves from loading into that field.
/// </summary>
[ProtoContract]
public class PlayerData
{
	/// <summary>
	/// The raw field is the one serialized, so loading a save writes it directly and skips the
	/// MaxEnergy clamp in the Energy setter.
	/// </summary>
	[ProtoMember(10)]
	private int _Energy = 0;

	[ProtoMember(20)]
	public int GameCoin = 0;

	/// <summary>
	/// Set to DateTime.Now on every gameplay or load frame; LoadRecord and resume compare it with
	/// the current time to credit time spent away.
	/// </summary>
	[ProtoMember(30)]
	public DateTime GameTime;

	/// <summary>
	/// Counts down once per tick; at zero every tile consumes water and the count restarts at
	/// ConsumeTicks.
	/// </summary>
	[ProtoMember(40)]
	public int WaterTickCount = 0;

	/// <summary>
	/// Seconds not yet turned into ticks. Update takes it away in 1.5-second steps, and saving it
	/// keeps the leftover time across sessions.
	/// </summary>
	[ProtoMember(50)]
	public float GameUpdateTimer =  0.0f;

	// Progress
	[ProtoMember(60)]
	public int WindmillLevel = 1;
	/// <summary>
	/// The properties below create a 100-element array when the field is null, so an old save
	/// without these fields reads as all zeros. Indexes are AchievementCounter values cast to int.
	/// </summary>
	[ProtoMember(70)]
	public int[] _AchievementCounter;
	public int[] AchievementCounter {
		get{
			if (_AchievementCounter == null)
				_AchievementCounter = new int[100];

			return _AchievementCounter;
		}

		set{
			_AchievementCounter = value;
		}
	}

	[ProtoMember(71)]
	public int[] _AchievementRewardCounter;
	/// <summary>
	/// Read by achievementChecker as the current level of each achievement and used as the index
	/// into that achievement's Target array.
	/// </summary>
	public int[] AchievementRewardCounter {
		get{
			if (_AchievementRewardCounter == null)
				_AchievementRewardCounter = new int[100];

			return _AchievementRewardCounter;
		}

		set{
			_AchievementRewardCounter = value;
		}
	}

	/// <summary>
	/// updateAchievement counts the true entries at indexes 1 through 9.
	/// </summary>
	[ProtoMember(72)]
	public bool[] _AchievementFlag;
	public bool[] AchievementFlag {
		get{
			if (_AchievementFlag == null)
				_AchievementFlag = new bool[100];

			return _AchievementFlag;
		}

		set{
			_AchievementFlag = value;
		}
	}

	[ProtoMember(80)]
	public int MeteorInvetory = 0;

	[ProtoMember(81)]
	public int UsedMeteor = 0;

	[ProtoMember(82)]
	public int UsedMonsterBoost = 0;

	[ProtoMember(83)]
	public int CleanerInvetory = 0;

	[ProtoMember(84)]
	public int DNAStoreInvetory = 0;

	[ProtoMember(85)]
	public int UsedDNAStore = 0;

	[ProtoMember(86)]
	public int PoisonInvetory = 0;

	[ProtoMember(87)]
	public int UsedPoison = 0;

	[ProtoMember(90)]
	public int TimelineLastOpenedDay = 0;

	/// <summary>
	/// The monster picked to be born when NextMonsterTick reaches zero. Null means no birth is
	/// pending, and the boost costs are then zero.
	/// </summary>
	[ProtoMember(100)]
	public MonsterData NextMonsterData = null;

	/// <summary>
	/// Ticks left before MonsterUpdate either hatches NextMonsterData or, if nothing is pending,
	/// picks a new one.
	/// </summary>
	[ProtoMember(101)]
	public int NextMonsterTick = 0;

	[ProtoMember(110)]
	public bool IsLakeMonsterAvailable = false;
	
	[ProtoMember(120)]
	public bool SunAvailable = false;

	[ProtoMember(130)]
	public DateTime lastLoginTime = new DateTime();

	[ProtoMember(140)]
	public int continousLoginDays = 0;

	/// <summary>
	/// Keys of achievement announcements already shown, so each level is announced only once.
	/// </summary>
	[ProtoMember(150)]
	public List<string> hintRecord = new List<string> ();

	[ProtoMember(160)]
	public bool isMusicOn = false;

	[ProtoMember(170)]
	public bool isSEOn = false;

	[ProtoMember(180)]
	public bool isInformOn = false;

	[ProtoMember(190)]
	public SystemLanguage currentLanguage = SystemLanguage.English;

	//mission
	[ProtoMember(200)]
	public MissionData missionData = new MissionData();

	//end
	[ProtoMember(210)]
	public bool IsEnd = false;

	[ProtoMember(220)]
	public bool HasRate = false;


	//DNA storage
	[ProtoMember(230)]
	public Dictionary<int,int> DNAStorage = new Dictionary<int, int> ();

	/// <summary>
	/// Only the upper bound is enforced. For example, with MaxEnergy 100 and 95 stored, adding 10
	/// stores 100. Negative results are not blocked, so code that spends energy checks the balance
	/// first.
	/// </summary>
	public int Energy
	{
		get
		{
			return _Energy;
		}

		set
		{
			if(value > GlobalDefine.Instance.MaxEnergy)
				_Energy = GlobalDefine.Instance.MaxEnergy;
			else
				_Energy = value;
		}
	}
}

/// <summary>
/// Holds the tile cache, the field-guide dictionary and the event manager next to PlayerData;
/// LoadRecord replaces all three, so references to the old objects go stale.
/// </summary>
public class Player : Singleton<Player>
{
	/// <summary>
	/// Also converts ticks to seconds for the next-monster countdown and for boost prices.
	/// </summary>
	private const float SecondPerTick = 1.5f;
	/// <summary>
	/// The leaderboard that sendLeatherboardData reports to.
	/// </summary>
	private const string leaderBoardId = "YOUR_LEADERBOARD_ID";

	/// <summary>
	/// The root searched for TileGround children. It must be assigned before the first
	/// GetAllTileGround call.
	/// </summary>
	public GameObject _WorldMap;

	public PlayerData _playerData = new PlayerData();

	/// <summary>
	/// Field-guide state for each species, keyed by monster table key; recordMonster moves these
	/// states forward on every tick.
	/// </summary>
	public Dictionary<int,MonsterIllustrationData> monsterIllustration = new Dictionary<int, MonsterIllustrationData>();
	public EventManager _EventManager = new EventManager();

	/// <summary>
	/// While true, time still builds up in GameUpdateTimer but no ticks run, so unpausing runs the
	/// whole backlog at up to 100 ticks per frame.
	/// </summary>
	private bool _PauseUpdate = false;
	private float _SaveTimer;
    /// <summary>
    /// Set by gainGameCoin and handled at the end of Update, so several coin changes in one frame
    /// lead to a single save.
    /// </summary>
    private bool isSave = false;

	/// <summary>
	/// Built on the first request and never rebuilt, so tiles added under _WorldMap later are not
	/// included.
	/// </summary>
	private List<TileGround> _tileGrounds = null;

	public SystemLanguage _CurrentLanguage{
		get{ 
            return _playerData.currentLanguage;
        }
	}

	/// <summary>
	/// Real seconds since launch or the last LoadRecord, reported as a timing event on each save.
	/// </summary>
	private float _LounchTimer = 0;

	/// <summary>
	/// Gives a new player starting energy; LoadRecord later replaces all of _playerData. The field
	/// guide is filled with an Undiscover entry for every table monster only if it is still empty.
	/// </summary>
	private void Start ()
	{
		_playerData.Energy = GlobalDefine.Instance.EnergyInitNewPlayer;
		//illustration
		if (monsterIllustration.Count <= 0) {
			foreach (KeyValuePair<int,MonsterTableData> data in TableManager.Instance._MonsterTable) {
				MonsterIllustrationData d = new MonsterIllustrationData(data.Value,MonsterState.Undiscover,0);
				monsterIllustration.Add(data.Key,d);
			}
		}
	}

	// Update is called once per frame
	void Update () {
		_LounchTimer += Time.deltaTime;

		if (GameController.Instance.CurrentGameState == GameState.EGS_Gameplay)
		{
			_playerData.GameUpdateTimer += Time.deltaTime;
			_playerData.GameTime = DateTime.Now;

			if(!_PauseUpdate)
			{
				// Worked example: a timer of 4.0 gives 2.67, so the loop runs for i = 1 and 2, and
				// 3.0 seconds are taken off, leaving 1.0. A full day credited by LoadRecord is
				// 57600 ticks, which the cap of 100 spreads over 576 frames.
				float fTickCount = _playerData.GameUpdateTimer/SecondPerTick;
				int nTickCount = 0;
				for(int i = 1; i <= fTickCount; i++)
				{
					GameUpdate(1);
					nTickCount++;

					//prevent endless update
					if(nTickCount >= 100)
						break;
				}
				// Only the time for ticks actually run is taken off, so the fractional remainder
				// and any capped backlog carry over to the next frame.
				_playerData.GameUpdateTimer -= (nTickCount * SecondPerTick);
			}

			_SaveTimer += Time.deltaTime;

			// The periodic save counts gameplay time only; the load state below ticks but never
			// saves on a timer.
			if (_SaveTimer > 60f) {
				SaveRecord ();
				_SaveTimer = 0f;
			}
		}
		else if (GameController.Instance.CurrentGameState == GameState.EGS_Load)
		{
			// Runs the same tick processing while loading, so the time credited by LoadRecord is
			// worked off before gameplay starts.
			_playerData.GameUpdateTimer += Time.deltaTime;
			_playerData.GameTime = DateTime.Now;

			if(!_PauseUpdate)
			{
				float fTickCount = _playerData.GameUpdateTimer/SecondPerTick;
				int nTickCount = 0;
				for(int i = 1; i <= fTickCount; i++)
				{
					GameUpdate(1);
					nTickCount++;

					//prevent endless update
					if(nTickCount >= 100)
						break;
				}
				_playerData.GameUpdateTimer -= (nTickCount * SecondPerTick);
			}
		}

        if (isSave)
        {
            SaveRecord();
            isSave = false;
        }
	}

    /// <summary>
    /// True while more than one tick's worth of time is still waiting, which means a backlog is
    /// being processed.
    /// </summary>
    public bool isTicksConsuming()
    {
        return _playerData.GameUpdateTimer > SecondPerTick;
    }

	public List<TileGround> GetAllTileGround()
	{
		if (_tileGrounds == null) {
			_tileGrounds = new List<TileGround>();

			TileGround[] grounds = _WorldMap.GetComponentsInChildren<TileGround>();
            
			foreach(TileGround ground in grounds)
            {
				_tileGrounds.Add(ground);
            }
		}

		return _tileGrounds;
	}

	/// <summary>
	/// Each tick runs in a fixed order: water, grounds, monsters, field-guide record, achievements,
	/// events, missions, then energy. Energy gain is read from EnergyGainPerTick at index
	/// WindmillLevel - 1, so a level of 1 reads index 0.
	/// </summary>
	private void GameUpdate(int ticks)
	{
		for (int i = 1; i <= ticks; i++) {

			// waterConsume
			_playerData.WaterTickCount--;
			// Water is used only every ConsumeTicks ticks, not on every tick.
			if (_playerData.WaterTickCount <= 0) {

				foreach (TileGround ground in GetAllTileGround()) {
					if (ground)
						ground.waterConsume ();
				}

				_playerData.WaterTickCount = GlobalDefine.Instance.ConsumeTicks;
			}

			// Ground
			GroundUpdate ();

			// Monster
			MonsterUpdate ();


			//recordMonster
			recordMonster ();

			//update achievement
			updateAchievement ();

			//Event
			_EventManager.UpdateEvent();

			//mission
			_playerData.missionData.UpdateMission();

			// Energy
			_playerData.Energy += GlobalDefine.Instance.EnergyGainPerTick[Player.Instance._playerData.WindmillLevel - 1];
			UIManager.Instance.refreshEnergy ();
		}
	}
	/// <summary>
	/// Uses two passes, so every tile has changed and used up its toxin before any tile updates its
	/// food.
	/// </summary>
	private void GroundUpdate()
	{
		foreach (TileGround ground in GetAllTileGround()) {
			
			if (ground) {
				ground.changeGround ();
				ground.ToxicConsume ();
			}
		}
		
		foreach (TileGround ground in GetAllTileGround()) {
			
			if (ground) {
				ground.FoodUpdate ();
			}
		}
	}

    /// <summary>
    /// Only when no monster is pending and the wait is over 40 ticks. For example, a wait of 500
    /// becomes 3, while a wait of 30 stays as it is.
    /// </summary>
    public void BoostNextMonsterTickOnRain()
    {
        // boost
        if (_playerData.NextMonsterData == null && _playerData.NextMonsterTick > 40)
        {
            _playerData.NextMonsterTick = 3;
        }
    }

	private void MonsterUpdate()
	{
		// The order is shuffled on every tick so that no tile always acts first.
		foreach (TileGround ground in GlobalDefine.ShuffleList(GetAllTileGround ())) {

			if(ground)
			{
				ground.MonsterUpdate();
			}
		}

		if (_playerData.NextMonsterTick > 0)
		{
			// In the newbie state, a pending monster's countdown is frozen; OnNewbieGroundUpdate
			// controls the timing instead.
			if (GameController.Instance.CurrentGameState == GameState.EGS_Newbie && _playerData.NextMonsterData != null)
			{
				return;
			}

			_playerData.NextMonsterTick--;
		} 
		else 
		{
			if (_playerData.NextMonsterData != null) {
				// Monster Born

				TileGround ground = GetTileByTag (_playerData.NextMonsterData._AreaTag);

				// The monster is linked to its tile, added to that tile's list, and the monster
				// views are marked for refresh.
				_playerData.NextMonsterData.SetDataFromRecord (ground);
				ground._TileGroundData._monsters.Add (_playerData.NextMonsterData);
				MonsterViewManager.Instance.SetMonsterViewDirty ();

				//perform achievement
				if (_playerData.NextMonsterData._ViewIndex > 0 && _playerData.NextMonsterData._MonsterTableData.SkinCondition [_playerData.NextMonsterData._ViewIndex - 1] == 1) {
					_playerData.AchievementCounter [(int)AchievementCounter.Stylist] += 1;
				}
			

				_playerData.NextMonsterData = null;
				// After a birth, a new candidate is picked 3 ticks later.
				_playerData.NextMonsterTick = 3;
				achievementChecker (AchievementCounter.Stylist);
			} 
			else {
				MonsterData monsterData = null;

				// The first tile, in shuffled order, that returns a monster supplies the
				// candidate.
				foreach (TileGround ground in GlobalDefine.ShuffleList(GetAllTileGround ())) {
					
					if(ground)
					{
						monsterData = ground.MonsterBorn();
						if(monsterData != null)
							break;
					}
				}


				if (monsterData == null) {
					// When no tile can produce a monster, the next attempt waits 23700 ticks.
					_playerData.NextMonsterTick = 23700;
				} else {
					//calculate tick
					List<MonsterData> monsterAllData = Player.Instance.GetAllMonsterData ();

					_playerData.NextMonsterData = monsterData;
					// The wait grows with the current population. For 12 monsters: 600 × (12/20 =
					// 0) + 300 × (12/5 = 2) + 40 × 14 = 0 + 600 + 560 = 1160 ticks. Integer
					// division already floors before FloorToInt is called.
					int waitPer20Creatures = 600 * Mathf.FloorToInt (monsterAllData.Count / 20);
					int waitPer5Creatures = 300 * Mathf.FloorToInt (monsterAllData.Count / 5);
					int waitPerCreature = 40 * (monsterAllData.Count + 2);
					int tick = waitPer20Creatures + waitPer5Creatures + waitPerCreature;
					_playerData.NextMonsterTick = tick;
				}
			}
		}
	}

	/// <summary>
	/// Seconds until the count reaches zero, less the time already building toward the next tick.
	/// For example, 10 ticks with 0.6 seconds stored gives 14.4 seconds. The result can be negative
	/// during a large backlog.
	/// </summary>
	public float GetNextMonsterTime()
	{
		return _playerData.NextMonsterTick * SecondPerTick - _playerData.GameUpdateTimer;
	}

	/// <summary>
	/// When nothing is pending, it sets the countdown to zero so the tick run directly below picks
	/// a candidate at once, without waiting for the timer.
	/// </summary>
	public void OnNewbieGroundUpdate()
	{
		// 1st monster will not generate randomly
		if(_playerData.NextMonsterData == null)
		{
			_playerData.NextMonsterTick = 0;
		}
		GameUpdate (1);
	}

	/// <summary>
	/// Linear search over every tile; returns null when no tile matches.
	/// </summary>
	public TileGround GetTileByCoordinate(int x, int y)
	{
		foreach (TileGround ground in GetAllTileGround()) {
			if(ground._CoorX == x && ground._CoorY == y)
			{
				return ground;
			}
		}
		return null;
	}

	/// <summary>
	/// Includes the centre tile itself, because its distance is zero.
	/// </summary>
	public List<TileGround> GetTileAreaByCoordinate(int x, int y, int distance)
	{
		List<TileGround> tileGrounds = new List<TileGround>();
		foreach (TileGround ground in GetAllTileGround()) {
			if( GlobalDefine.Instance.DistanceOfTile(ground._CoorX,ground._CoorY,x,y) <= distance)
			{
				tileGrounds.Add(ground);
			}
		}
		return tileGrounds;
	}


	/// <summary>
	/// Tags encode x × 1000 + y, so tag 12005 looks up (12, 5).
	/// </summary>
	public TileGround GetTileByTag(int tag)
	{
		return GetTileByCoordinate(tag/1000,tag%1000);
	}

	/// <summary>
	/// The same radius-1 area with the centre tile left out.
	/// </summary>
	public List<TileGround> GetNearTileByCoordinate(int x, int y)
	{
		List<TileGround> tiles = new List<TileGround> ();

		foreach (TileGround ground in GetTileAreaByCoordinate (x, y, 1)) {
			if (x != ground._CoorX || y != ground._CoorY) {
				tiles.Add (ground);
			}
		}

		return tiles;
	}

	public bool isGameUpdating()
	{
		return _playerData.GameUpdateTimer > SecondPerTick;
	}

	public void gainEnergy(int gain){
		_playerData.Energy += gain;
		UIManager.Instance.refreshEnergy ();
	}

	public void gainGameCoin(int gain){
		_playerData.GameCoin += gain;
		UIManager.Instance.refreshCoin ();
        // Sets a flag instead of saving now; Update saves once at the end of the frame.
        isSave = true;
	}

	/// <summary>
	/// The pause only stops tick processing; the timer keeps filling.
	/// </summary>
	public void setPauseUpdate(bool pause)
	{
		_PauseUpdate = pause;
	}


	public ERROR_CODE RainByCoordinate(int x, int y)
	{
		TileGround ground = GetTileByCoordinate (x, y);

		if (ground == null) {
			return ERROR_CODE.NOT_FOUND;
		}

		return ground.Rain();
	}

	/// <summary>
	/// Collects at most one monster from each tile that has one with this ID.
	/// </summary>
	public List<MonsterData> GetMonsterDataByID(int ID)
	{
		List<MonsterData> monsterDatas = new List<MonsterData> ();

		foreach (TileGround ground in GetAllTileGround()) {
			MonsterData data = ground.GetMonsterData (ID);
			if (data != null) {
				monsterDatas.Add (data);
			}
		}

		return monsterDatas;
	}

	/// <summary>
	/// Builds a new list on every call, and recordMonster calls it on every tick.
	/// </summary>
	public List<MonsterData> GetAllMonsterData()
	{
		List<MonsterData> monsterDatas = new List<MonsterData> ();

		foreach (TileGround ground in GetAllTileGround()) 
        {
			List<MonsterData> datas = ground.GetMonsterData ();
			if (datas != null) 
            {
				monsterDatas.AddRange (datas);
			}
		}

		return monsterDatas;
	}

	//all monster in this ID
	public int GetMonsterCount(int ID)
	{
		int num = 0;

		List<MonsterData> data = GetAllMonsterData();
		foreach (MonsterData mData in data)
        {
			if(mData._MonsterID == ID)
			{
				num = num + 1;
			}
		}

		return num;
	}

	/// <summary>
	/// Sets the Geologist counter to the number of true flags at indexes 1 to 9, then checks the
	/// threshold.
	/// </summary>
	public void updateAchievement(){
		int achievementGain = 0;

		for (int i = 1; i <= 9; i ++) {
			if (_playerData.AchievementFlag [i]) {
				achievementGain += 1;
			}
		}

		_playerData.AchievementCounter [(int)AchievementCounter.Geologist] = achievementGain;
		achievementChecker (AchievementCounter.Geologist);
	}

	/// <summary>
	/// Species on the map: Undiscover becomes Appear with a timeline entry, Disappear becomes
	/// Appear, and Extinct becomes Discover with the Geneticist count going up. Species not on the
	/// map: Appear becomes Disappear, and Discover becomes Extinct with a timeline entry and the
	/// Historian count going up.
	/// </summary>
	public void recordMonster(){
		List<MonsterData> monsterAllData = GetAllMonsterData();

		Dictionary<int, MonsterTableData> localMonster = new Dictionary<int, MonsterTableData> ();

		for (int i = 0; i < monsterAllData.Count; i++) {
			if(!localMonster.ContainsKey(monsterAllData[i]._MonsterID)){
				localMonster.Add(monsterAllData[i]._MonsterID, monsterAllData[i]._MonsterTableData);
			}
		}

		foreach(KeyValuePair<int,MonsterIllustrationData> dict in monsterIllustration)
		{
			if(localMonster.ContainsKey(dict.Key))
			{
				if (dict.Value.currentState == MonsterState.Undiscover)
				{
					dict.Value.currentState = MonsterState.Appear;
					TimeLineManager.Instance.add(DateTime.Now, TimeLineEvent.NewMonster, dict.Key.ToString());
				}
				else if (dict.Value.currentState == MonsterState.Disappear)
				{
					dict.Value.currentState = MonsterState.Appear;
				}
				else if (dict.Value.currentState == MonsterState.Extinct)
				{
                    AnalyticsManager.Instance.LogEvent(AnalyticsEventCategory.FieldGuide, "CreatureRestore", dict.Key.ToString(), 0);
					dict.Value.currentState = MonsterState.Discover;
					_playerData.AchievementCounter [(int)AchievementCounter.Geneticist] += 1;
					achievementChecker (AchievementCounter.Geneticist);
				}
			}
			else if(!localMonster.ContainsKey(dict.Key))
			{
				if (dict.Value.currentState == MonsterState.Appear)
				{
					dict.Value.currentState = MonsterState.Disappear;
                    AnalyticsManager.Instance.LogEvent(AnalyticsEventCategory.FieldGuide, "CreatureDisappear", dict.Key.ToString(), 0);
				}
				else if (dict.Value.currentState == MonsterState.Discover)
				{
					dict.Value.currentState = MonsterState.Extinct;
                    AnalyticsManager.Instance.LogEvent(AnalyticsEventCategory.FieldGuide, "CreatureExtinct", dict.Key.ToString(), 0);
					// Pads keys below 10 to two digits, so key 7 gives prefix + "07_Extinct" and
					// key 12 gives prefix + "12_Extinct".
					string prefix = "";
					if(dict.Key < 10)
						prefix = TimeLineManager.Instance.iconPrefix + "0";
					else
						prefix = TimeLineManager.Instance.iconPrefix;
					
					TimeLineManager.Instance.add(DateTime.Now, new TimeLineData(prefix + dict.Key.ToString() + "_Extinct", 6002, false, string.Empty));
					_playerData.AchievementCounter [(int)AchievementCounter.Historian] += 1;
					achievementChecker (AchievementCounter.Historian);
				}
			}

		}
	}

	#region Meteor
	/// <summary>
	/// Rounds up the remaining seconds divided by SecondsPerDiamond. For example, 100 ticks at 60
	/// seconds per diamond is 150/60 = 2.5, so the cost is 3. Time already stored in
	/// GameUpdateTimer is not subtracted.
	/// </summary>
	public int GetBoostMonsterCost()
	{
		if (_playerData.NextMonsterData == null) 
			return 0;
		int cost = (int)Math.Ceiling (_playerData.NextMonsterTick * SecondPerTick / GlobalDefine.Instance.SecondsPerDiamond);
        return cost;
	}

	public bool BoostMonsterWithDiamond()
	{
		int cost = GetBoostMonsterCost ();
		// The balance is checked before charging, and gainGameCoin also sets a save for the end of
		// the frame.
		if (_playerData.GameCoin >= cost) {
			gainGameCoin (-cost);
			BoostMonsterClock ();
			return true;
		} 
		return false;
	}

	public int GetBoostMonsterEnergyCost()
	{
		if (_playerData.NextMonsterData == null) 
			return 0;
		// The diamond price multiplied by BoostEnergyCostPerDiamond, so both prices follow the
		// same rounded-up figure.
		return GetBoostMonsterCost () * GlobalDefine.Instance.BoostEnergyCostPerDiamond;
	}

	public bool BoostMonsterWithEnergy()
	{
		int cost = GetBoostMonsterEnergyCost ();
		if (_playerData.Energy >= cost) {
			gainEnergy (-cost);
			BoostMonsterClock ();
			return true;
		} 
		return false;
	}

	public void BoostMonsterClock()
	{
		_playerData.UsedMonsterBoost++;
        AnalyticsManager.Instance.LogEvent(AnalyticsEventCategory.Shop, "AfterTimeMachine", string.Empty, _playerData.UsedMonsterBoost);
		// With the count at zero, the pending monster is born during the next tick's
		// MonsterUpdate.
		_playerData.NextMonsterTick = 0;
	}
	#endregion
	public void LoadRecord(bool isFromCloud, string cloudData)
	{
		_LounchTimer = 0f;
		Debug.Log ("Load : " + isFromCloud + " , " + cloudData);
		SaveData saveData = SaveSystem.load (isFromCloud, cloudData);
		Debug.Log ("Load Xmas : ");
		// Christmas mission data loads separately from SaveSystem, from the same source.
		XmasMissionData.Instance.LoadData(isFromCloud);
		
		_playerData = saveData.playerData;
		_playerData.GameTime = saveData.playerData.GameTime;

		//load EventManager
		if (saveData.eventManager != null) {
			_EventManager = saveData.eventManager;
		} else {
			Debug.LogError("EventManager Data Error");
		}
        

		//illustration
		if (saveData.monsterIllustration != null) 
        {
			monsterIllustration = saveData.monsterIllustration;
			// Adds an Undiscover entry for any table monster missing from the saved guide, so new
			// species appear in older saves.
			foreach (KeyValuePair<int,MonsterTableData> data in TableManager.Instance._MonsterTable) 
            {
				if (!monsterIllustration.ContainsKey (data.Value.id)) 
                {
					MonsterIllustrationData d = new MonsterIllustrationData (data.Value, MonsterState.Undiscover, 0);
					monsterIllustration.Add (data.Key, d);
				}
			}
		}

		// A gap of one day or more adds exactly 86400 seconds, and a negative gap adds nothing.
		// For example, 2 hours away adds 7200 seconds, which is 4800 ticks run over 48 frames.
		TimeSpan span = DateTime.Now - _playerData.GameTime;
		if (span.TotalSeconds >= 24 * 3600) {
			_playerData.GameUpdateTimer += 24 * 3600;
		}
		else if (span.TotalSeconds < 0)
		{
			_playerData.GameUpdateTimer += 0;
		}
		else {
			_playerData.GameUpdateTimer += (float)span.TotalSeconds;
		}

		if (_playerData.GameUpdateTimer < 0) {
			_playerData.GameUpdateTimer = 0;
		}
		
		// Set Data
		foreach (TileGroundData recordTileData in saveData.tileGroundDatas) {
			// Saved tiles whose tag matches no tile on the map are skipped, and each saved monster
			// is linked back to its tile.
			TileGround tile = GetTileByTag (recordTileData._AreaTag);

			if (tile == null) {
				continue;
			}

			tile._TileGroundData = recordTileData;
			tile.SetDisplayGroundDirty ();

			foreach (MonsterData data in recordTileData._monsters) {
				data.SetDataFromRecord (tile);

			}
		}

		if (TimeLineManager.Instance != null)
		{
			TimeLineManager.Instance.setTimelineData(saveData.timeLineDic);
		}

		// Music
		AudioManager.Instance.musicManagement (_playerData.isMusicOn);
	}

	/// <summary>
	/// Gathers every tile's data and the timeline, passes them with this player to SaveSystem, then
	/// reports the leaderboard score on every save.
	/// </summary>
	public void SaveRecord()
	{
        AnalyticsManager.Instance.LogTimingEvent(AnalyticsEventCategory.Map.ToString(), (long)_LounchTimer, "InGame", string.Empty);

		List<TileGroundData> recordTileData = new List<TileGroundData> ();
		
		foreach (TileGround ground in GetAllTileGround())
		{
			recordTileData.Add (ground._TileGroundData);
		}

		Dictionary<DateTime, TimeLineData> timelineDic = null;

		if(TimeLineManager.Instance != null)
		{
			timelineDic = TimeLineManager.Instance.saveTimeLine();
		}

		Debug.Log("##Save Record");
		SaveSystem.save(this, recordTileData, timelineDic);
		sendLeatherboardData ();
	}


	public void sendLeatherboardData(){
		int total = 0;
		// Counts species that are currently Discover or Extinct.
		foreach(KeyValuePair<int,MonsterIllustrationData> dict in Player.Instance.monsterIllustration)
		{
			if(dict.Value.currentState == MonsterState.Discover || dict.Value.currentState == MonsterState.Extinct)
			{
				total++;
			}
		}

		Social.ReportScore ((long)total, leaderBoardId, summitScoreCallBack);
	}

	public void achievementChecker(AchievementCounter data){

		// The current level indexes Target, so Target needs at least five entries. The
		// announcement key joins the title ID and the next level; for example, title 3001 at level
		// 0 gives "30011".
		AchievementTableData achievementData = TableManager.Instance.GetAchievementTableByID ((int)data);

		int currentAchievementLV = Player.Instance._playerData.AchievementRewardCounter [(int)data];
		if(currentAchievementLV < 5 && Player.Instance._playerData.AchievementCounter[(int)data] >= achievementData.Target[currentAchievementLV])
		{
			string announceContent = TableManager.Instance._LocalizationTextTable[achievementData.Title].textDic[Player.Instance._CurrentLanguage] + (currentAchievementLV + 1).ToString();
			string AnnounceKey = achievementData.Title.ToString() + (currentAchievementLV + 1).ToString();
			if (!_playerData.hintRecord.Contains (AnnounceKey)) {
				UIManager.Instance.hintLabel.addEvent (announceContent);
				_playerData.hintRecord.Add (AnnounceKey);

				// Play Games is incremented only for achievements whose Target[1] is non-zero, and
				// only the first time a level is announced.
				if (achievementData.Target[1] != 0) {
					PlayGamesPlatform.Instance.IncrementAchievement (GlobalDefine.Instance.GetAchievementID (data), 1, OnUpdateAchievementCallback);
				}
			}
		}
	}

	/// <summary>
	/// Pausing saves only during gameplay. Resuming credits time away during gameplay, and
	/// CheckLogin runs in every state.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		Debug.Log ("Application Pause");
		if (pauseStatus) {

			if (GameController.Instance.CurrentGameState == GameState.EGS_Gameplay)
			{
				SaveRecord ();
			}
		} else {
			if (GameController.Instance.CurrentGameState == GameState.EGS_Gameplay)
			{
				// On resume, elapsed real time is credited the same way as in LoadRecord, capped
				// at 24 hours; a negative gap adds nothing.
				TimeSpan span = DateTime.Now - _playerData.GameTime;
				if (span.TotalSeconds >= 24 * 3600) {
					_playerData.GameUpdateTimer += 24 * 3600;
				}
				else if (span.TotalSeconds > 0) {
					_playerData.GameUpdateTimer += (float)span.TotalSeconds;
				}

                //on resume try to signIn again
                if (!PlayGamesPlatform.Instance.IsAuthenticated())
                {
                    ReSignInGooglePlay();
                }
            }

			// Notification
			GameController.Instance.CheckLogin ();
		}
	}


	/// <summary>
	/// Maps the device language to one of four: every Chinese variant becomes Chinese, and anything
	/// not listed becomes English.
	/// </summary>
	public void configueLanguage(){
        
		if (Application.systemLanguage == SystemLanguage.Chinese || // CN
		   Application.systemLanguage == SystemLanguage.ChineseTraditional ||
		   Application.systemLanguage == SystemLanguage.ChineseSimplified) {
			_playerData.currentLanguage = SystemLanguage.Chinese;
            
		} else if(Application.systemLanguage == SystemLanguage.Japanese) { // JP
			_playerData.currentLanguage = SystemLanguage.Japanese;
            
		}  else if(Application.systemLanguage == SystemLanguage.Korean) { // Korean
			_playerData.currentLanguage = SystemLanguage.Korean;
            
		} else { // English
			_playerData.currentLanguage = SystemLanguage.English;
            
		}
        
	}

	/// <summary>
	/// Kept from saveToCloud until the asynchronous open callback; a second call before that
	/// callback replaces the text.
	/// </summary>
	private string saveDataText;

	/// <summary>
	/// Does nothing unless the local user is signed in.
	/// </summary>
	public void saveToCloud(string saveDataText)
	{
		if (Social.localUser.authenticated) {
			this.saveDataText = saveDataText;

			((PlayGamesPlatform)Social.Active).SavedGame.OpenWithManualConflictResolution(GlobalDefine.Instance.CloudSaveFileName,
				DataSource.ReadCacheOrNetwork,
				true,
				ResolveConflict,
				OnSavedGameOpened);
		}
	}
	
	private void ResolveConflict(IConflictResolver resolver, ISavedGameMetadata original,
		byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData) {
		
		// Conflicts are settled by keeping the unmerged copy every time.
		resolver.ChooseMetadata (unmerged);
	}
	
	private void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game) 
	{
		if (status == SavedGameRequestStatus.Success) {
			// The text is written as ASCII bytes with an empty metadata update, and only after the
			// open succeeded.
			byte[] saveData = System.Text.Encoding.ASCII.GetBytes (saveDataText);
			
			SavedGameMetadataUpdate updatedMetadata;
			
			var builder = new SavedGameMetadataUpdate.Builder ();
			
			updatedMetadata = builder.Build ();
			
			((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate (game, updatedMetadata, saveData, OnSavedGameDataWritten);
			
		} else {
		}

	}
	
	private void OnSavedGameDataWritten(SavedGameRequestStatus status, ISavedGameMetadata game) 
	{
	}

	public void summitScoreCallBack(bool isSummit){
		if (isSummit) {
			Debug.Log("End of Summit");
		} else {
			Debug.Log("Summit Fail");
		}
	}

	public void OnUpdateAchievementCallback(bool isSuccess){
	}

    public void ReSignInGooglePlay()
    {
        Debug.Log("Resume resingnIn");
        // The result only reaches ResignInCallback, which logs it.
        Social.localUser.Authenticate((bool success) => {
            ResignInCallback(success);
        });
    }

    public void ResignInCallback(bool success)
    {
        if (success)
        {
            Debug.Log("ReSignIn success");
        }
        else
        {
            Debug.Log("ReSignIn Fail");
        }
    }
}
