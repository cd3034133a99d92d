using UnityEngine;

/// <summary>
/// The tutorial. While the game is in EGS_Newbie it walks NewbieStepType in order; the cloud says
/// the text 5000 + step on entering each step, and Update watches for the step's goal.
/// </summary>
public class NewbieManager : MonoBehaviour
{
    public NewbieStepType CurrentNewbieStep = NewbieStepType.Step0_None;
    // Seconds between the forced ticks of the speed-up step.
    public float TickInterval = 0.2f;

    private float timer;
    // Total island water (rain step) or photos taken (collect step) when the step began.
    private int mark;

    void Start()
    {
        ClickEvent click = Singleton<CloudManager>.Instance.CloudObject.GetComponentInChildren<ClickEvent>();
        if (click != null)
            click.EndCallBackFunction.AddListener(OnClickCloud);
    }

    public void OnClickCloud()
    {
        if (CurrentNewbieStep == NewbieStepType.Step1_WaitClickCloud && Singleton<GameController>.Instance.CurrentGameState == GameState.EGS_Newbie)
            NextStep();
    }

    void Update()
    {
        if (Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Newbie)
            return;
        Player player = Singleton<Player>.Instance;
        switch (CurrentNewbieStep)
        {
            case NewbieStepType.Step0_None:
                NextStep();
                break;
            case NewbieStepType.Step2_GainEnergy:
                // Done once some tile's rain costs no more than the energy held.
                foreach (TileGround tile in player.GetAllTileGround())
                {
                    int cost = tile.GetRainEnergyRequirement();
                    if (cost > 0 && cost <= player._playerData.Energy)
                    {
                        NextStep();
                        break;
                    }
                }
                break;
            case NewbieStepType.Step3_Rain:
                if (TotalWater() > mark)
                    NextStep();
                break;
            case NewbieStepType.Step4_TimeSpeed:
                timer += Time.deltaTime;
                if (timer >= TickInterval)
                {
                    timer = 0f;
                    player.OnNewbieGroundUpdate();
                }
                if (player._playerData.NextMonsterData != null)
                    NextStep();
                break;
            case NewbieStepType.Step5_CollectAnimal:
                if (PhotoCount() > mark)
                    NextStep();
                break;
            case NewbieStepType.Step6_End:
                // GameController calls DestroyNewbieManager on entering gameplay.
                Singleton<GameController>.Instance.CurrentGameState = GameState.EGS_Gameplay;
                break;
        }
    }

    void NextStep()
    {
        CurrentNewbieStep++;
        Player player = Singleton<Player>.Instance;
        switch (CurrentNewbieStep)
        {
            case NewbieStepType.Step1_WaitClickCloud:
                // A new island has no ground before its first tick: give it its first ground update.
                foreach (TileGround tile in player.GetAllTileGround())
                    tile.changeGround();
                foreach (TileGround tile in player.GetAllTileGround())
                    tile.FoodUpdate();
                break;
            case NewbieStepType.Step2_GainEnergy:
                windmill mill = FindObjectOfType<windmill>();
                if (mill != null)
                    mill.SetOpeningAnimation(true);
                break;
            case NewbieStepType.Step3_Rain:
                mark = TotalWater();
                break;
            case NewbieStepType.Step5_CollectAnimal:
                // Releases the queued creature: with the countdown at zero the next tick gives birth.
                player._playerData.NextMonsterTick = 0;
                player.OnNewbieGroundUpdate();
                mark = PhotoCount();
                break;
        }

        string text = Singleton<TableManager>.Instance._LocalizationTextTable[5000 + (int)CurrentNewbieStep].textDic[player._CurrentLanguage];
        CloudManager cloud = Singleton<CloudManager>.Instance;
        cloud.moveInScreen();
        // Steps stay on screen until the next one; the last closes itself so the cloud talks freely.
        if (CurrentNewbieStep == NewbieStepType.Step6_End)
            cloud.Talk(text, 4f);
        else
            cloud.Talk(text);
    }

    int TotalWater()
    {
        int water = 0;
        foreach (TileGround tile in Singleton<Player>.Instance.GetAllTileGround())
            water += tile._TileGroundData._Water;
        return water;
    }

    int PhotoCount()
    {
        return Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.Photographer];
    }

    public void DestroyNewbieManager()
    {
        Destroy(gameObject);
    }
}
