/*
 * Mesh effect that widens the gaps between the characters of a UI Text, then realigns each line
 * for centre and right alignment. It reads the quads as a stream of 6 vertices per character and
 * splits that stream into Line ranges by counting characters per newline-separated line. Each
 * character is shifted by its index in the line times _textSpacing, and the moved corners are
 * written back into the VertexHelper.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    public float _textSpacing=1;
    public override void ModifyMesh(VertexHelper vh)
    {
	    if (!IsActive() || vh.currentVertCount == 0)
	    {
		    return;
	    }
	    Text text = GetComponent<Text>();
	    if (text == null)
	    {
		    Debug.LogError("Missing Text component");
		    return;
	    }
	    //获取所有ui网格
	    List<UIVertex> verts = new List<UIVertex>();
	    vh.GetUIVertexStream(verts);
	    int count = vh.currentIndexCount;
	    string[] texts = text.text.Split('\n');
	    Line[] lines = new Line[texts.Length];
	    for (int i = 0; i < lines.Length; i++)
	    {
		    // Every line but the last counts one extra character for its newline quad; a
		    // single-line text takes this branch too and also counts Length + 1.
		    if (i == 0)
		    {
			    //第一行顶点数量=字符数+1（因为空格字符也有数量）
			    lines[i] = new Line(0, texts[i].Length+1);
		    }
		    else if(i>0&&i<lines.Length-1)
		    {
			    lines[i] = new Line(lines[i - 1].EndVertexIndex + 1, texts[i].Length+1);
		    }
		    else 
		    {
			    lines[i] = new Line(lines[i - 1].EndVertexIndex + 1, texts[i].Length);
		    }
	    }
 
	    //添加间距
	    for (int i = 0; i < lines.Length; i++)
	    {
		    Vector3 firstStart = Vector3.zero, firstEnd = Vector3.zero, lastStart = Vector3.zero, lastEnd = Vector3.zero;
		    for (int j = lines[i].StartVertexIndex; j <= lines[i].EndVertexIndex; j++)
		    {
			    if (j >= 0 && j < verts.Count)
			    {
				    UIVertex tempVertex = verts[j];
				    // lastStart and lastEnd record the unshifted first and last vertex of the
				    // line, while firstStart and firstEnd record the shifted ones; the alignment
				    // passes compare the two.
				    if (lastStart == Vector3.zero)
				    {
					    lastStart = new Vector3(tempVertex.position.x,tempVertex.position.y,tempVertex.position.z);
				    }
				    lastEnd = new Vector3(tempVertex.position.x,tempVertex.position.y,tempVertex.position.z);
				    if (j != 0)
				    {
					    // Character k of the line moves right by k * _textSpacing. Example: with
					    // spacing 2, the third character (k = 2) moves 4 units.
					    tempVertex.position += new Vector3(_textSpacing * ((j - lines[i].StartVertexIndex) / 6), 0, 0);
				    }
				    if (firstStart == Vector3.zero)
				    {
					    firstStart = new Vector3(tempVertex.position.x,tempVertex.position.y,tempVertex.position.z);
				    }
				    firstEnd = new Vector3(tempVertex.position.x,tempVertex.position.y,tempVertex.position.z);
				    verts[j] = tempVertex;
 
				    // The stream holds two triangles per quad, with corners 0,1,2 and 2,3,0, so
				    // slots 0 to 2 map to corners 0 to 2 and slot 4 maps to corner 3. Example: j =
				    // 10 is slot 4 of quad 1 and is written to vertex 1*4+3 = 7.
				    if (j % 6 <= 2)
				    {
					    vh.SetUIVertex(tempVertex, (j / 6) * 4 + j % 6);
				    }
 
				    if (j % 6 == 4)
				    {
					    vh.SetUIVertex(tempVertex, (j / 6) * 4 + j % 6-1);
				    }
			    }
		    }
 
		    //水平平移
		    if (text.alignment == TextAnchor.MiddleCenter || text.alignment == TextAnchor.UpperCenter ||
		        text.alignment == TextAnchor.LowerCenter)
		    {
			    // Moves the line so the midpoint of its shifted span lands on the midpoint of its
			    // original span, which spreads the added width to both sides.
			    Vector3 toPos = lastStart + (lastEnd - lastStart) / 2;
			    Vector3 fromPos = firstStart + (firstEnd - firstStart) / 2;
			    for (int j = lines[i].StartVertexIndex; j <= lines[i].EndVertexIndex; j++)
			    {
				    if (j >= 0 && j < verts.Count)
				    {
					    UIVertex tempVertex = verts[j];
					    tempVertex.position += toPos - fromPos;
					    verts[j] = tempVertex;
 
					    if (j % 6 <= 2)
					    {
						    vh.SetUIVertex(tempVertex, (j / 6) * 4 + j % 6);
					    }
 
					    if (j % 6 == 4)
					    {
						    vh.SetUIVertex(tempVertex, (j / 6) * 4 + j % 6-1);
					    }
				    }
			    }
		    }
 
		    //居右
		    if (text.alignment == TextAnchor.MiddleRight || text.alignment == TextAnchor.UpperRight ||
		        text.alignment == TextAnchor.LowerRight)
		    {
			    // Moves the line so its last vertex returns to its original position and the added
			    // width grows leftwards; left alignment gets no shift and grows rightwards.
			    Vector3 toPos = lastEnd;
			    Vector3 fromPos = firstEnd;
			    for (int j = lines[i].StartVertexIndex; j <= lines[i].EndVertexIndex; j++)
			    {
				    if (j >= 0 && j < verts.Count)
				    {
					    UIVertex tempVertex = verts[j];
					    tempVertex.position += toPos - fromPos;
					    verts[j] = tempVertex;
 
					    if (j % 6 <= 2)
					    {
						    vh.SetUIVertex(tempVertex, (j / 6) * 4 + j % 6);
					    }
 
					    if (j % 6 == 4)
					    {
						    vh.SetUIVertex(tempVertex, (j / 6) * 4 + j % 6-1);
					    }
				    }
			    }
		    }
	    }
    }
}
