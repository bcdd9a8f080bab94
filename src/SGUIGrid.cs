/*
 * Lays out this object's child RectTransforms in a grid when Reposition is called. GetChilds
 * collects the children, and each one is placed by cell size plus spacing, filling maxPerLine
 * cells along one axis before it wraps to the next line.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lớp tạo Grid cho việc sắp xếp các đối tượng bên trong
/// </summary>
public class SGUIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}
	#region Variables
	/// <summary>
	/// Kích thước một ô 
	/// </summary>
	public Vector2 cellSize;
	/// <summary>
	/// Khoảng giữa mỗi ô
	/// </summary>
	public Vector2 cellSpacing;
	/// <summary>
	/// Giới hạn số lượng đối tượng trên một dòng
	/// </summary>
	public int maxPerLine;
	/// <summary>
	/// Sắp xếp theo chiều ngang/chiều dọc
	/// </summary>
	public Arrangement arrangement = Arrangement.Vertical;
	/// <summary>
	/// Xét cả các đối tượng không hoạt động 
	/// </summary>
	public bool incluseInactive;
	#endregion
	/// <summary>
	/// Sắp xếp vị trí của các đối tượng trong khung grid
	/// </summary>
	public void Reposition()
	{
		// Zero or negative limits become positive, for example -3 becomes 3 and 0 becomes 1.
		maxPerLine = Mathf.Max(Mathf.Abs(maxPerLine), 1);

		var transforms = GetChilds(incluseInactive);

		int lineIndex = 0;
		int columnIndex = 0;

		for (int i = 0; i < transforms.Count; i++)
		{
			RectTransform rectTran = transforms[i];
			if (rectTran == null)
			{
				continue;
			}

			// Xác định vị trí
			Vector2 nextPos = arrangement != Arrangement.Horizontal ?
				new Vector2((cellSize.x + cellSpacing.x) * lineIndex + cellSize.x * 0.5f, -(cellSize.y + cellSpacing.y) * columnIndex) :
				new Vector2((cellSize.x + cellSpacing.x) * columnIndex + cellSize.x * 0.5f, -(cellSize.y + cellSpacing.y) * lineIndex);

			// Vertical fills along x and then moves down; Horizontal fills down and then moves
			// right. x is offset by half a cell width and y by nothing. Example: with Vertical,
			// cellSize (100,50), spacing (10,5) and maxPerLine 3, the fourth child has lineIndex 0
			// and columnIndex 1, giving (50, -55).
			rectTran.SetPositionOfPivot(nextPos);

			// Xét điểu kiện tiếp tục giới hạn dòng
			if (maxPerLine > 0)
			{
				if (++lineIndex >= maxPerLine)
				{
					lineIndex = 0;
					columnIndex++;
				}
			}
		}
	}

	/// <summary>
	/// Lấy danh sách đối tượng tham gia sắp xếp vào grid.
	/// </summary>
	public List<RectTransform> GetChilds(bool incluseInactive = false)
	{
		List<RectTransform> childTrans = new List<RectTransform>();
		// Children are taken in sibling order, which sets their order in the grid.
		for (int i = 0; i < transform.childCount; i++)
		{
			var childObj = transform.GetChild(i) as RectTransform;

			if (incluseInactive)
			{
				childTrans.Add(childObj);
			}
			else if (childObj.gameObject.activeInHierarchy)
			{
				childTrans.Add(childObj);
			}
		}

		return childTrans;
	}
}
