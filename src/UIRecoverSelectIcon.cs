/*
 * Displays one monster in the recovery picker: its stored DNA count as text and a sprite chosen by
 * its state. SetMonsterByID stores the ID that SetMonsterState needs to build resource paths, so
 * it must be called first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRecoverSelectIcon : MonoBehaviour
{
    public Sprite EmptySprite;

    public Text NumberText;
    
    public Image IconImage;

    public Material grayscaleMaterial;

    MonsterState MonsterState;

    public int monsterID;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetMonsterByID(int ID)
    {
        NumberText.text = ID.ToString();
        monsterID = ID;
    }

    public void SetCount(int count)
    {
        // Replaces the ID text written by SetMonsterByID, showing X3 for a count of 3.
        NumberText.text = "X" + count.ToString();
    }

    //set icon monster state to updata current icon
    public void SetMonsterState(MonsterState state)
    {
        MonsterState = state;
        // A state with no case here leaves the current sprite unchanged.
        switch (MonsterState)
        {
            case global::MonsterState.Appear:
                {
                    // The path pads the ID to three digits, so monster 7 loads
                    // MonsterIcon/Icon_007_Undiscover from Resources.
                    string path = string.Format("MonsterIcon/Icon_{0:000}_Undiscover", monsterID);
                    IconImage.sprite = Resources.Load<Sprite>(path);
                }
                break;
            case global::MonsterState.Disappear:
                IconImage.sprite = EmptySprite;
                break;
            case global::MonsterState.Discover:
                {
                    string path = string.Format("MonsterIcon/Icon_{0:000}", monsterID);
                    Sprite spt = Resources.Load<Sprite>(path);
                    // Only the Discover case keeps the current sprite when loading fails; Appear
                    // and Extinct assign whatever Resources.Load returns.
                    if (spt)
                    {
                        IconImage.sprite = spt;
                    }
                }
                break;
            case global::MonsterState.Extinct:
                {
                    string path = string.Format("MonsterIcon/Icon_{0:000}_Extinct", monsterID);
                    IconImage.sprite = Resources.Load<Sprite>(path);
                }
                break;
            case global::MonsterState.Undiscover:
                IconImage.sprite = EmptySprite;
                break;
        }
    }
}
