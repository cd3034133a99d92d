using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameGoesFromSignInThroughTheRestoreOfferAndOpeningToTheTutorial()
    {
        Scene.Start();
        Scene.Run(1);
        Assert.Equal(GameState.EGS_Auth, Scene.Game.CurrentGameState);
        Assert.True(Social.localUser.authenticated);
        Assert.True(Scene.Ui<TextPopUp>(UITAG.TextPopUp).isOpened());

        Scene.Do("call TextPopUp TextPopUp.noActionFunc");
        Scene.Run(0.5f);
        Assert.Equal(GameState.EGS_Opening, Scene.Game.CurrentGameState);

        Scene.Run(11);
        Assert.Equal(GameState.EGS_Newbie, Scene.Game.CurrentGameState);
        Assert.Null(Scene.Game.OpeningObject);
        Scene.NoErrors();
    }
}
