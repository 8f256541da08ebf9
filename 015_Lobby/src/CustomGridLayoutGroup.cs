/*
 * Grid layout that, when the column count is fixed, re-places the children of an incomplete last
 * row after the base layout so that row sits centered horizontally. The horizontal and vertical
 * passes both call the same routine, and each call sets both axes of those children.
 */
using UnityEngine;
using UnityEngine.UI;
public class CustomGridLayoutGroup : GridLayoutGroup
{
    public bool centerLastRow = true;

    public override void SetLayoutHorizontal()
    {
        base.SetLayoutHorizontal();

        if (centerLastRow)
        {
            CenterLastRow(0);
        }
    }

    public override void SetLayoutVertical()
    {
        base.SetLayoutVertical();

        if (centerLastRow)
        {
            CenterLastRow(1);
        }
    }

    private void CenterLastRow(int axis)
    {
        if (constraint != Constraint.FixedColumnCount)
        {
            return;
        }
        int columns = constraintCount;

        if (columns <= 0)
        {
            return;
        }

        int totalItems = rectChildren.Count;

        if (totalItems == 0)
        {
            return;
        }

        // With 7 items and 3 columns, 1 item is left over, starting at index 6. A full last row
        // returns here and keeps the base layout.
        int itemsInLastRow = totalItems % columns;

        if (itemsInLastRow == 0)
        {
            return;
        }

        int startIndex = totalItems - itemsInLastRow;

        float cellSize_x = cellSize.x;
        float spacing_x = spacing.x;

        float lastRowWidth = itemsInLastRow * cellSize_x + (itemsInLastRow - 1) * spacing_x;
        // The offset is half of the full row width minus the last row width. With 100-wide cells,
        // spacing of 10 and 3 columns, the full row is 320 and one item is 100, so the offset is
        // 110.
        float startXOffset = ((columns * cellSize_x + (columns - 1) * spacing_x) - lastRowWidth) / 2.0f;

        for (int i = 0; i < itemsInLastRow; i++)
        {
            int rectTransformIndex = startIndex + i;
            RectTransform rect = rectChildren[rectTransformIndex];

            int column_i = i;
            // Row in left-to-right filling order, so index 6 with 3 columns is row 2.
            int row_i = rectTransformIndex / columns;

            float xPos = (padding.left + (cellSize_x + spacing_x) * column_i) + startXOffset;
            float yPos = (padding.top + (cellSize.y + spacing.y) * row_i);

            if(startAxis == Axis.Vertical)
            {
                // Vertical fill places children down each column, so they keep their own grid cell.
                int rows = (totalItems + columns - 1) / columns;
                // With 7 items and 3 columns there are 3 rows, so index 6 lands in column 2, row
                // 0, with no centering offset.
                column_i = rectTransformIndex / rows;
                row_i = rectTransformIndex % rows;
                
                xPos = (padding.left + (cellSize_x + spacing_x) * column_i);
                yPos = (padding.top + (cellSize.y + spacing.y) * row_i);
            }

            SetChildAlongAxis(rect, 0, xPos, cellSize_x);
            SetChildAlongAxis(rect, 1, yPos, cellSize.y);
        }
    }
  
}
