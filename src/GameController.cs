/*
 * Drives the startup sequence and tracks the player's current control mode. Update moves the state
 * from Init to Auth when there is no local save, or to Load when there is one. It moves from Auth
 * to Opening or Load once cloudLoadDone is set, and from Load to Gameplay after loading. Assigning
 * CurrentGameState runs the entry work for the new state before storing it, so that work can still
 * see the previous state. The Play Games sign-in, the cloud prompt and the saved-game callbacks
 * reach Update only through cloudLoadDone, isFromCloud and cloudSaveData.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using UnityEngine.Purchasing;
using System.Text;


public class GameController : Singleton<GameController> {
    public ControlState _ControlState;
    public GameState _CurrentGameState;
   

    public GameObject OpeningObject;

    public NewbieManager newbieManager;

    /// <summary>
    /// Seconds added up in Load while the player is not consuming ticks; Gameplay starts once the
    /// total passes 2.5.
    /// </summary>
    private float delayTimer;

    /// <summary>
    /// Cloud save text decoded from the saved-game bytes; Load passes it to LoadRecord together
    /// with isFromCloud.
    /// </summary>
    private string cloudSaveData;
    /// <summary>
    /// True only after a non-empty cloud save was read while no local record existed.
    /// </summary>
    private bool isFromCloud = false;
    /// <summary>
    /// Set by the cloud read callback or by failProcess; Auth waits on it and clears it when moving
    /// on to Load.
    /// </summary>
    private bool cloudLoadDone = false;    


    private void Awake()
    {

    }
    // Use this for initialization
    void Start () {		
        // The Init setter initializes the UI only if the stored state is still EGS_None.
        Singleton<GameController>.Instance.CurrentGameState = GameState.EGS_Init;
        Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;

        
    }

    // Update is called once per frame
    void Update () {        
        if (CurrentGameState == GameState.EGS_Init)
        {
            
            // With no local record, Auth starts the cloud sign-in; with a record, the sign-in
            // prompt is skipped and Load runs at once.
            if (SaveSystem.IsRecorded() != true)
            {
                CurrentGameState = GameState.EGS_Auth;
            }
            else
            {
                CurrentGameState = GameState.EGS_Load;
                Singleton<UIManager>.Instance.closeLoadingMask();
                
            }
        }
        else if (CurrentGameState == GameState.EGS_Auth)
        {
            // Auth stays here until a saved-game callback or failProcess sets cloudLoadDone.
            if (cloudLoadDone)
            {
                Debug.Log("@ after auth");
                Singleton<UIManager>.Instance.closeLoadingMask();
                // Opening plays only when there is neither a local record nor cloud data;
                // otherwise Load reads whichever exists. Clearing cloudLoadDone makes any later
                // Auth wait again.
                if (SaveSystem.IsRecorded() != true&&isFromCloud ==false)
                {
                    CurrentGameState = GameState.EGS_Opening;
                    
                    
                }
                else
                {
                    cloudLoadDone = false;
                    CurrentGameState = GameState.EGS_Load;
                }
            }
        }
        else if (CurrentGameState == GameState.EGS_Load)
        {
            // Load waits until ticks stop being consumed and then for 2.5 seconds of added-up time
            // (about 150 frames at 60 fps) before it closes loading and enters Gameplay.
            if (Singleton<Player>.Instance.isTicksConsuming() != true)
            {
                delayTimer += Time.deltaTime;
                if (delayTimer > 2.5f)
                {
                    Singleton<UIManager>.Instance.CloseLoading();
                    CurrentGameState = GameState.EGS_Gameplay;
                }
            }
        }

        //ANDROID BACK키 입력 처리
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Back on the home screen saves and quits; elsewhere it closes the currently open
            // normal UI.
            if ( Singleton<UIManager>.Instance.CurrentOpenedNormalUI == UITAG.HomeScreen)
            {

                //데이터 쓰기
                Singleton<Player>.Instance.SaveRecord();

                

                Application.Quit();
            }
            else
            {
                // Asking for the base BasicUIController lets any open normal UI be closed the same
                // way.
                Singleton<UIManager>.Instance.GetUIController<BasicUIController>(Singleton<UIManager>.Instance.CurrentOpenedNormalUI).CloseUI();
            }

        }
    }

    public GameState CurrentGameState
    {
        get
        { return _CurrentGameState; }
        set
        {
            //UI 보이기
            switch (value)
            {
                // Each case runs before _CurrentGameState is overwritten, so it can compare
                // against the previous state.
                case GameState.EGS_Init:
                    if (_CurrentGameState == GameState.EGS_None)
                    {
                        Singleton<UIManager>.Instance.init();

                    }
                    else
                    {
                        // Re-entering Init from any state but EGS_None is ignored: the return
                        // skips the final assignment, so the state stays as it was.
                        return;
                    }
                    break;                
                    
                // Sets the language, then starts the Play Games sign-in; Update waits for
                // cloudLoadDone.
                case GameState.EGS_Auth:
                    Singleton<Player>.Instance.configueLanguage();
                    CloudDataSignIn();
                    break;                

                case GameState.EGS_Gameplay:
                    // Only a transition from Load opens the timeline UI and records the current
                    // day of the month.
                    if (_CurrentGameState == GameState.EGS_Load)
                    {
                        Singleton<UIManager>.Instance.onClickTimeLineUI();

                        if(System.DateTime.Now.Date.Day != Singleton<Player>.Instance._playerData.TimelineLastOpenedDay)
                        {
                            Singleton<Player>.Instance._playerData.TimelineLastOpenedDay = System.DateTime.Now.Date.Day;
                        }                        
                    }

                    // The opening and newbie objects are destroyed and their references cleared,
                    // so later states skip them.
                    if (OpeningObject != null)
                    {
                        OpeningObject.GetComponent<OpeningManager>().DestroyOpening();
                        OpeningObject = null;
                    }

                    if(newbieManager!=null)
                    {
                        newbieManager.DestroyNewbieManager();
                        newbieManager = null;
                    }

                    Singleton<MonsterViewManager>.Instance.SetMonsterViewDirty();
                    Singleton<UIManager>.Instance.refreshCoin();
                    Singleton<UIManager>.Instance.refreshEnergy();
                    Singleton<CloudManager>.Instance.AutoMove = true;

                    // The login streak is updated each time Gameplay is entered.
                    CheckLogin();
                    break;
                

                // Plays the intro, closes loading if it is shown, and sets isSEOn, isMusicOn and
                // isInformOn to true.
                case GameState.EGS_Opening:
                    OpeningObject.GetComponent<OpeningManager>().PlayOpening();

                    if (Singleton<UIManager>.Instance.isLoadingOpened() == true)
                    {
                        Singleton<UIManager>.Instance.CloseLoading();
                    }
                    Singleton<Player>.Instance._playerData.isSEOn = true;
                    Singleton<Player>.Instance._playerData.isMusicOn = true;
                    Singleton<Player>.Instance._playerData.isInformOn = true;
                    break;                

                case GameState.EGS_Load:                    
                    // Reads the record, from cloudSaveData when isFromCloud is true, then shows
                    // loading, removes any opening and signs in again. LoadData shows the cloud
                    // prompt only while the stored state is Auth.
                    Singleton<Player>.Instance.LoadRecord(isFromCloud, cloudSaveData);
                    Singleton<UIManager>.Instance.OpenLoading();
                    if (OpeningObject != null)
                    {
                        OpeningObject.GetComponent<OpeningManager>().DestroyOpening();
                        OpeningObject = null;
                    }

                    CloudDataSignIn();
                    break;
                case GameState.EGS_Newbie:
                    if(OpeningObject != null)
                    {
                        OpeningObject.GetComponent<OpeningManager>().DestroyOpening();
                        OpeningObject = null;
                    }
                    break;

            }

            _CurrentGameState = value;           
        }
    }

    public ControlState CurrentControlState
    {
        get
        { return _ControlState; }
        set
        {
            // The watering UI closes only when leaving rain mode for a mode other than None.
            // Switching to None or selecting rain again leaves it open.
            if (value != ControlState.ECS_None &&
                 value != _ControlState &&
                  _ControlState == ControlState.ECS_ControlRain)
            {
                Singleton<UIManager>.Instance.GetUIController<UIFunctionButton>(UITAG.FunctionButton).CloseWatering();
            }

            // Most modes log a screen name to analytics; the cover-UI and snapshot modes log
            // nothing.
            switch (value)
            {
                case ControlState.ECS_ControlMeteor:
                    Singleton<AnalyticsManager>.Instance.gaV4.LogScreen("Meteor");
                    break;

                case ControlState.ECS_ControlRain:
                    Singleton<AnalyticsManager>.Instance.gaV4.LogScreen("MapRain");
                    break;

                case ControlState.ECS_CoverNormalUI:                    
                    break;
                case ControlState.ECS_None:
                    Singleton<AnalyticsManager>.Instance.gaV4.LogScreen("Map");
                    break;
                case ControlState.ECS_Snapshot:
                    break;
                case ControlState.EGS_Opening:
                    Singleton<AnalyticsManager>.Instance.gaV4.LogScreen("Opening");
                    break;
            }
            _ControlState = value;
        }
    }

    /// <summary>
    /// Enables saved games, makes Play Games the active Social platform and authenticates; the
    /// result goes to LoadData.
    /// </summary>
    public void CloudDataSignIn()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            // enables saving game progress.
            .EnableSavedGames()            
            .Build();

        
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) =>
        {
            LoadData(success);
        });
    }

    public void LoadData(bool success)
    {
        // After a successful sign-in in Auth, a popup asks whether to load from the cloud, and its
        // Yes and No actions continue the flow. Otherwise, failProcess ends the Auth wait when
        // there is no local record.
        if (success &&_CurrentGameState == GameState.EGS_Auth)
        {
            //클라우드에서 LoadData
            Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp).show(
                Singleton<TableManager>.Instance._LocalizationTextTable[2086].textDic[Singleton<Player>.Instance._CurrentLanguage],
                loadFromCloudYesAction,
                loadFromCloudNoAction,
                true,//Yes
                false,//Force
                false//No background close: only Yes or No ends the Auth wait
            );
        }
        else
        {
            if (SaveSystem.IsRecorded() == false)
            {
                failProcess();
            }
        }
    }
    void ResolveConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        // On a conflict the unmerged version is chosen.
        resolver.ChooseMetadata(unmerged);
    }

    void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        // A successful open reads the file's bytes into OnSavedGameDataRead; a failed open ends
        // the wait through failProcess.
        if (status == SavedGameRequestStatus.Success)
        {                              
            ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game,OnSavedGameDataRead);
        }
        else
        {
            failProcess();
        }
    }

    void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] savedData)
    {  
        // Set first so that every return path below lets Auth continue.
        cloudLoadDone = true;               

        // A local record takes precedence, and any cloud data is ignored.
        if(SaveSystem.IsRecorded() == true)
        {
            isFromCloud = false;
            return;
        }

        if (status == SavedGameRequestStatus.Success)
        {
            // An empty file counts as no cloud save, so Auth moves to Opening.
            if (savedData.Length == 0)
            {
                isFromCloud = false;
                return;
            }

            // The bytes are decoded as ASCII text, which Load later passes to LoadRecord.
            cloudSaveData = Encoding.ASCII.GetString(savedData);            
            isFromCloud = true;
        }
        else
        {
            // A failed read leaves no cloud data either, so Auth starts the opening.
            isFromCloud = false;
        }
    }
    /// <summary>
    /// Yes opens the configured cloud file from cache or network with manual conflict resolution.
    /// If the user is not authenticated, failProcess ends the wait.
    /// </summary>
    public void loadFromCloudYesAction()
    {
        if(Social.localUser.authenticated == true)
        {
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithManualConflictResolution(Singleton<GlobalDefine>.Instance.CloudSaveFileName, DataSource.ReadCacheOrNetwork, true, ResolveConflict, OnSavedGameOpened);
        }
        else
        {
            failProcess();
        }
    }
    /// <summary>
    /// No skips cloud data and enters Opening directly, without waiting for cloudLoadDone.
    /// </summary>
    public void loadFromCloudNoAction()
    {
        isFromCloud = false;
        Singleton<UIManager>.Instance.closeLoadingMask();
        CurrentGameState = GameState.EGS_Opening;
    }

    /// <summary>
    /// Ends the Auth wait with no cloud data, so Update enters Opening when no local record exists.
    /// </summary>
    private void failProcess()
    {
        cloudLoadDone = true;
        isFromCloud = false;
    }

    /// <summary>
    /// Keeps the count of consecutive login days from the stored last login time, then raises the
    /// Public_Servant counter to match it.
    /// </summary>
    public void CheckLogin()
    {
        System.DateTime lastLoginTime = Singleton<Player>.Instance._playerData.lastLoginTime;


        // A default DateTime means there was no earlier login, so the streak starts at 1.
        if (lastLoginTime == new System.DateTime())
        {
            Singleton<Player>.Instance._playerData.continousLoginDays = 1;
        }
        else
        {
            System.DateTime lastLoginTime_add1 = Singleton<Player>.Instance._playerData.lastLoginTime.AddDays(1);
            // A last login yesterday at any hour adds 1, a login earlier today keeps the count,
            // and two or more days ago resets it to 1.
            if (lastLoginTime_add1.Date == System.DateTime.Now.Date)
            {
                Singleton<Player>.Instance._playerData.continousLoginDays += 1;
            }
            else if (Singleton<Player>.Instance._playerData.lastLoginTime.Date == System.DateTime.Now.Date)
            {
                //연속 출석 유지
            }
            else {
                Singleton<Player>.Instance._playerData.continousLoginDays = 1;
            
            }
        }        
        // Stored after the comparison, so the next call measures from this login.
        Singleton<Player>.Instance._playerData.lastLoginTime = System.DateTime.Now;

        // The counter only grows. A reset streak never lowers it, and the checker runs only when a
        // new high is reached.
        if(Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.Public_Servant] < Singleton<Player>.Instance._playerData.continousLoginDays)
        {
            Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.Public_Servant] = Singleton<Player>.Instance._playerData.continousLoginDays;
            Singleton<Player>.Instance.achievementChecker(AchievementCounter.Public_Servant);
        }
    }


}
