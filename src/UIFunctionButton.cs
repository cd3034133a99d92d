using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The watering switch: on enters rain control with the map grid shown; off leaves it.
/// CloseWatering only tidies up; its callers set the next control state.
/// </summary>
public class UIFunctionButton : BasicUIController
{
    public Toggle wateringToggle;

    public void OnWateringToggle(bool isOn)
    {
        if (isOn)
        {
            Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_ControlRain;
            Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(CameraTileX(), CameraTileY(), true);
        }
        else if (Singleton<GameController>.Instance.CurrentControlState == ControlState.ECS_ControlRain)
        {
            CloseWatering();
            Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
        }
    }

    public void CloseWatering()
    {
        wateringToggle.isOn = false;
        Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(CameraTileX(), CameraTileY(), false);
        UIGroundInfoPanel panel = Singleton<UIManager>.Instance.GetUIController<UIGroundInfoPanel>(UITAG.GroundInfo);
        if (panel.isOpened())
            panel.CloseUI();
    }

    // The tile under the camera, as the other map modes compute it.
    private int CameraTileX()
    {
        return (int)(Camera.main.transform.position.x / 1.49f);
    }

    private int CameraTileY()
    {
        return (int)(Camera.main.transform.position.y / 1.71f);
    }
}
