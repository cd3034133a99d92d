/*
 * OnMouseUp reads the GameController's control state and the player's save data, then either picks
 * an emotion for the creature, spends one DNA store charge to bank its species, applies poison, or
 * hands the creature to the camera screen.
 */
using UnityEngine;

/// <summary>
/// The shown creature. A tap acts according to the control state: a reaction, storing its DNA,
/// poisoning it, or photographing it.
/// </summary>
public class MonsterView : MonoBehaviour
{
    public MonsterData _monsterData;

    void OnMouseUp()
    {
        PlayerData playerData = Singleton<Player>.Instance._playerData;
        switch (Singleton<GameController>.Instance.CurrentControlState)
        {
            case ControlState.ECS_None:
                // Checks run in order, so hunger outranks homelessness, which outranks toxicity of
                // its tile; with none of them the creature shows Happy.
                EmotionType emotion = EmotionType.Happy;
                if (_monsterData._hungry)
                    emotion = EmotionType.Food;
                else if (_monsterData._homeless)
                    emotion = EmotionType.Ground;
                else if (_monsterData._Parent._TileGroundData._Toxic > 0)
                    emotion = EmotionType.Skull;
                GetComponentInChildren<AnimalReaction>().ShowEmotion(emotion);
                Singleton<CloudManager>.Instance.TalkWhenReaction(_monsterData);
                if (_monsterData._MonsterID == EventManager.APE_ID)
                    Singleton<AudioManager>.Instance.PlayApeSoundEffect();
                else
                    Singleton<AudioManager>.Instance.PlayAnimalSoundEffect();
                break;

            case ControlState.ECS_ControlStoreDNA:
                // With no store charges left the tap does nothing and the control state stays in
                // store mode.
                if (playerData.DNAStoreInvetory <= 0)
                    break;
                int id = _monsterData._MonsterID;
                // Adds one to the species' stored count, starting from zero when the species has
                // none yet.
                playerData.DNAStorage[id] = (playerData.DNAStorage.ContainsKey(id) ? playerData.DNAStorage[id] : 0) + 1;
                playerData.DNAStoreInvetory--;
                playerData.UsedDNAStore++;
                Singleton<EventViewManager>.Instance.onPerformDNAStoreEffect(gameObject);
                // The store step ends here: control returns to normal, the visible grid is redrawn
                // around the camera and the home screen comes back.
                Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
                Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid((int)(Camera.main.transform.position.x / 1.49f), (int)(Camera.main.transform.position.y / 1.71f), false);
                Singleton<UIManager>.Instance.HideHomeScreen(false);
                break;

            case ControlState.ECS_Poison:
                // UsedPoison counts the tap before the effect runs on the creature, its tile and
                // this object.
                playerData.UsedPoison++;
                Singleton<EventViewManager>.Instance.onPerformPosionEffect(_monsterData._Parent, gameObject, _monsterData);
                break;

            case ControlState.ECS_Snapshot:
                Singleton<UIManager>.Instance.GetUIController<UICamera>(UITAG.Camrea).TakePhoto(this);
                break;
        }
    }
}
