/// <summary>
/// Credits screen opened from the settings; its buttons use the inherited OpenUI/CloseUI.
/// </summary>
public class UICredits : BasicUIController
{
}
