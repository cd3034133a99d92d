/*
 * Simulates and displays one map tile, holding its water, food, toxicity, effects and monsters in
 * _TileGroundData. Rain, Sun and KeepWater spend player energy to move water between the
 * thresholds of the water rank table for the tile's _Height, and they only mark the water dirty.
 * changeGround turns the water into a rank and a ground type, then marks this tile's display and
 * the food of this tile and its neighbours dirty. Update calls ChangeDisplayGround each frame to
 * match the TileGroundView children to that type, and FoodUpdate recomputes food when its flag is
 * set. Start must run before the neighbour-based methods, since it fills the view list and
 * _nearGrounds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using ProtoBuf;




[ProtoContract]
public class TileGround : MonoBehaviour 
{
    /// <summary>
    /// Per-tile simulation state that every formula here reads and writes; Awake and Start copy
    /// _AreaTag into it.
    /// </summary>
    public TileGroundData _TileGroundData = new TileGroundData();
	//for archive -----------------------------------
	public int					_CoorX {   get; private set; } 
    public int                  _CoorY { get; private set; } 
    /// <summary>
    /// Derived as X * 1000 + Y, so tile (3, 17) gets 3017; two tiles get distinct tags while Y
    /// stays in 0..999.
    /// </summary>
    public int                  _AreaTag;
    /// <summary>
    /// The ground type last drawn by ChangeDisplayGround, assigned at the end of each full pass;
    /// AddEffect(Hotel) also sets it.
    /// </summary>
    public GroundType           _DisplayGroundType;
	/// <summary>
	/// Row key into both the ground table and the water rank table, so it decides which thresholds
	/// and ground types apply.
	/// </summary>
	public int					_Height;
    /// <summary>
    /// Written only by changeGround; CheckMonsterDying reads it, and condition 3 of
    /// IsSpecialConditionMatch reads it on other tiles.
    /// </summary>
    public int                  _CurrentWaterRank ;
	/// <summary>
	/// Both flags start true, so the first changeGround and the first ChangeDisplayGround do real
	/// work.
	/// </summary>
	private bool				_DisplayGroundDirty 	= true ;
	private bool				_GroundWaterDirty		= true;

    /// <summary>
    /// Filled in Start with every TileGroundView below this object, including inactive ones.
    /// </summary>
    private List<TileGroundView> _groundviews;
    public GameObject _GrassGround;
    public GameObject WeatherAnimation;

	//for running fomulas ---------------------------
	private bool				_GroundFoodDirty;
	/// <summary>
	/// Null until Start assigns it; changeGround, FoodUpdate and waterConsume enumerate it.
	/// </summary>
	private List<TileGround>	_nearGrounds;

	void Awake()
    {
		// Needs a GameTile on the same object; its float coordinate is truncated to int.
		GameTile gametile = this.gameObject.GetComponent<GameTile>();
		setCoordinate((int)gametile.Coordinate.x,(int)gametile.Coordinate.y);
        _AreaTag = _CoorX * 1000 + _CoorY;
        _TileGroundData._AreaTag = _AreaTag;
    }

	void Start () 
    {
        // The tag is computed again here, so a setCoordinate call made after Awake still reaches
        // _AreaTag before it is used.
        _AreaTag = _CoorX * 1000 + _CoorY;
        _TileGroundData._AreaTag = _AreaTag;
        // includeInactive is true, so views already disabled are found. Each one is hidden, and
        // ChangeDisplayGround then turns on only the views that match the ground.
        Component[] components =  this.gameObject.transform.GetComponentsInChildren(typeof(TileGroundView),true);
        _groundviews = new List<TileGroundView>();
        foreach (TileGroundView g in components)
        {
            if(g != null)
            {
                _groundviews.Add(g);
                g.gameObject.SetActive(false);
            }
        }

        // The neighbour list comes from Player and is kept by reference.
        SetNearGrounds(Singleton<Player>.Instance.GetNearTileByCoordinate(_CoorX, _CoorY));
	}

	void Update () 
    {
        // Cheap on most frames: ChangeDisplayGround returns at once unless the display is dirty.
        ChangeDisplayGround();
	}

    /// <summary>
    /// The rank is the first of the 25 thresholds that is greater than the water. The tile is at
    /// the top when that threshold equals MaxWater. Example: thresholds 10, 20, MaxWater with water
    /// 25 gives rank 2 and returns true. Water at or above every threshold leaves rank 0.
    /// </summary>
    public bool IsTopWaterRank()
    {
        int rank = 0;
        for (int i = 0; i < 25; ++i)
        {
            if (_TileGroundData._Water < Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[i])
            {
                rank = i;
                break;
            }
        }

        if (Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[rank] == Singleton<GlobalDefine>.Instance.MaxWater)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the water needed to lift the tile to the highest value of the next rank. Example:
    /// thresholds 10, 20, 30 with water 12 give rank 1, and 30 - 1 - 12 = 17, which brings the
    /// water to 29. If the next threshold is MaxWater, the last gap is extended instead. Thresholds
    /// 10, 20, MaxWater with water 12 give a gap of 10, so the result is 20 + 10 - 12 = 18. The
    /// result is 0 when the current rank is already the top one.
    /// </summary>
    public int GetRainWaterRequirement()
    {
        int rank = 0;
        for (int i = 0; i < 25; ++i)
        {
            if (_TileGroundData._Water < Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[i])
            {
                rank = i;
                break;
            }
        }
        if (Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[rank] == Singleton<GlobalDefine>.Instance.MaxWater)
        {
            return 0;
        }
        if (Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[rank+1] == Singleton<GlobalDefine>.Instance.MaxWater)

        {
            int current_gap = Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[rank] - Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[rank-1];
            int request_water = Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[rank] + current_gap - _TileGroundData._Water;
            return request_water;
        }

        int request = Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[rank+1] - 1 - _TileGroundData._Water;
        return request;
    }

    /// <summary>
    /// Energy cost is the water amount times EnergyConsumeRainingPerWater.
    /// </summary>
    public int GetRainEnergyRequirement()
    {
        return GetRainWaterRequirement() * Singleton<GlobalDefine>.Instance.EnergyConsumeRainingPerWater;
    }

	/// <summary>
	/// Every check runs before anything changes, so a failed call spends no energy and leaves the
	/// water alone. The checks run in order: game state, the newbie energy step, the upper bound,
	/// energy, Hotel, then Reserve. The ground type itself changes later, in changeGround.
	/// </summary>
	public ERROR_CODE Rain()
	{
        if (Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Gameplay && Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Newbie)
        {
            return ERROR_CODE.WRONG_STATE;
        }

        if (Singleton<GameController>.Instance.CurrentGameState == GameState.EGS_Newbie && Singleton<GameController>.Instance.newbieManager.CurrentNewbieStep == NewbieStepType.Step2_GainEnergy)
        {
            return ERROR_CODE.WRONG_STATE;
        }

        int getWater = GetRainWaterRequirement();
        if (getWater == 0)
        {
            return ERROR_CODE.UPPERBOUND;
        }
        int cost = getWater * Singleton<GlobalDefine>.Instance.EnergyConsumeRainingPerWater;

        if (Singleton<Player>.Instance._playerData.Energy < cost)
        {
            return ERROR_CODE.ENERGY_NOT_ENOUGH;
        }

        if (HasEffect(TileGroundEffectType.Hotel))
        {
            return ERROR_CODE.HOTEL_EFFECT;
        }

        if (HasEffect(TileGroundEffectType.Reserve))
        {
            return ERROR_CODE.RESERVE;
        }



        // Called on each successful rain, before the energy is taken.
        Singleton<Player>.Instance.BoostNextMonsterTickOnRain();  
        

        Singleton<Player>.Instance.gainEnergy(-cost);

        _TileGroundData._Water += getWater;
        // The extended gap can step past MaxWater, so the result is clamped.
        if (_TileGroundData._Water >= Singleton<GlobalDefine>.Instance.MaxWater)
        {
            _TileGroundData._Water = Singleton<GlobalDefine>.Instance.MaxWater;
        }
        
        // Only flags the water; the next changeGround call turns it into a new ground type.
        SetGroundWaterDirty();

		return ERROR_CODE.SUCCESS;
	}
    
    
    /// <summary>
    /// Always false; nothing else in this class reads it.
    /// </summary>
    public bool IsKeepWater()
    {
        return false;
    }

    /// <summary>
    /// Always 0, so GetKeepWaterEnergyRequirement also returns 0.
    /// </summary>
    public int GetKeepWaterRequirement()
    {
        return 0;
    }

    public int GetKeepWaterEnergyRequirement()
    {
        int getWater = GetKeepWaterRequirement();
        int cost = getWater * Singleton<GlobalDefine>.Instance.EnergyConsumeRainingPerWater;

        return cost;
    }


    /// <summary>
    /// Has the same checks and side effects as Rain, but the amount comes from
    /// GetRainWaterRequirement and there is no UPPERBOUND return. With a requirement of 0 it
    /// returns SUCCESS, costs nothing, leaves the water unchanged and still marks it dirty.
    /// </summary>
    public ERROR_CODE KeepWater()//keep water
    {
        if (Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Gameplay && Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Newbie)
        {
            return ERROR_CODE.WRONG_STATE;
        }

        if (Singleton<GameController>.Instance.CurrentGameState == GameState.EGS_Newbie && Singleton<GameController>.Instance.newbieManager.CurrentNewbieStep == NewbieStepType.Step2_GainEnergy)
        {
            return ERROR_CODE.WRONG_STATE;
        }
        

        int getWater = GetRainWaterRequirement();
        int cost = getWater * Singleton<GlobalDefine>.Instance.EnergyConsumeRainingPerWater;

        if (Singleton<Player>.Instance._playerData.Energy < cost)
        {
            return ERROR_CODE.ENERGY_NOT_ENOUGH;
        }

        if (HasEffect(TileGroundEffectType.Hotel))
        {
            return ERROR_CODE.HOTEL_EFFECT;
        }

        if (HasEffect(TileGroundEffectType.Reserve))
        {
            return ERROR_CODE.RESERVE;
        }



        Singleton<Player>.Instance.BoostNextMonsterTickOnRain();           

        Singleton<Player>.Instance.gainEnergy(-cost);

        _TileGroundData._Water += getWater;
        if (_TileGroundData._Water >= Singleton<GlobalDefine>.Instance.MaxWater)
        {
            _TileGroundData._Water = Singleton<GlobalDefine>.Instance.MaxWater;
        }

        SetGroundWaterDirty();

        return ERROR_CODE.SUCCESS;
    }

    //------------------------------
    
    public int GetSunWaterRequirement()
    {
        // Returns the water to remove so the tile drops to the highest value of the previous rank.
        // Example: thresholds 10, 20, 30 with water 25 give rank 2, and 25 - (20 - 1) = 6 leaves
        // 19. The result is 0 for dry tiles and for rank 0, which covers water below the first
        // threshold or at or above every threshold.
        if (_TileGroundData._Water <= 0)
        {
            return 0;
        }
        int rank = 0;
        for (int i = 0; i < 25; ++i)
        {
            if (_TileGroundData._Water < Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[i])
            {
                rank = i;
                break;
            }
        }
        if (rank == 0)
        {
            return 0;
        }
        int request = _TileGroundData._Water - (Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[rank-1]-1);
        return request;
    }

    public int GetSunEnergyRequirement()
    {
        // Uses EnergyConsumeSunPerWater, a different rate from raining.
        return GetSunWaterRequirement() * Singleton<GlobalDefine>.Instance.EnergyConsumeSunPerWater;
    }

	/// <summary>
	/// Follows the same gate order as Rain. A zero requirement gives LOWERBOUND, and the water is
	/// clamped at 0 instead of MaxWater.
	/// </summary>
	public ERROR_CODE Sun()
	{
        if (Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Gameplay && Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Newbie)
        {
            return ERROR_CODE.WRONG_STATE;
        }

        if (Singleton<GameController>.Instance.CurrentGameState == GameState.EGS_Newbie && Singleton<GameController>.Instance.newbieManager.CurrentNewbieStep == NewbieStepType.Step2_GainEnergy)
        {
            return ERROR_CODE.WRONG_STATE;
        }
        

        int getWater = GetSunWaterRequirement();
        if (getWater == 0)
        {
            return ERROR_CODE.LOWERBOUND;
        }
        int cost = getWater * Singleton<GlobalDefine>.Instance.EnergyConsumeSunPerWater;

        if (Singleton<Player>.Instance._playerData.Energy < cost)
        {
            return ERROR_CODE.ENERGY_NOT_ENOUGH;
        }

        if (HasEffect(TileGroundEffectType.Hotel))
        {
            return ERROR_CODE.HOTEL_EFFECT;
        }

        if (HasEffect(TileGroundEffectType.Reserve))
        {
            return ERROR_CODE.RESERVE;
        }



        // Sun also calls the rain boost on the player.
        Singleton<Player>.Instance.BoostNextMonsterTickOnRain();           



        Singleton<Player>.Instance.gainEnergy(-cost);

        _TileGroundData._Water -= getWater;
        if (_TileGroundData._Water < 0)
        {
            _TileGroundData._Water = 0;
        }
        SetGroundWaterDirty();

		return ERROR_CODE.SUCCESS;
    }
	
	///
	/// Methods that running fomulas
	public bool changeGround()
	{
		// A Hotel tile keeps its ground type, and its dirty water flag stays set until the Hotel
		// is removed.
		if (HasEffect(TileGroundEffectType.Hotel))
		{
			return false;
		}

        if (!_GroundWaterDirty)
        {
            return false;
        }
        // The flag is cleared before the table lookup, so a missing ground table uses up the dirty
        // mark and returns false.
        _GroundWaterDirty = false;
		GroundType gt = GroundType.EGT_None;
		GroundTableData data = Singleton<TableManager>.Instance.GetGroundTableByID(_Height);
        if (data == null)
        {
            return false;
        }
		
        int rank = 0;
        for (int i = 0; i < 25; ++i)
        {
            if (_TileGroundData._Water < Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[i])
            {
                rank = i;
                break;
            }
        }
        // Stored even when the ground type turns out unchanged, so monster checks see the current
        // rank.
        _CurrentWaterRank = rank;
		// Ground types are indexed by water rank in the ground table row for _Height.
		gt = (GroundType)data.grounds[rank];

		//Check if the current ground meets the requirement of water
		if (gt == this._TileGroundData._CurrentGroundType)
        {
			return false;
        }


		// Two separate chains log timeline events. The first handles the old type leaving: forest
		// to bush, grassland to high grassland, bush to desert, or any change away from a lake.
		// The second handles the new type arriving: a lake, or growth into grassland, bush or
		// forest from the listed earlier types. One change can log an event from each chain. For
		// example, Bush_2 to Desert_1 logs only BushDecline.
		if(gt != this._TileGroundData._CurrentGroundType)
		{
			//Forest decline
			if(this._TileGroundData._CurrentGroundType>=GroundType.EGT_Forest_1
			   && this._TileGroundData._CurrentGroundType<=GroundType.EGT_Forest_4
			   && gt>=GroundType.EGT_Bush_1 && gt<=GroundType.EGT_Bush_4)
			{
				Singleton<TimeLineManager>.Instance.add(DateTime.Now,TimeLineEvent.ForestDecline); 
			}
			else
				//Grassland decline
				if(this._TileGroundData._CurrentGroundType>=GroundType.EGT_Grassland_1 && this._TileGroundData._CurrentGroundType<=GroundType.EGT_Grassland_4
				   && gt>=GroundType.EGT_HighGrassland_1 && gt<=GroundType.EGT_HighGrassland_4)
			{
				Singleton<TimeLineManager>.Instance.add(DateTime.Now,TimeLineEvent.GrasslandDecline); 
			}
			else
				//Bush decline
				if(this._TileGroundData._CurrentGroundType>=GroundType.EGT_Bush_1 && this._TileGroundData._CurrentGroundType<=GroundType.EGT_Bush_4 
				   && gt>=GroundType.EGT_Desert_1 && gt<=GroundType.EGT_Desert_4)
			{
				Singleton<TimeLineManager>.Instance.add(DateTime.Now,TimeLineEvent.BushDecline); 
			}
			else
				if(this._TileGroundData._CurrentGroundType==GroundType.EGT_Lake)
			{
				Singleton<TimeLineManager>.Instance.add(DateTime.Now,TimeLineEvent.LakeDisappear); 
			}

			//Lake appear
			if(gt==GroundType.EGT_Lake)
			{
				Singleton<TimeLineManager>.Instance.add(DateTime.Now,TimeLineEvent.LakeAppear); 
			}
			else
			{ 
				//Grass Land appear
				if(gt>=GroundType.EGT_Grassland_1 && gt<=GroundType.EGT_Grassland_4 && (
					this._TileGroundData._CurrentGroundType>=GroundType.EGT_HighGrassland_1 && this._TileGroundData._CurrentGroundType<=GroundType.EGT_HighGrassland_4
					|| this._TileGroundData._CurrentGroundType==GroundType.EGT_Rock))
				{
					Singleton<TimeLineManager>.Instance.add(DateTime.Now,TimeLineEvent.GrasslandGrow); 
				}
				else
					//Bush Grow
					if(gt>= GroundType.EGT_Bush_1 && gt<=GroundType.EGT_Bush_4 
					   && this._TileGroundData._CurrentGroundType>=GroundType.EGT_Desert_1 && this._TileGroundData._CurrentGroundType<=GroundType.EGT_Desert_4)
				{
					Singleton<TimeLineManager>.Instance.add(DateTime.Now,TimeLineEvent.BushGrow); 				
				}
				else
					//Forest Grow
					if(gt>= GroundType.EGT_Forest_1 && gt<=GroundType.EGT_Forest_4 
					   && this._TileGroundData._CurrentGroundType>=GroundType.EGT_Bush_1 && this._TileGroundData._CurrentGroundType<=GroundType.EGT_Bush_4)
				{
					Singleton<TimeLineManager>.Instance.add(DateTime.Now,TimeLineEvent.ForestGrow); 				
				}
			}
		}
		
        // A table entry of EGT_None leaves the stored type unchanged and returns false.
        if (gt == GroundType.EGT_None)
        {
            Debug.Log("TAG:" + _AreaTag + " no availble state" + _TileGroundData._CurrentGroundType);
            return false;
        }
        
        // When a River tile changes, Die is called on each monster, from the last to the first;
        // the list itself is not cleared here.
        if (this._TileGroundData._CurrentGroundType == GroundType.EGT_River)
        {
            for (int i = _TileGroundData._monsters.Count - 1; i > -1; i--)
            {
                _TileGroundData._monsters[i].Die();
            }
        }

        this._TileGroundData._CurrentGroundType = gt;
        
		//Achievement check-------------------------------
        if (_TileGroundData._CurrentGroundType >= GroundType.EGT_Bush_1 && _TileGroundData._CurrentGroundType <= GroundType.EGT_Bush_4)   
        {
            // Sets one AchievementFlag entry, chosen by the ground family reached; this method
            // never resets a flag to false.
            Singleton<Player>.Instance._playerData.AchievementFlag[3] = true;
        }
        else if (_TileGroundData._CurrentGroundType >= GroundType.EGT_Grassland_1 && _TileGroundData._CurrentGroundType <= GroundType.EGT_Grassland_4)
        {
            Singleton<Player>.Instance._playerData.AchievementFlag[1] = true;
        }
        else if (_TileGroundData._CurrentGroundType >= GroundType.EGT_Forest_1 && _TileGroundData._CurrentGroundType <= GroundType.EGT_Forest_4)
        {
            Singleton<Player>.Instance._playerData.AchievementFlag[4] = true;
        }
        else if (_TileGroundData._CurrentGroundType >= GroundType.EGT_Desert_1 && _TileGroundData._CurrentGroundType <= GroundType.EGT_Desert_4)
        {
            Singleton<Player>.Instance._playerData.AchievementFlag[2] = true;
        }
        else if (_TileGroundData._CurrentGroundType >= GroundType.EGT_Rainforest_1 && _TileGroundData._CurrentGroundType <= GroundType.EGT_Rainforest_4)
        {
            Singleton<Player>.Instance._playerData.AchievementFlag[6] = true;
        }
        else if (_TileGroundData._CurrentGroundType == GroundType.EGT_Lake)
        {
            Singleton<Player>.Instance._playerData.AchievementFlag[8] = true;
        }
        else if (_TileGroundData._CurrentGroundType >= GroundType.EGT_Seaside_1 && _TileGroundData._CurrentGroundType <= GroundType.EGT_Seaside_4)
        {
            Singleton<Player>.Instance._playerData.AchievementFlag[9] = true;
        }
        else if (_TileGroundData._CurrentGroundType == GroundType.EGT_Snow)
        {
            Singleton<Player>.Instance._playerData.AchievementFlag[7] = true;
        }
        else if (_TileGroundData._CurrentGroundType >= GroundType.EGT_SmallForest_1 && _TileGroundData._CurrentGroundType <= GroundType.EGT_SmallForest_4)
        {
            Singleton<Player>.Instance._playerData.AchievementFlag[5] = true;
        }
        //------------------------------------------------

		this.SetDisplayGroundDirty();
        // Each neighbour's food includes this tile's NearFood, so a type change marks every
        // neighbour and this tile for FoodUpdate.
        foreach (TileGround g in this._nearGrounds)
        {
            g.SetGroundFoodDirty();

        }
		this.SetGroundFoodDirty();
        return true;
	}

    public void ChangeDisplayGround()
    {
        // The three early returns before the toxic call leave the dirty flag set, so the pass is
        // retried on a later frame. These cover ticks being consumed and a Fire effect.
        if (!_DisplayGroundDirty)
        {
            return;
        }

		if (Singleton<Player>.Instance.isTicksConsuming())
		{
			return;
		}

		if (HasEffect(TileGroundEffectType.Fire))
		{
			return;
		}

        // The toxic display is marked dirty before the EGT_None check, so it is refreshed even
        // when no ground view changes.
        Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();
        
        if (this._TileGroundData._CurrentGroundType == GroundType.EGT_None)
        {
            return;
        }

		bool bHotel = false;
		if (HasEffect(TileGroundEffectType.Hotel))
		{
			bHotel = true;
		}

		bool bApe = false;
		if (HasEffect(TileGroundEffectType.Ape))
		{
			bApe = true;
		}

		List<TileGroundView> GrowList = new List<TileGroundView>();
		GroundTableData data = Singleton<TableManager>.Instance.GetGroundTableByID(_Height);
        if (data == null)
        {
            return;
        }


		// Finds the position of the current type in the table row; the first match wins, and 0 is
		// used if there is none.
		int rank = 0;
		for (int i = 0; i < data.grounds.Length; i++)
        {
			if ((int)_TileGroundData._CurrentGroundType == data.grounds[i])
            {
				rank = i;
				break;
			}
		}

		// && binds tighter than ||, so the views grow when there is neither Hotel nor Ape, or when
		// the ground is a lake, rock or snow. Otherwise GrowList stays empty and every view is
		// hidden. Views for the types at ranks rank-3 through rank are shown, clamped at 0. For
		// example, rank 5 keeps indices 2 to 5, which is up to four growth stages.
		if (!bHotel  && !bApe
			|| _TileGroundData._CurrentGroundType == GroundType.EGT_Lake
			|| _TileGroundData._CurrentGroundType == GroundType.EGT_Rock
			|| _TileGroundData._CurrentGroundType == GroundType.EGT_Snow)
		{
			int r_base = rank - 3 >= 0 ? rank - 3 : 0;
			foreach (TileGroundView g in _groundviews)
			{
				for (int i = r_base; i <= rank; i++)
				{
					if ((int)g.E_ViewType == data.grounds[i])
					{
						GrowList.Add(g);
					}
				}
			}
		}

        // Each view is reconciled with GrowList. A newly needed view is turned on and plays
        // PlayGrowOut. A view that is active but no longer needed plays PlayGrowIn and is turned
        // off one second later.
        foreach (TileGroundView g in _groundviews)
        {
            bool keepShown = false;
            foreach (TileGroundView p in GrowList)
            {
                if (p.E_ViewType == g.E_ViewType)
                {
                    keepShown = true;
                    if (!g.gameObject.activeSelf)
                    {
                        g.gameObject.SetActive(true);
                        g.PlayGrowOut();
                    }
                }
            }
            if(!keepShown && g.gameObject.activeSelf)
            {
                g.PlayGrowIn();
                StartCoroutine(callDeactive(g.gameObject, 1.0f));
            }
        }

        if (this._GrassGround != null)
        {

            // The grass layer fades out for desert, rock or a Hotel. Its Animator's "Visible" bool
            // is driven when present, and the object is deactivated after one second.
            if (_TileGroundData._CurrentGroundType == GroundType.EGT_Desert_1
                || _TileGroundData._CurrentGroundType == GroundType.EGT_Desert_2
                || _TileGroundData._CurrentGroundType == GroundType.EGT_Desert_3
                || _TileGroundData._CurrentGroundType == GroundType.EGT_Desert_4
                || _TileGroundData._CurrentGroundType == GroundType.EGT_Rock
				|| bHotel)
            {
                if (_GrassGround.GetComponent<Animator>() != null)
                {
                    _GrassGround.GetComponent<Animator>().SetBool("Visible", false);
                }
                StartCoroutine(callDeactive(_GrassGround, 1.0f));
            }
            else
            {
                _GrassGround.SetActive(true);
                if (_GrassGround.GetComponent<Animator>() != null)
                {
                    _GrassGround.GetComponent<Animator>().SetBool("Visible", true);
                }
            }
        }

		// The type is recorded and the flag cleared only after a complete pass.
		this._DisplayGroundType = this._TileGroundData._CurrentGroundType;
        this._DisplayGroundDirty = false;
    }

    /// <summary>
    /// Food is rebuilt from zero each time: this type's SelfFood plus every neighbour type's
    /// NearFood, scaled by 0.95^Toxic and truncated. Example: a SelfFood of 10 and two neighbours
    /// at 5 give 20, and Toxic 2 gives 20 * 0.9025 = 18.05, which becomes 18.
    /// </summary>
    public void FoodUpdate()
    {
        if (!_GroundFoodDirty)
        {
            return;
        }

        _GroundFoodDirty = false;
        _TileGroundData._Food = 0;
        GroundInfoTableData gdata = Singleton<TableManager>.Instance.GetGroundInfoTableByID((int)_TileGroundData._CurrentGroundType);
        if (gdata != null)
        {
            _TileGroundData._Food += gdata.SelfFood;
        }
        foreach (TileGround g in _nearGrounds)
        {
            GroundInfoTableData gdataTarget = Singleton<TableManager>.Instance.GetGroundInfoTableByID((int)g._TileGroundData._CurrentGroundType);
            _TileGroundData._Food += gdataTarget.NearFood;
        }

        _TileGroundData._Food = (int)(_TileGroundData._Food * Mathf.Pow(0.95f, (float)_TileGroundData._Toxic));
    }


    /// <summary>
    /// The tile counts as near desert if any neighbour is Desert_1..4. It counts as near a river if
    /// a neighbour belongs to _River1 or _River2 while that list's first tile is a Lake.
    /// </summary>
    public void waterConsume()
    {
        bool neardesert = false;
        bool nearriver = false;
        foreach (TileGround g in _nearGrounds)
        {
            if (g._TileGroundData._CurrentGroundType >= GroundType.EGT_Desert_1 && g._TileGroundData._CurrentGroundType <= GroundType.EGT_Desert_4)
            {
                neardesert = true;
            }
            if (!nearriver)
            {
                if (Singleton<GlobalDefine>.Instance._River1[0]._TileGroundData._CurrentGroundType == GroundType.EGT_Lake)
                {
                    foreach (TileGround g2 in Singleton<GlobalDefine>.Instance._River1)
                    {
                        if (g2 == g)
                        {
                            nearriver = true;
                        }

                    }
                }
                if (Singleton<GlobalDefine>.Instance._River2[0]._TileGroundData._CurrentGroundType == GroundType.EGT_Lake)
                {
                    foreach (TileGround g2 in Singleton<GlobalDefine>.Instance._River2)
                    {
                        if (g2 == g)
                        {
                            nearriver = true;
                        }

                    }
                }
            }
        }

        GroundInfoTableData gdata = Singleton<TableManager>.Instance.GetGroundInfoTableByID((int)_TileGroundData._CurrentGroundType);
        if (gdata != null)
        {
            GlobalDefine global_def = Singleton<GlobalDefine>.Instance;
            float Multiplier = 1.0f;
            int Addend = 0;

            // The river effect multiplies and lowers the addend, and the desert effect multiplies
            // and raises it; both can apply together.
            if (nearriver)
            {
                Multiplier *= global_def.WaterConsumeMultiplierRiverEffect;
                Addend -= global_def.WaterConsumeSubtractionRiverEffect;
            }
            if (neardesert)
            {
                Multiplier *= global_def.WaterConsumeMultiplierDesertEffect;
                Addend += global_def.WaterConsumeAddendDesertEffect;
            }

            // The toxic factor 1.1^Toxic is cast to int, so Toxic 0 to 7 gives 1 and Toxic 8 gives
            // 2, since 1.1^8 is about 2.14. The loss is (int)(gdata.Water * Multiplier *
            // ToxicEffect) + Addend.
            float ToxicEffect = (int)Mathf.Pow(1.1f, (float)_TileGroundData._Toxic);
            _TileGroundData._Water -= (int)(gdata.Water * Multiplier * ToxicEffect) + Addend;
        }

        // Water is clamped at 0. It is marked dirty even when the ground info lookup returned
        // null, so changeGround runs again.
        if (_TileGroundData._Water <= 0)
        {
            _TileGroundData._Water = 0;
        }
        SetGroundWaterDirty();
    }

    /// <summary>
    /// A countdown controls the decay. When the counter is 0, Toxic falls by one, floored at 0, and
    /// the counter resets to ToxicConsumeTick; on other calls the counter falls by one. With a tick
    /// of N, Toxic drops once every N + 1 calls. Food and display are marked dirty because both
    /// depend on Toxic.
    /// </summary>
    public void ToxicConsume()
    {
        if (_TileGroundData._ToxicTickCount == 0)
        {
            _TileGroundData._Toxic--;
            if (_TileGroundData._Toxic <= 0)
            {
                _TileGroundData._Toxic = 0;
            }

            _TileGroundData._ToxicTickCount = Singleton<GlobalDefine>.Instance.ToxicConsumeTick;
            SetGroundFoodDirty();
            SetDisplayGroundDirty(); 
        }
        else
        {
            _TileGroundData._ToxicTickCount--;
        }
    }


//----------------------------------------------------------
//----monster management------------------------------------
//-----------------------------------------------------------
    public bool HasMonster(int ID)
    {
        // A linear scan by species ID; more than one entry with the same ID still returns true.
        foreach(MonsterData mon in _TileGroundData._monsters)
        {
            if(ID == mon._MonsterID)
            {
                return true;
            }
        }
        return false;
    }

    public MonsterData GetMonsterData(int ID)
    {
         // Returns the first monster with a matching ID, or null.
         foreach(MonsterData mon in _TileGroundData._monsters)
        {
            if(ID == mon._MonsterID)
            {
                return mon;
            }
        }
        return null;
    }

    public List<MonsterData> GetMonsterData()
    {
        // Returns the live list, so a caller's changes apply to this tile directly.
        return _TileGroundData._monsters;
    }

    public void MonsterUpdate()
    {
        // Dying and hunger flags are refreshed before each monster updates. The loop runs
        // backwards, so removing an entry during it does not shift the monsters not yet visited.
        CheckMonsterDying();
        for (int i = _TileGroundData._monsters.Count - 1; i > -1; i--)
        {
            _TileGroundData._monsters[i].UpdateMonsterData();
            
        }
    }

    public MonsterData MonsterBorn()
    {
        // No birth happens on Hotel tiles or when three or more monsters are present.
        if(HasEffect(TileGroundEffectType.Hotel))
        {
            return null;
        }
        if(this._TileGroundData._monsters.Count >= 3)
        {
            return null;
        }
        MonsterData result = null;
        int restFood = GetRestFoodOnGround(); 
        TableManager tableManager = Singleton<TableManager>.Instance;

        Dictionary<int, int> candidates = new Dictionary<int, int>();
        candidates.Clear();

        // A species is skipped once the player holds its global cap: three for ranks below 5, one
        // for rank 5. Otherwise it qualifies only if all of these hold: its Food is below the
        // tile's remaining food, it is not already on this tile, _Height is within its bounds, it
        // accepts the current ground, and its special condition matches.
        foreach (KeyValuePair<int, MonsterTableData> monsterData in tableManager._MonsterTable)
        {
            int monsterCount = Singleton<Player>.Instance.GetMonsterCount(monsterData.Value.id);

            if ((monsterData.Value.Rank < 5 && monsterCount >= 3 )
                || (monsterData.Value.Rank == 5 && monsterCount >= 1 ))
            {
                continue;
            }

            if (monsterData.Value.Food < restFood &&
                !HasMonster(monsterData.Value.id) &&
                monsterData.Value.HeightLowerBound <= this._Height &&
                monsterData.Value.HeightUpperBound >= this._Height &&
                monsterData.Value.GroundCondition[(int)this._TileGroundData._CurrentGroundType] )
            {
                if (!this.IsSpecialConditionMatch(monsterData.Value.SpecialCondition))
                {
                    continue;
                }
                
                int br = GetMonsterBornRate(monsterData.Value);
                
                candidates[monsterData.Value.id] = br;
            }
        }
        int sum = 0;
        foreach (KeyValuePair<int, int> i in candidates)
        {
            sum += i.Value;
        }

        // Weighted pick over the candidates, using UnityEngine.Random.Range with an exclusive
        // upper bound. Example: weights A = 30 and B = 70 give a sum of 100. With r = 45,
        // subtracting 30 leaves 15, and subtracting 70 goes below zero, so B is chosen.
        int r = UnityEngine.Random.Range(1, sum);

        foreach (KeyValuePair<int, int> i in candidates)
        {
            r -= i.Value;
            if (r <= 0)
            {
                // The new MonsterData is returned with its view index set; this method does not
                // add it to _monsters itself. With no candidates, the loop never runs and null is
                // returned.
                MonsterData newbornMonster = MonsterData.CreateWithID(i.Key, this);
                newbornMonster._ViewIndex = GetMonsterViewIndex(newbornMonster);
                Debug.Log("Next Monster ID :" + i.Key);
                result = newbornMonster;
                break;
            }
        }

        return result;

    }

    public int GetMonsterBornRate(MonsterTableData data)
    {
        // The base Rate is multiplied by BornRateOnRankEffect[Rank - 1] when the rank is within
        // that list. It is multiplied by BornRateOnGroupEffect[distance - 1] when the nearest
        // monster of the same species lies 1 to Count tiles away. Each step truncates to int.
        // Example: a Rate of 100 with a rank factor of 0.5 gives 50, and a distance-1 factor of
        // 1.2 then gives 60.
        int ModifiedBornRate = data.Rate;

        if (data.Rank <= Singleton<GlobalDefine>.Instance.BornRateOnRankEffect.Count)
        {
            ModifiedBornRate = (int)(ModifiedBornRate * Singleton<GlobalDefine>.Instance.BornRateOnRankEffect[data.Rank - 1]);
        }

        int distance = GetSameMonsterDistance(data.id);
        if (distance > 0 && distance <= Singleton<GlobalDefine>.Instance.BornRateOnGroupEffect.Count)
        {
			ModifiedBornRate = (int)(ModifiedBornRate * Singleton<GlobalDefine>.Instance.BornRateOnGroupEffect[distance - 1]);
        }

		return ModifiedBornRate;
    }

    public int GetMonsterViewIndex(MonsterData monData)
    {
        // Skin conditions are tried in order, and the first whose rate beats Random.value gives
        // view index i + 1. The default view 0 is used when none passes.
        MonsterTableData mtd = monData._MonsterTableData;
        for (int i = 0;i < mtd.SkinCondition.Count; i++)
        {
            if (getSkinConditionRate(monData,mtd.SkinCondition[i]) > UnityEngine.Random.value)
            {
                return i+1;
            }
        }
        return 0;
    }
    

    public float getSkinConditionRate(MonsterData monData,int condition)
    {
        switch (condition)
        {
            // Grows with pollution and population. For example, Toxic 4 with three of this species
            // gives 0.2 + 0.06 = 0.26.
            case 1:
                return _TileGroundData._Toxic * 0.05f + Singleton<Player>.Instance.GetMonsterCount(monData._MonsterID) * 0.02f;
			case 2:
				// These use the local clock: condition 2 applies from December to February, and
				// condition 3 only in December and January.
				if (DateTime.Now.Month == 12 || DateTime.Now.Month == 1 || DateTime.Now.Month == 2)
				{
					return 0.2f;
				}
				else
				{
					return 0.0f;
				}
            case 3:  
				if (DateTime.Now.Month == 12 || DateTime.Now.Month == 1)
				{
					return 0.7f;
				}
				else
				{
					return 0.0f;
				}          
            default:
                return 0.0f;

        }
    }

    public bool IsSpecialConditionMatch(int condition)
    {
        // Condition 0 always matches and condition 1 never does; any code outside 0 to 8 also
        // returns false.
        if (condition == 0)
        {
            return true;
        }
        else if (condition == 1)
        {
            return false;
        }
        else if (condition == 2)
        {
            // Matches when every other tile within radius 2 is desert or rock.
            List<TileGround> nearGrounds = Singleton<Player>.Instance.GetTileAreaByCoordinate(_CoorX, _CoorY, 2);
            bool all_desert = true;
            
            foreach (TileGround g in nearGrounds)
            {
                if (g != this)
                {
                    if (g._TileGroundData._CurrentGroundType != GroundType.EGT_Desert_1 &&
                        g._TileGroundData._CurrentGroundType != GroundType.EGT_Desert_2 &&
                        g._TileGroundData._CurrentGroundType != GroundType.EGT_Desert_3 &&
                        g._TileGroundData._CurrentGroundType != GroundType.EGT_Desert_4 &&
                        g._TileGroundData._CurrentGroundType != GroundType.EGT_Rock)
                    {
                        all_desert = false;
                        break;
                    }
                }
            }

            return all_desert;
        }
        else if (condition == 3)
        {
            // Every other tile in radius 2 must have its stored rank equal to the index where its
            // own threshold table holds exactly MaxWater, or 0 if no threshold does.
            List<TileGround> nearGrounds = Singleton<Player>.Instance.GetTileAreaByCoordinate(_CoorX, _CoorY, 2);
            bool all_top = true;

            foreach (TileGround g in nearGrounds)
            {
                if (g != this)
                {
                    int rank = 0;
                    for (int i = 0; i < 25; ++i)
                    {
                        if (Singleton<GlobalDefine>.Instance.MaxWater == Singleton<TableManager>.Instance.GetWaterRankTableByID(g._Height).WaterRank[i])
                        {
                            rank = i;
                            break;
                        }
                    }
                    if (g._CurrentWaterRank != rank)
                    {
                        all_top = false;
                        break;
                    }
                }
            }
            return all_top;
        }
        else if (condition == 4)
        {
            return Singleton<Player>.Instance._playerData.IsLakeMonsterAvailable;
        }
        else if (condition == 5)
        {
            bool result = true;
            List<TileGround> allGround = Singleton<Player>.Instance.GetAllTileGround();
            foreach (TileGround t in allGround)
            {
                // Every tile of height 10 or more must currently be Snow.
                if (t._Height >= 10) 
                {
                    if (t._TileGroundData._CurrentGroundType != GroundType.EGT_Snow)
                    {
                        result = false;
                    }
                }
            }
            return result;
        }
        else if (condition == 6)
        {
            int discoveredCount = 0;
            // Counts species whose illustration state is Discover or Extinct and needs at least 47
            // of them.
            foreach (KeyValuePair<int, MonsterIllustrationData> mon in Singleton<Player>.Instance.monsterIllustration)
            {
                if (mon.Value.currentState == MonsterState.Discover || mon.Value.currentState == MonsterState.Extinct)
                {
                    discoveredCount++;
                }
            }
            return discoveredCount >= 47;
        }
        else if (condition == 7)
        {
            // Every illustrated species that accepts any Rainforest type must be Discover or
            // Extinct; species missing from the table are skipped.
            System.Collections.Generic.Dictionary<int, MonsterIllustrationData> monsterCollection = Singleton<Player>.Instance.monsterIllustration;
            bool all_discovered = true;
            foreach (KeyValuePair<int, MonsterIllustrationData> mon in monsterCollection)
            {
                MonsterTableData mtd = Singleton<TableManager>.Instance.GetMonsterTableByID(mon.Key);
                if (mtd == null)
                {
                    continue;
                }
                if (!mtd.GroundCondition[(int)GroundType.EGT_Rainforest_1]
                    && !mtd.GroundCondition[(int)GroundType.EGT_Rainforest_2]
                    && !mtd.GroundCondition[(int)GroundType.EGT_Rainforest_3]
                    && !mtd.GroundCondition[(int)GroundType.EGT_Rainforest_4])
                {
                    continue;
                }
                if (mon.Value.currentState != MonsterState.Discover && mon.Value.currentState != MonsterState.Extinct)
                {
                    all_discovered = false;
                    break;
                }
            }
            return all_discovered;
        }
		else if (condition == 8)
		{
			// Needs at least 50 monsters owned, and at least three Seaside tiles in radius 2, this
			// tile included.
			if (Singleton<Player>.Instance.GetAllMonsterData().Count < 50)
			{
				return false;   
			}

			List<TileGround> nearGrounds = Singleton<Player>.Instance.GetTileAreaByCoordinate(_CoorX, _CoorY, 2);
			int seasideCount = 0;
			foreach (TileGround g in nearGrounds)
			{
				if (g._TileGroundData._CurrentGroundType>=GroundType.EGT_Seaside_1 && g._TileGroundData._CurrentGroundType<=GroundType.EGT_Seaside_4)
				{
					seasideCount++;
				}
			}

			return seasideCount>=3;
		}
        else
        {
            return false;
        }
    }

    public int GetSameMonsterDistance(int MonsterID)
    {
        // Returns -1 when the player has none of this species. Otherwise it returns the smallest
        // DistanceOfTile from this tile to the parent tile of any such monster, which is 0 if one
        // lives here. GetMonsterBornRate ignores both -1 and 0.
        List<MonsterData> monsterList = Singleton<Player>.Instance.GetMonsterDataByID(MonsterID);
        if (monsterList.Count <= 0)
        {
            return -1;
        }
		
		int targetCoordinateX = monsterList[0]._Parent._CoorX;
		int targetCoordinateY = monsterList[0]._Parent._CoorY;
		
		int minDis = Singleton<GlobalDefine>.Instance.DistanceOfTile(targetCoordinateX,
		                                                             targetCoordinateY,
		                                                             this._CoorX,
		                                                             this._CoorY);
		
		foreach(MonsterData data in monsterList)
		{
			int dis = Singleton<GlobalDefine>.Instance.DistanceOfTile(data._Parent._CoorX,
			                                                          data._Parent._CoorY,
			                                                          this._CoorX,
			                                                          this._CoorY);
			minDis = Mathf.Min(minDis, dis);
		}
		
		return minDis;
    }

    public void CheckMonsterDying()
    {
        // Negative remaining food starves the tile, and each monster is marked hungry and dying.
        // The ape is the exception: it starves only when the tile's raw food is below its own
        // need.
        int restFood = GetRestFoodOnGround();
        if (restFood < 0)
        {
            // Every monster on the tile is checked. The method then returns, so the homeless check,
            // which clears dying for a monster with a home, does not undo the hunger.
            foreach (MonsterData m in _TileGroundData._monsters)
            {


                if (m._MonsterID == EventManager.APE_ID)
                {
                    if (this._TileGroundData._Food < m._MonsterTableData.Food)
                    {
                        m._hungry = true;
                        m.SetDying(true);
                    }
                }
                else
                {
                    m._hungry = true;
                    m.SetDying(true);
                }
            }
            return;
        }
        else
        {
            // With enough food, hunger is cleared but dying is left for the homeless check below
            // to decide.
            foreach (MonsterData m in _TileGroundData._monsters)
            {
                m._hungry = false;
            }
        }

		GroundTableData data = Singleton<TableManager>.Instance.GetGroundTableByID(_Height);
        if (data == null)
        {
            return;
        }
		
        // The ground types at ranks _CurrentWaterRank-3 through _CurrentWaterRank count as
        // habitable, which matches the views shown by ChangeDisplayGround. For example, rank 1
        // uses indices 0 and 1.
        int r_base = _CurrentWaterRank - 3 >= 0 ? _CurrentWaterRank - 3 : 0;
        List<int> grounds = new List<int>();
        for (int i = r_base; i <= _CurrentWaterRank; i++)
        {
            grounds.Add(data.grounds[i]);
        }

        foreach (MonsterData m in _TileGroundData._monsters)
        {
            MonsterTableData mdata = Singleton<TableManager>.Instance.GetMonsterTableByID(m._MonsterID);
            bool isHomeless = true;
            
            foreach (int g in grounds)
            {
                if (mdata.GroundCondition[g])
                {
                    isHomeless = false;
                }
            }

            // A monster that accepts none of those types is set dying and homeless; one that
            // accepts any of them has both flags cleared.
            if (isHomeless)
            {
                m.SetDying(true);
                m._homeless = true;
            }
            else
            {
                m.SetDying(false);
                m._homeless = false;
            }
        }


    }

    public int GetRestFoodOnGround()
    {  
        // Returning -1 under Ape makes CheckMonsterDying starve the tile and stops MonsterBorn
        // candidates whose Food is not below -1.
        if (HasEffect(TileGroundEffectType.Ape))
        {
            return -1;
        }

        // Tile food minus the Food need of each monster present; the result can go negative.
        int restFood = _TileGroundData._Food;
        foreach (MonsterData monster in _TileGroundData._monsters)
        {
            restFood -= monster._MonsterTableData.Food;
        }
        return restFood;
    }

    
    public void KillMonsterByData(MonsterData data)
    {
        // Matches by reference, and each matching entry gets Die and is then removed. The reverse
        // loop keeps RemoveAt from skipping entries.
        for(int i = _TileGroundData._monsters.Count-1;i>-1;i--)
        {
            if(_TileGroundData._monsters[i] == data)
            {
                data.Die();
                _TileGroundData._monsters.RemoveAt(i);
            }
        }
    }

    public void KillMonsterByID(int ID)
    {
        // Removes every monster of the species, not only the first.
        for (int i = _TileGroundData._monsters.Count - 1; i > -1; i--)
        {
            if (_TileGroundData._monsters[i]._MonsterID == ID)
            {
                _TileGroundData._monsters[i].Die();
                _TileGroundData._monsters.RemoveAt(i);
            }
        }
    }
    //----------------------------------------------------------


    //-----------------------------------------------------------
    //-----coordinate management-----------------------------------------
    //-----------------------------------------------------------
    public void setCoordinate(int x,int y)
    {
        // Does not update _AreaTag; Awake and Start derive the tag afterwards.
        this._CoorX = x;
        this._CoorY = y;
    }
	
    IEnumerator callDeactive(GameObject deactiveObject,float delaytime)
    {
        // Runs on this component, so Unity stops the wait if this object is disabled or destroyed
        // first.
        yield return new WaitForSeconds(delaytime);
        deactiveObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses &lt;= to find the first threshold at or above the water. The tile counts as top when
    /// that is the last of the 25 entries or the next threshold is at least MaxWater. Example:
    /// thresholds 10, 20, MaxWater with water 15 stop at index 1, and the next entry is MaxWater,
    /// so the result is true.
    /// </summary>
    public bool isTop()
    {
        GroundTableData data = Singleton<TableManager>.Instance.GetGroundTableByID(_Height);
        if (data == null)
        {
            return false;
        }

        for (int i = 0; i < 25; ++i)
        {
            if (this._TileGroundData._Water <= Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[i])
            {
                if (i == 24)
                {
                    return true;
                }
                else if (Singleton<GlobalDefine>.Instance.MaxWater <= Singleton<TableManager>.Instance.GetWaterRankTableByID(_Height).WaterRank[i + 1])
                {
                    return true;
                }
                else
                {
                    break;
                }
            }
        }
        return false;
    }

    public List<TileGround> GetNearGrounds()
    {
        // Returns the live list shared with Player, not a copy.
        return _nearGrounds;
    }
    public void SetNearGrounds(List<TileGround> nearGrounds)
    {
        _nearGrounds = nearGrounds;
    }
    public void SetGroundWaterDirty()
    {
        _GroundWaterDirty = true;
    }

    public bool isGroundWaterDirty()
    {
        // Logs the flag on every call.
        Debug.Log(_GroundWaterDirty);
        return _GroundWaterDirty;
    }
	
    public void SetGroundFoodDirty()
    {
        _GroundFoodDirty = true;
    }

    public void SetDisplayGroundDirty()
    {
        this._DisplayGroundDirty = true;
    }

    //--------------GroundEffect-------------------------------

    public void PlayRainAnimation()
    {
        // Plays the rain sound and instantiates the rain prefab at the tile's local origin.
        // WeatherAnimation keeps only the latest instance.
        Singleton<AudioManager>.Instance.PlayRainSoundEffect();
        WeatherAnimation = Instantiate(Singleton<UIManager>.Instance.RainAnimation);
        WeatherAnimation.transform.SetParent(this.gameObject.transform);
        WeatherAnimation.transform.localPosition = new Vector3(0, 0, 0);
    }

    public void PlaySunAnimation()
    {
        WeatherAnimation = Instantiate(Singleton<UIManager>.Instance.SunAnimation);
        WeatherAnimation.transform.SetParent(this.gameObject.transform);
        WeatherAnimation.transform.localPosition = new Vector3(0, 0, 0);
    }

    public void AddEffect(TileGroundEffectType type)
    {
        // Adding an effect that is already present does nothing, so each type appears at most
        // once.
        foreach (TileGroundEffectType t in _TileGroundData._Effects)
        {
            if (t == type)
            {
                return;
            }
        }

        // A Hotel empties the tile's water and food and forces the stored type to Desert_3 and the
        // shown type to Desert_1. It kills and clears every monster. changeGround then skips the
        // tile while the Hotel remains, so Desert_3 stays in place.
        if (type == TileGroundEffectType.Hotel)
        {
            _TileGroundData._Water = 0;
            _TileGroundData._Food = 0;
            _DisplayGroundType = GroundType.EGT_Desert_1;
            _TileGroundData._CurrentGroundType = GroundType.EGT_Desert_3;
            SetGroundWaterDirty();
            SetGroundFoodDirty();
            for (int i = _TileGroundData._monsters.Count - 1; i > -1; i--)
            {
                _TileGroundData._monsters[i].Die();
            }
            _TileGroundData._monsters.Clear();
            Singleton<MonsterViewManager>.Instance.SetMonsterViewDirty();
        }

        _TileGroundData._Effects.Add(type);

        // Any new effect forces a display pass, since Hotel and Ape change which views grow.
        _DisplayGroundDirty = true;
    }
    
    public void RemoveEffect(TileGroundEffectType type)
    {
        // AddEffect keeps at most one entry per type, so this loop removes at most one entry.
        for (int i = 0; i < _TileGroundData._Effects.Count; i++)
        {
            if (_TileGroundData._Effects[i] == type)
            {
                _TileGroundData._Effects.RemoveAt(i);
                _DisplayGroundDirty = true;
            }
        }
    }

    public bool HasEffect(TileGroundEffectType type)
    {
        // A linear scan of the tile's effect list.
        foreach (TileGroundEffectType t in _TileGroundData._Effects)
        {
            if (t == type)
            {
                return true;
            }
        }
        return false;
    }

    public void DestroyGround()
    {
        // Resets water and food and clears toxicity. The analytics event is logged only when there
        // was pollution to clear.
        _TileGroundData._Water = 0;
        _TileGroundData._Food = 0;
        if (_TileGroundData._Toxic > 0)
        {
            _TileGroundData._Toxic = 0;
            Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();
            Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "AfterMeteorite", "Pollution", 0);
        }
        SetGroundWaterDirty();
        SetGroundFoodDirty();
        for (int i = _TileGroundData._monsters.Count - 1; i > -1; i--)
        {
            _TileGroundData._monsters[i].Die();
            // Each monster killed by a meteorite raises The_Executioner's counter before the
            // achievement check.
            Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.The_Executioner]++;
        }
        // The achievement is checked once, after every kill has been counted; the list is cleared
        // afterwards.
        Singleton<Player>.Instance.achievementChecker(AchievementCounter.The_Executioner);
        _TileGroundData._monsters.Clear();
        Singleton<MonsterViewManager>.Instance.SetMonsterViewDirty();
    }

    public void PlantWave()
    {
        // Only views that are currently shown play the wave.
        foreach (TileGroundView g in _groundviews)
        {
            if(g.gameObject.activeSelf)
            {
                g.PlayWave();
            }
        }
    }

}
