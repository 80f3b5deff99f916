using System.Collections.Generic;
using Xunit;
using Zalretra.GamePlayer;
using State = CITutorialController.TutorialState;

/// <summary>
/// The lessons of tutorials.json, as CIGameScreen asks CITutorialController for them when a level
/// starts and after each word: each comes on the level that its TutorialState names.
/// </summary>
public class TutorialTests
{
	static TutorialTests()
	{
		TestGame.Load();
	}

	static bool hasLesson(int inLevel, State inCompleted)
	{
		CIGamePlayer player = CIGamePlayer.Instance();
		player.mLevelProgress["levelprogress"] = new Dictionary<string, object>();
		player.unlockLevelsFromTo(1, inLevel - 1);
		player.mCurrentLevel = inLevel;
		player.mGameOver = false;
		player.mCompletedTutorial = inCompleted;
		return CITutorialController.Instance().hasTutorialForLevel(inLevel);
	}

	[Fact]
	public void GreenTileLessonsComeOnLevelTwoAndTheLastLessonOfLevelFiveIsNotShownAgain()
	{
		Assert.True(hasLesson(2, State.eTutoraial1_2));
		Assert.True(hasLesson(2, State.eTutoraial2_1));
		Assert.False(hasLesson(2, State.eTutoraial2_2));
		Assert.True(hasLesson(5, State.eTutoraial5_4));
		Assert.False(hasLesson(5, State.eTutoraial5_5));
	}
}
