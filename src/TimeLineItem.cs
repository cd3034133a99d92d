/*
 * Once played, fills a line image by a fixed step each frame. When the image is full, it calls the
 * timeline UI's setNext once and stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeLineItem : MonoBehaviour
{
    public GameObject line;
    bool isPlay = false;
    public float drawAmount;
    public float drawSpeed = 1f;

    public float deltaX
    {
        get
        { return line.GetComponent<RectTransform>().sizeDelta.x; }
    }

    public void stopPlay()
    {
        isPlay = false;
    }

    public void play()
    {
        // The step is drawSpeed divided by the item's own width. For example, speed 1 and width
        // 100 give 0.01 per frame, which fills the line in 100 frames.
        drawAmount = drawSpeed / (gameObject.GetComponent<RectTransform>().sizeDelta.x);
        isPlay = true;
    }

    void Update()
    {
        if (isPlay && line.GetComponent<Image>().fillAmount < 1f)
            line.GetComponent<Image>().fillAmount += drawAmount;
        else if (isPlay && line.GetComponent<Image>().fillAmount >= 1f)
        {
            UIManager.Instance.timeLineUI.setNext();
            isPlay = false;
        }

    }
}
