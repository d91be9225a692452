/*
 * Turns off the attached Animator every time the object is enabled.
 */
using UnityEngine;
using YoukiaUnity.App;

//管理主场景摄像机动画
public class MainSceneCameraController : MonoSwitch
{
    protected override void OnEnable()
    {
        base.OnEnable();
        gameObject.GetComponent<Animator>().enabled = false;
    }
}
