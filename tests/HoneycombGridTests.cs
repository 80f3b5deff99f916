using UnityEngine;
using Xunit;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.NGUI;

public class HoneycombGridTests
{
	/// <summary>
	/// The board grid lays the cells out so that the cells next to each other are the ones that
	/// the game's rules let a word run between.
	/// </summary>
	[Fact]
	public void NeighbouringCellsAreTheAdjacentOnes()
	{
		TestGame.Load();
		GameObject board = new GameObject("Grid");
		UIHoneycombGrid grid = board.AddComponent<UIHoneycombGrid>();
		grid.cellWidth = 100;
		grid.cellHeight = 100;
		int size = CIGameManager.Instance().mGridSize;
		for (int i = 0; i < size * size; i++)
		{
			new GameObject("Cell" + i).transform.parent = board.transform;
		}
		board.GetComponent<UIGrid>().Reposition();

		for (int a = 0; a < size * size; a++)
		{
			for (int b = 0; b < size * size; b++)
			{
				float distance = Vector3.Distance(board.transform.GetChild(a).localPosition, board.transform.GetChild(b).localPosition);
				Assert.Equal(CIGameEngine.Instance().cellIsAdjacent(a, b, size), a != b && distance < 150);
			}
		}
	}
}
