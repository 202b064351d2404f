/*
 * Singleton that shows the loading canvas and the age notice from prefabs in Resources, loading
 * each prefab once and then reusing the cached copy.
 */
using System;
using RDCenter;
using UnityEngine;
using ZalvaNor.Game;
using Object = UnityEngine.Object;

public class LoadingManager:MonoSingleton<LoadingManager>
{
    private GameObject loadingStart;
    private GameObject rightAge;
    [HideInInspector]
    public GameObject loadingObj;
    [HideInInspector]
    public LoadingView currentLoadingView;
    protected override void Init()
    {
        base.Init();
    }

    public void InitLoading()
    {
        if(loadingStart == null)
        {
            loadingStart = Resources.Load("NotAB/UI/Prefab/LoadingCanvas") as GameObject;
        }
        // Every call makes a new canvas; only the latest one is kept in loadingObj and destroyed
        // by CloseLoading.
        loadingObj = Instantiate(loadingStart, this.transform);
        currentLoadingView = loadingObj.GetComponentInChildren<LoadingView>();
    }
    
    public void SetProgress(int count)
    {
        // count is a percentage, so 45 becomes 0.45. InitLoading must have run first.
        currentLoadingView.SetProgress((float)count / 100);
    }

    public void CloseLoading()
    {
        if (loadingObj != null)
        {
            Destroy(loadingObj);
        }
    }

    public void ShowAge()
    {
        if (rightAge == null)
        {
            rightAge = Resources.Load("NotAB/UI/Prefab/RightAgePanel") as GameObject;
        }
        // The new instance is not tracked here.
        Instantiate(rightAge, this.transform);
    }
}
