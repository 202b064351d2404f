using Game.Framework;
using Newtonsoft.Json;
using Ohayoo.Merge.Tutorial.Data;
using UnityEngine;

/// <summary>
/// Game configs kept outside the tables: the tutorial files, Assets/ABAsset/Config/&lt;name&gt;.json.
/// </summary>
public class OGameConfigManager : Singleton<OGameConfigManager>
{
    private const string TutorialPath = "ABAsset/Config/{0}.json";

    /// <summary>
    /// A new object read from the file on every call, because TutorialModule and TutorialView write
    /// into the steps. Its id is the name asked for. Null when there is no such file.
    /// </summary>
    public OTutorial GetTutorialData(string cfgName)
    {
        TextAsset asset = AssetLoaderUtil.LoadAsset<TextAsset>(string.Format(TutorialPath, cfgName));
        if (asset == null)
        {
            return null;
        }

        OTutorial data = JsonConvert.DeserializeObject<OTutorial>(asset.text);
        if (data == null)
        {
            return null;
        }
        data.id = cfgName;
        return data;
    }

    public override void Dispose()
    {
    }
}
