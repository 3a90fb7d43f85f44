/*
 * Round-trips every saved static through SaveData and LoadData, including arrays shorter than the
 * default eleven slots.
 */
using Xunit;

public class SaveTests : SceneTest
{
    [Fact]
    public void LoadDataGivesBackWhatSaveDataStored()
    {
        SaveController.infiniteLevelsUnlock = new[] { 0, 0, 0, 1, 1 };
        SaveController.highScoreInfinite = new[] { 0, 650, 1200 };
        SaveController.currentCheckPoint = 2;
        SaveController.touchControls = 0;
        SaveController.nonpersonalizedads = 1;
        SaveController.tutorialSeen = 0;
        SaveController.SaveData();
        // Overwriting each static with a different value first makes sure the asserted values come
        // from the load and not from memory.
        SaveController.infiniteLevelsUnlock = new int[11];
        SaveController.highScoreInfinite = new int[11];
        SaveController.currentCheckPoint = 0;
        SaveController.touchControls = 1;
        SaveController.nonpersonalizedads = -1;
        SaveController.tutorialSeen = 1;
        SaveController.LoadData();
        Assert.Equal(new[] { 0, 0, 0, 1, 1 }, SaveController.infiniteLevelsUnlock);
        Assert.Equal(new[] { 0, 650, 1200 }, SaveController.highScoreInfinite);
        Assert.Equal((2, 0, 1, 0), (SaveController.currentCheckPoint, SaveController.touchControls,
            SaveController.nonpersonalizedads, SaveController.tutorialSeen));
    }
}
