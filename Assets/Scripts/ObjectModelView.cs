/*
 * Renders 3D models into an offscreen texture through a child camera so a UI RawImage can display
 * them. Awake finds ObjectRoot and Camera and creates a 512×512 texture. Show points an image at
 * that texture and parents a given object under ObjectRoot. OnInitArmamentView and ShowRoleModel
 * load models asynchronously under the camera's roleRoot and soldierRoot, guarding against the
 * view being destroyed before a load returns.
 */
using UnityEngine;
using YoukiaUnity.Resource;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using DG.Tweening;
using FrameWork;
using UnityEngine.UI;

public class ObjectModelView : MonoBehaviour
{
	RenderTexture m_RT;
	Camera cCamera;
	Transform m_ObjectRoot;
	Transform m_Transform;

	void Awake()
	{
		m_Transform = transform;

		m_ObjectRoot = m_Transform.Find("ObjectRoot");
		cCamera = m_Transform.Find("Camera").GetComponent<Camera>();

		// 24 is the depth-buffer bit count, so the 3D models depth-sort correctly in the texture.
		m_RT = new RenderTexture(512, 512, 24);
		cCamera.targetTexture = m_RT;
	}

	public void SetPause(bool pause)
	{
		if(pause)
		{
			// With no target texture the camera stops writing into m_RT.
			cCamera.targetTexture = null;
		}
		else
		{
			cCamera.targetTexture = m_RT;
		}
	}

	public void Show(GameObject go, RawImage image, RenderTexture RT = null)
	{
		if (null == go || null == image)
		{
			return;
		}
		// A caller-supplied texture replaces m_RT from here on, including for SetPause and for the
		// Release in OnDestroy.
		if(null!=RT)
		{
			m_RT = RT;
		}
		image.texture = m_RT;
		image.color = new Color(1, 1, 1, 1);

		go.transform.SetParent(m_ObjectRoot);
		GameUtils.SetTargetPosition(go.transform, Vector3.zero);
		GameUtils.SetTargetRotation(go.transform, Vector3.zero);
		GameUtils.SetTargetScale(go.transform, Vector3.one);
	}

	void OnDestroy()
	{
		m_RT.Release();
		m_RT = null;
	}

	#region AorUI

	public void OnInitArmamentView(ArmamentData data)
	{
		Transform roleParent = m_Transform.Find("Camera/roleRoot");
		GameUtils.ClearChildren(roleParent);
		// Only the first entry of the model list is loaded. roleRoot is cleared first so repeated
		// calls do not stack models.
		AorUIAssetLoader.LoadPrefabFromPool(data.BaseData.model[0],
			delegate (GameObject obj)
			{
				//防止放在池里面会报错
				if (null == this && null != obj)
				{
					// Unity reports a destroyed view as null, so a model arriving after the view
					// is gone is destroyed instead of being parented.
					Destroy(obj);
					return;
				}
				if (null == obj)
				{
					return;
				}

				GameObject tmpObj = obj;
				tmpObj.transform.SetParent(roleParent);
				tmpObj.transform.localPosition = new Vector3(-0.63f, 0, -2.54f);
				tmpObj.transform.localRotation = Quaternion.Euler(new Vector3(0, -12.03f, 0));
				tmpObj.transform.localScale = Vector3.one;
				// Model 23301 is shown at 0.63 scale; every other model keeps unit scale.
				if (data.BaseData.id == 23301)
				{
					tmpObj.transform.localScale = Vector3.one * 0.63f;
				}
			}
		);
		cCamera.transform.localPosition = Vector3.one;
		cCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);
	}

	private void ShowRoleModel(RoleConfig roleConfig, int curSoilder, int maxSoilder, bool showRole = true, bool showHorse = true, bool showSolder = true)
	{
		cCamera.transform.localPosition = Vector3.one;
		cCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);

		Transform roleParent = m_Transform.Find("Camera/roleRoot");
		Transform soldierParent = m_Transform.Find("Camera/soldierRoot");

		GameUtils.ClearChildren(roleParent);
		GameUtils.ClearChildren(soldierParent);

		if (showRole)
		{
			// The display variant is loaded by appending "_show" to the role's model path.
			AorUIAssetLoader.LoadPrefabFromPool(roleConfig.model + "_show",
				delegate (GameObject obj)
				{
					//防止放在池里面会报错
					if (null == this || null == obj || null == roleParent)
					{
						Destroy(obj);
						return;
					}

					GameObject tmpObj = obj;
					if (null == tmpObj)
					{
						return;
					}
					tmpObj.transform.SetParent(roleParent);
					tmpObj.transform.localPosition = Vector3.zero;
					tmpObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
					tmpObj.transform.localScale = Vector3.one;
					Animation anim = tmpObj.GetComponent<Animation>();
					// idle_01 is played only when the animation has that clip.
					if (anim.GetClip("idle_01"))
					{
						anim.Play("idle_01");
					}
				}
			);
		}
		if (showHorse)
		{
			AorUIAssetLoader.LoadPrefabFromPool(roleConfig.mountModel,
				delegate (GameObject obj)
				{
					//防止放在池里面会报错
					if (null == this && null != obj)
					{
						Destroy(obj);
						return;
					}
					if (null == obj)
					{
						return;
					}

					GameObject tmpObj = obj;
					tmpObj.transform.SetParent(roleParent);
					tmpObj.transform.localPosition = Vector3.zero;
					tmpObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
					tmpObj.transform.localScale = Vector3.one;
				}
			);
		}

		if (showSolder)
		{
			float _origionX = -2.5f;
			float _origionZ = -2.2f;
			float _delta = 2;
			int _row = 0;
			int _col = 0;

			// Commander type 3 counts 8 per current soldier and other types count 12. For example,
			// type 1 with 50 of 100 soldiers gives Ceil(600/100) = 6, capped at 12.
			float soldierNum = roleConfig.commanderType == 3 ? 8 * curSoilder : 12f * curSoilder;
			float soldierMaxNum = maxSoilder * 1.0f;
			int rank = (int)Mathf.Ceil(soldierNum / soldierMaxNum);

			rank = rank > 12 ? 12 : rank;

			// Any positive rank becomes 12, so a full set of 12 soldiers loads whenever curSoilder
			// is positive, and none when it is 0.
			if (rank > 0)
			{
				rank = 12;
			}

			for (int i = 0; i < rank; i++)
			{
				int  _index = i;
				YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(roleConfig.soldierModel, delegate (object obj)
				{
					//防止放在池里面会报错
					if (obj == null)
						return;

					if (this == null)
					{
						UnityEngine.Object.Destroy ((obj as FResourceRefKeeper).gameObject);
						return;
					}

					FResourceRefKeeper tmpObj = obj as FResourceRefKeeper;
					tmpObj.transform.SetParent (soldierParent);

					// Soldiers are laid out four per row, 2 units apart. _row becomes 1 at index
					// 0, so index 0 lands at (-2.5, 0, -4.2), index 1 at (-0.5, 0, -4.2), and
					// index 4 starts the next row at (-2.5, 0, -6.2). _row and _col are shared by
					// all callbacks and advance in the order the loads complete.
					if (_index % 4 == 0)
					{
						_row++;
						_col = 0;
					}

					Vector3 offSet = new Vector3 (_origionX + _col * _delta, 0, _origionZ - _row * _delta);
					_col++;
					tmpObj.transform.localPosition = offSet;
					tmpObj.transform.localScale = Vector3.one * 5;
					string spriteK =
						GameUtils.GetSoldierTypeSpriteName (roleConfig.commanderType) + "_idle";

					AnimSprite _AnimSprite = tmpObj.GetComponentInChildren<AnimSprite> ();
					if (null != _AnimSprite)
					{
						_AnimSprite.Play (spriteK);
						_AnimSprite.Speed = 0.35f;
					}


					//boss歪的原因未明确，这里是一个简易处理
					Transform root = tmpObj.transform.Find ("Root/Billboard");
					root.localScale = new Vector3 (1, 1, 1);
					YoukiaUnity.Billboard _Billboard = root.GetComponent<YoukiaUnity.Billboard> ();
					_Billboard.SetCamera (cCamera);
					// The billboard stays hidden for 4 frames after being bound to this camera.
					// The null check skips re-enabling it if it was destroyed meanwhile.
					_Billboard.gameObject.SetActive (false);
					GameUtils.DelayFrameExcute (4, delegate()
					{
						if (_Billboard != null)
						{
							_Billboard.gameObject.SetActive (true);
						}
					});
				});
			}
		}
	}

	#endregion
}
