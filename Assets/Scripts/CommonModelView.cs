/*
 * Renders a loaded character model through a child camera into a render texture, which a child
 * RawImage shows, so a 3D model can appear inside UI. OnInitView points the camera and image at a
 * new texture and then calls ShowRoleModel, which loads the model asynchronously under the
 * "Camera/roleRoot" child. Rotations stored by UpdateRoleRootRotate and UpdateModelInitRotate are
 * applied only when ShowRoleModel runs, so they must be set before OnInitView to affect that load.
 */
using System;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using BattleSystem;
using FrameWork;
using UnityEngine.UI;

public class CommonModelView : MonoBehaviour
{
    private RenderTexture m_RT;
    private Camera cCamera;
    private RawImage m_image;
    private Transform m_Transform;
    private Vector3 m_nPos;
    private Vector3 m_nRotate;
    private Vector3 m_nModelRotate;

    void Awake()
    {
        m_Transform = transform;
        cCamera = m_Transform.Find("Camera").GetComponent<Camera>();
        m_image = m_Transform.Find("RT").GetComponent<RawImage>();
        m_nPos = Vector3.zero;
        m_nRotate = Vector3.zero;
        m_nModelRotate = Vector3.zero;
    }

    void OnDestroy()
    {
        if (m_RT != null)
        {
            m_RT.Release();
        }
        m_RT = null;
    }

    public void OnInitView(string modelName, string clipName, Vector3 rtSize, float scale = 1f, bool bForceResetPos = false)
    {
        // Repeats the child lookups from Awake, so the fields are filled even when this runs
        // before Awake has.
        m_Transform = transform;
        cCamera = m_Transform.Find("Camera").GetComponent<Camera>();
        m_image = m_Transform.Find("RT").GetComponent<RawImage>();
        m_RT = new RenderTexture(512, 512, 16, RenderTextureFormat.Default);
        cCamera.targetTexture = m_RT;
        m_image.texture = m_RT;
        // The Vector3 converts to the Vector2 sizeDelta, so only x and y of rtSize are used; the
        // 512 by 512 texture is stretched to this size.
        m_image.GetComponent<RectTransform>().sizeDelta = rtSize;
        ShowRoleModel(modelName, clipName, scale, bForceResetPos);
    }

    public void UpdateModelInitRotate(Vector3 rotate)
    {
        m_nModelRotate = rotate;
    }

    /// <summary>
    /// 刷新模型根节点位置
    /// </summary>
    /// <param name="pos"></param>
    public void UpdateRoleRootPos(Vector3 pos)
    {
        m_nPos = pos;
        Transform roleRoot = m_Transform.Find("Camera/roleRoot");
        roleRoot.localPosition = pos;
    }

    /// <summary>
    /// 刷新模型根节点朝向
    /// </summary>
    /// <param name="rotate"></param>
    public void UpdateRoleRootRotate(Vector3 rotate)
    {
        m_nRotate = rotate;
        Transform roleRoot = m_Transform.Find("Camera/roleRoot");
        // Applies at once and is also kept in m_nRotate, which ShowRoleModel reapplies to the root
        // on each load.
        roleRoot.localRotation = Quaternion.Euler(rotate);
    }

    #region 加载模型

    private void ShowRoleModel(string modelName, string clipName, float scale, bool bForceResetPos)
    {
        Transform roleParent = m_Transform.Find("Camera/roleRoot");
        GameUtils.ClearChildren(roleParent);
        roleParent.transform.localScale = Vector3.one * scale;
        roleParent.transform.localRotation = Quaternion.Euler(m_nRotate);

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(modelName, (obj) =>
        {
            if (obj == null)
            {
                return;
            }
            // A destroyed Unity object compares equal to null, so if this view was destroyed
            // before loading finished, the loaded instance is destroyed rather than left without a
            // parent.
            if (this == null)
            {
                UnityEngine.Object.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRefKeeper keeper = obj as FResourceRefKeeper;
            keeper.transform.SetParent(roleParent);
            keeper.transform.localPosition = Vector3.zero;
            keeper.transform.localScale = Vector3.one;
            // Only on request is the model's rotation replaced by the value from
            // UpdateModelInitRotate; otherwise the loaded rotation is kept.
            if (bForceResetPos)
            {
                keeper.transform.localRotation = Quaternion.Euler(m_nModelRotate);
            }
            string clip = clipName;
            //播放spine动画
            AnimSprite animSprite = keeper.GetComponentInChildren<AnimSprite>();
            if (animSprite != null)
            {
                YoukiaUnity.Billboard _billBoard = animSprite.transform.GetComponentInChildren<YoukiaUnity.Billboard>();
                if (null != _billBoard)
                {
                    // Negative x scale mirrors the billboard, which is made to face this view's
                    // own camera.
                    _billBoard.transform.localScale = new Vector3(-1f, 1f, 1f);
                    _billBoard.SetCamera(cCamera);
                    // Hidden for one frame, then shown again; the null check covers the object
                    // being destroyed in between.
                    _billBoard.gameObject.SetActive(false);
                    GameUtils.DelayFrameExcute(1, () =>
                    {
                        if (null != _billBoard)
                        {
                            _billBoard.gameObject.SetActive(true);
                        }
                    });
                }
                animSprite.Play(clip);
                animSprite.Speed = 0.35f;
            }
        });
    }

    #endregion
}
