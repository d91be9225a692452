/*
 * Keeps references to a cinema clip and its dialogue system so both can be torn down together.
 * Destroy returns the dialogue object's FResourceRefKeeper to the resource pool and destroys the
 * clip's GameObject immediately. OnDestroy only drops the references.
 */
using UnityEngine;
using YoukiaUnity.CinemaSystem;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using FrameWork;

public class DialoguesActHandler : MonoBehaviour
{
    //剧情
    public CinemaClip cinemaClip;
    //对白
    public DialoguesSystem dialoguesSystem;

    void Start() { }

    void OnDestroy()
    {
        cinemaClip = null;
        dialoguesSystem = null;
    }

    public void Destroy()
    {
        if (dialoguesSystem != null)
        {
            YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.PutInPool(dialoguesSystem.gameObject.GetComponent<FResourceRefKeeper>());
        }
        if (cinemaClip != null)
        {
            GameObject.DestroyImmediate(cinemaClip.gameObject);
        }
    }
}
