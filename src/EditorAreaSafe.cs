/*
 * Holds a shared array of normalized rects, created on first read as a full-screen rect plus one
 * inset rect; assigning null restores these defaults on the next read.
 */
using UnityEngine;

public static class EditorAreaSafe
{
    private static Rect[] _currentNSA;
    public static Rect[] currentNSA
    {
        get
        {
            if (_currentNSA == null)
            {
                _currentNSA = new Rect[]
                {
                        new Rect(0, 0, 1, 1),
                        new Rect(0.054187194f, 0.056f, 0.89162564f, 0.944f)
                };
            }

            return _currentNSA;
        }
        set
        {
            _currentNSA = value;
        }
    }
}
