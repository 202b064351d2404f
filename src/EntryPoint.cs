using Game.Framework;
using Ohayoo.RDCenter;
using Ohayoo.RDCenter.uGUI;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using ZalvaNor.Game;

public class EntryPoint : MonoBehaviour
{
    private bool initedConfig = false;
    private bool bSdkInit = false;

    private bool sdkInit = false;
    public GameObject reporterGO;
    private void Start()
    {
        MonoSingleton<LoadingManager>.Instance.InitLoading();
        Debug.Log("开始初始化");
        OhayooSdkUtils.OnSdkInitFinished += OnSdkInitFinish;
        StartCoroutine(InitImpl());
    }

    void OnSdkInitFinish()
    {
        BIHelper.instance.InitBIHeader();
        BIHelper.instance.InitBIReport(0, "sdk初始化", true, "", Application.internetReachability);
    }

    private int progress = 0;

    private IEnumerator InitImpl()
    {
#if IOS_DEBUG || ANDROID_DEBUG
        reporterGO.SetActive(true);
#else
        reporterGO.SetActive(false);
#endif
        progress = 0;
        MonoSingleton<LoadingManager>.Instance.SetProgress(progress);

        //3.addressable资源初始化
        var assetRequest = Addressables.InitializeAsync();
        progress = 20;
        while (!assetRequest.IsDone)
        {
            MonoSingleton<LoadingManager>.Instance.SetProgress((int)(assetRequest.PercentComplete * progress));
            yield return null;
        }

        UIRoot.Instance.loadAssetAsyncAgent = new LoadAASAsyncAgent();
        MonoSingleton<LoadingManager>.Instance.SetProgress(progress);

        //7.Config初始化
        InitConfig();
        while (!initedConfig)
        {
            yield return null;
        }
        progress = 60;
        MonoSingleton<LoadingManager>.Instance.SetProgress(progress);

        //8.1 - 初始化SDK

#if DOUYIN_PLATFORM
        ZalvaNor.Game.RDAPI.RequestDySetting();
#endif
        OhayooSdkUtils.Initialize();
        while (!OhayooSdkUtils.IsSdkInitFinished())
        {

            yield return null;
        }

        MonoSingleton<AntiAddition>.Instance.InitListener();
        progress = 70;
        MonoSingleton<LoadingManager>.Instance.SetProgress(progress);
        //9.资源清单补充
        AssetLoaderUtil.LoadSceneAsync("Shop", (succ, path) =>
        {
            if (succ)
            {
                progress = 100;
                MonoSingleton<LoadingManager>.Instance.SetProgress(progress);
                MonoSingleton<LoadingManager>.Instance.CloseLoading();
            }
        }, false);
        progress = 90;
        MonoSingleton<LoadingManager>.Instance.SetProgress(progress);
    }

    private void InitConfig()
    {
        Singleton<MetaDataManager>.instance.Inited();
        MetaDataReadFromJson.LoadConfigFinish = OnConfigLoadFinish;
    }

    private void OnConfigLoadFinish(bool result, float percent)
    {
        if (result)
        {
            initedConfig = true;
            new OStringTable();
        }
        else
        {
            int currentProgress = (int)(percent * 40) + progress;
            MonoSingleton<LoadingManager>.Instance.SetProgress(currentProgress);
        }
    }
}
