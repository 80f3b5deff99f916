using UnityEngine;
using Zalretra.GameManager;

namespace Zalretra.NGUI {
    /// <summary>
    /// The game board's grid. Its children are the board cells in row-major order, mGridSize to a
    /// row, laid out centred on the grid: columns cellWidth apart and rows cellHeight apart, with
    /// the odd columns (1, 3, ...) half a cell lower, as CIGameEngine's neighbour rules have them.
    /// </summary>
    public class UIHoneycombGrid : UIGrid {
        public override void Reposition() {
            int gridSize = CIGameManager.Instance().mGridSize;
            float middle = (gridSize - 1) / 2.0f;
            for (int i = 0; i < transform.childCount; i++) {
                int column = i % gridSize;
                int row = i / gridSize;
                float columnOffset = (column % 2 == 1) ? cellHeight / 2 : 0;
                transform.GetChild(i).localPosition = new Vector3((column - middle) * cellWidth, (middle - row) * cellHeight - columnOffset, 0);
            }
        }
    }
}
