using System.IO;
using UnityEngine;

/// <summary>
/// Camera screen: while open, a tapped creature (MonsterView in ECS_Snapshot) is photographed
/// with TakePhoto. A photo is a blank PNG saved as SnapShot/&lt;id&gt;_&lt;index&gt;.png.
/// </summary>
public class UICamera : BasicUIController
{
    public GameObject SnapShotPrefab;

    // A 1x1 transparent PNG: there is no rendered picture to save.
    private static readonly byte[] BlankPng = System.Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

    public override bool OpenUI()
    {
        base.OpenUI();
        Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_Snapshot;
        Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(true);
        return true;
    }

    public override bool CloseUI()
    {
        base.CloseUI();
        if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_Snapshot)
            Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
        return true;
    }

    public void TakePhoto(MonsterView view)
    {
        MonsterData data = view._monsterData;
        MonsterIllustrationData illustration = Singleton<Player>.Instance.monsterIllustration[data._MonsterID];
        bool newSpecies = illustration.currentState == MonsterState.Appear;
        if (newSpecies)
            illustration.currentState = MonsterState.Discover;

        Singleton<AudioManager>.Instance.PlayCameraSoundEffect();
        GameObject card = Instantiate(SnapShotPrefab, transform);
        card.SetActive(true);
        card.GetComponent<SnapShotEffect>().PlaySignature(data, newSpecies);

        // The next index is one above the highest kept, so a deleted photo's index is not reused
        // while a later one exists.
        int index = 0;
        foreach (string file in illustration.fileList)
            index = System.Math.Max(index, int.Parse(file) + 1);
        string path = Application.persistentDataPath + "/SnapShot/";
        Directory.CreateDirectory(path);
        File.WriteAllBytes(path + data._MonsterID + "_" + index + ".png", BlankPng);
        illustration.fileList.Add(index.ToString());

        Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.Photographer]++;
        Singleton<Player>.Instance.achievementChecker(AchievementCounter.Photographer);
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Photo, "TakePhoto", data._MonsterID.ToString(), 0);
    }
}
