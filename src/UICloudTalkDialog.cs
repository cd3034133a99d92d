using UnityEngine.UI;

/// <summary>
/// Speech bubble of the cloud companion; CloudManager closes it with CloseUI.
/// </summary>
public class UICloudTalkDialog : BasicUIController
{
    public Text talkText;

    public void CloudTalk(string content)
    {
        OpenUI();
        talkText.text = content;
    }
}
