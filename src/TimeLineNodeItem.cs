/*
 * Shows one timeline node with an icon, a caption and a connecting line. init fills the icon and
 * caption, and setReverse flips the node so the icon and text sit on the other side of the line.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeLineNodeItem : MonoBehaviour
{
    public GameObject icon;
    public Text text;
    public GameObject line;
    
    public float deltaX
    {
        get { return line.GetComponent<RectTransform>().sizeDelta.x; }
    }

    public float deltaY
    {
        get { return line.GetComponent<RectTransform>().sizeDelta.y; }
    }

    public void init(string spriteName, string text)
    {
        this.text.text = text;
        // Falls back to the MonsterIcon folder when the TimeLine load returns null.
        icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("TimeLine/" + spriteName);
        if (icon.GetComponent<Image>().sprite == null)
            icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("MonsterIcon/" + spriteName);
        
    }

    public void setReverse()
    {
        // Mirrors the icon and text about the line's y and shifts everything down by the node
        // height. With line y 0, icon y 20 and height 50, the icon ends at -70 and the line at
        // -50, which puts the icon 20 below the line.
        float lineNewPos_Y = line.transform.localPosition.y - this.gameObject.GetComponent<RectTransform>().sizeDelta.y;
        float iconOldDelta_Y = (icon.transform.localPosition.y - line.transform.localPosition.y) * 2;
        float textOldDelta_Y = (text.transform.localPosition.y - line.transform.localPosition.y) * 2;

        icon.transform.localPosition = new Vector3(icon.transform.localPosition.x, icon.transform.localPosition.y - iconOldDelta_Y - this.gameObject.GetComponent<RectTransform>().sizeDelta.y);
        text.transform.localPosition = new Vector3(text.transform.localPosition.x, text.transform.localPosition.y - textOldDelta_Y - this.gameObject.GetComponent<RectTransform>().sizeDelta.y);
        line.transform.localPosition = new Vector3(line.transform.localPosition.x, lineNewPos_Y);
        // Turns the line half a turn around z.
        line.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
    }
   
}
