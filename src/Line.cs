/*
 * Describes one text line's range in a UI vertex stream of 6 vertices per character. Example:
 * Line(18, 3) covers vertices 18 to 35, which is 18 vertices in all.
 */
using UnityEngine;

public class Line {
	private int _startVertexIndex;
	private int _endVertexIndex;
	private int _vertexCount;

	public int StartVertexIndex{
		get
		{
			return _startVertexIndex;
		}
	}
	public int EndVertexIndex {
		get
		{
			return _endVertexIndex;
		}
	}
	public int VertexCount
	{
		get
		{
			return _vertexCount;
		}
	}
	
	public Line(int startVertexIndex, int length)
	{
	    _startVertexIndex = startVertexIndex;
	    _endVertexIndex = length * 6 - 1 + startVertexIndex;
	    _vertexCount = length * 6;
	}
}
