using UnityEngine;

/// <summary>
/// Base of every screen and pop-up. A Normal screen becomes UIManager's current normal screen when
/// opened and hands back to HomeScreen when closed.
/// </summary>
public class BasicUIController : MonoBehaviour
{
    [SerializeField]
    public UITAG _UITAG;
    [SerializeField]
    public UIDisplayType _DisplayType;

    public virtual bool OpenUI()
    {
        gameObject.SetActive(true);
        if (_DisplayType == UIDisplayType.Normal)
            Singleton<UIManager>.Instance.CurrentOpenedNormalUI = _UITAG;
        return true;
    }

    public virtual bool CloseUI()
    {
        gameObject.SetActive(false);
        if (_DisplayType == UIDisplayType.Normal && Singleton<UIManager>.Instance.CurrentOpenedNormalUI == _UITAG)
            Singleton<UIManager>.Instance.CurrentOpenedNormalUI = UITAG.HomeScreen;
        return true;
    }

    public bool isOpened()
    {
        return gameObject.activeSelf;
    }
}
