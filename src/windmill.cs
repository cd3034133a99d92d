/*
 * Makes the windmill tappable. A short tap on it, outside UI and not dragged more than
 * moveCancelBound pixels, speeds up its Animator and gives the player energy for the current
 * windmill level. The Animator idles at speed 0.2; a tap sets it to 2.0, and Update lowers it by
 * 0.01 each frame until it is no longer above 0.2.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class windmill : MonoBehaviour
{
    public static  float timeInterval = 0.1f;
    public float deltaTime;
    public Vector2 beginTouch;
    public bool touchCanceled;
    public float moveCancelBound = 50;

    // Use this for initialization
    void Start()
    {
        gameObject.GetComponent<Animator>().speed = 0.2f;
    }

    // Update is called once per frame
    void Update()
    {
        // The slowdown is per frame, not per second: it takes about 180 frames to go from 2.0 back
        // to idle.
        if (gameObject.GetComponent<Animator>().speed > 0.2f)
        {
            gameObject.GetComponent<Animator>().speed -= 0.01f;
        }
        if(deltaTime > 0)
        {
            deltaTime -= Time.deltaTime;
        }
    }
    public void OnMouseUp()
    {
        var touches = new List<Touch>();
        touches.AddRange(Input.touches);
        if (touches.Count > 0)
        {
            // A release over UI clears the cancel flag and does nothing else.
            if (EventSystem.current.IsPointerOverGameObject(touches[0].fingerId))
            {
                touchCanceled = false;
                Debug.Log("CC");
                return;
            }
        }
        Debug.Log("BB");
        if (!touchCanceled)
        {
            //對新手教學做偵測
            if (Singleton<GameController>.Instance.CurrentGameState == GameState.EGS_Newbie)
            {
                // In the newbie state a tap also stops the opening animation and then goes on to
                // the energy grant; any state other than gameplay ends here.
                SetOpeningAnimation(false);
            }
            else if (Singleton<GameController>.Instance.CurrentGameState != GameState.EGS_Gameplay) return;
            // Only ECS_None and ECS_ControlRain allow a windmill tap.
            if (Singleton<GameController>.Instance.CurrentControlState != ControlState.ECS_None
              && Singleton<GameController>.Instance.CurrentControlState != ControlState.ECS_ControlRain) return;
            Debug.Log("AA");
            gameObject.GetComponent<Animator>().speed = 2.0f;
            Vector3 viewPortPoint = Camera.main.WorldToViewportPoint(gameObject.transform.position);
            Vector3 screenPoint = new Vector3(viewPortPoint.x * Camera.main.pixelWidth, viewPortPoint.y * Camera.main.pixelHeight, 0);
            // Random.Range with ints leaves out the upper bound, so 2 to 4 effects play.
            Singleton<UIManager>.Instance.PlayEnergyEffect(screenPoint, UnityEngine.Random.Range(2, 5));
            Singleton<AudioManager>.Instance.PlayWindmillSoundEffect();
            // The table is indexed by level minus one, so level 1 reads entry 0.
            int gain = Singleton<GlobalDefine>.Instance.EnergyGainPerClickWindmill[Singleton<Player>.Instance._playerData.WindmillLevel - 1];
            Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.Power_With_Love] += gain;
            Singleton<Player>.Instance.achievementChecker(AchievementCounter.Power_With_Love);
            Singleton<Player>.Instance.gainEnergy(gain);
            // Restarts the countdown that Update runs down to zero.
            deltaTime = timeInterval;
        }
        // Reset after every completed release so the next press starts uncanceled.
        touchCanceled = false;
        
    }
    public void OnMouseDrag()
    {
        if (Input.touchCount > 0 && !touchCanceled)
        {
            if (moveCancelBound < Vector2.Distance(beginTouch, Input.GetTouch(0).position))
            {
                touchCanceled = true;
            }
        }
    }

    public void OnMouseDown()
    {
        if (Input.touchCount > 0)
        {
            // Only touches record a start point; with mouse input, beginTouch keeps its old value.
            beginTouch = Input.GetTouch(0).position;
            touchCanceled = false;
        }
    }

    public void SetOpeningAnimation(bool isOpening)
    {
        gameObject.GetComponent<Animator>().SetBool("IsOpening", isOpening);
    }

}
