/*
 * Each time it is enabled, fills a Text component, found on this object if not set, with the
 * string-table entry for the trimmed key.
 */
using UnityEngine;
using UnityEngine.UI;

using ZalvaNor.Game;


public class TextStringTable : MonoBehaviour
{
    public string key = string.Empty;
    public Text text;
    void OnEnable()
    {
        if (!text)
        {
            text = GetComponent<Text>();
        }
        if (text)
        {
            text.text = OStringTable.GetString(key.Trim());
        }

    }
}
