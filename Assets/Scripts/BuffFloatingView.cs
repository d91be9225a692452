/*
 * Shows a floating state icon over a battle unit. LeaseStateEffect stores the battle manager,
 * loads a texture by path, and in the load callback reparents the icon under the battle page, pops
 * it in, drifts it upward while fading, and destroys it after 1.5 seconds. Each frame OnUpdate
 * moves the icon to the target's screen position and hides it while the battle is ended or passed.
 * Tracking starts only once the load callback has set _view.
 */
using DG.Tweening;
using FrameWork;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;
using YoukiaUnity.Stage;
using YoukiaUnity.View;

public class BuffFloatingView : GuiTreeController
{
    private FResourceRef _ref;
    private RawImage _image;
    private ObjectView _view;
    private Camera _camera;
    private BattleManager _bm;

    public override void OnAwake()
    {
        _image = transform.Find("RawImage").GetComponent<RawImage>();
        // Starts at zero scale so nothing shows until the texture has loaded and the pop-in scale
        // tween runs.
        transform.localScale = Vector3.zero;
    }

    public void LeaseStateEffect(BattleManager bm, string path, ObjectView target, int offset)
    {
        _bm = bm;
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(path, res =>
        {
            if (res == null)
            {
                return;
            }

            // The load is asynchronous, so the object may already be destroyed; Unity's overloaded
            // == makes this check true in that case.
            if (this == null)
            {
                return;
            }

            var canvas = YKApplication.Instance.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>().Stage.Find("MainLayer/TS_BattlePage/Content");
            if (canvas != null)
                transform.GetComponent<RectTransform>().SetParent(canvas.transform, true);
            _camera = YKApplication.Instance.GetManager<BattleManager>().GameCamera.GetComponent<Camera>();
            _view = target;
            // offset stacks several icons on one unit, 30 units apart: offset 2 starts the image
            // 60 units higher.
            _image.rectTransform.anchoredPosition += Vector2.up * offset * 30;
            _ref = (FResourceRef)res;
            _image.texture = ((FResourceRef)res).Asset as Texture;
            // The fade waits 1 second and lasts 0.5, so it ends at 1.5 seconds, when the upward
            // move finishes and its OnComplete destroys the object.
            _image.DOFade(0f, 0.5f).SetDelay(1);
            _image.rectTransform.DOAnchorPos(_image.rectTransform.anchoredPosition + new Vector2(0, 20f), 1.5f, false)
            .OnComplete(() =>
            {
                Destroy(gameObject);
            });
            // Pop effect: scale to 1.2 over 0.1 seconds, then back to 1 over 0.2 seconds.
            transform.DOScale(Vector3.one * 1.2f, 0.1f).OnComplete(() =>
            {
                transform.DOScale(Vector3.one, 0.2f);
            });
        });
    }

    protected override void OnUpdate()
    {
        if (_view != null)
        {
            transform.GetComponent<RectTransform>().anchoredPosition = GameUtils.WorldToViewPoint(_camera, _view.transform.position);
            // _bm is set before the load starts, so it is available whenever _view is non-null
            // here.
            if (_bm.IsEnd || _bm.IsPass)
            {
                if (gameObject.activeInHierarchy)
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                if (!gameObject.activeInHierarchy)
                {
                    gameObject.SetActive(true);
                }
            }
        }
    }
}
