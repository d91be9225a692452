/*
 * Animates one resource icon flying from its spawn point to the matching counter on the money or
 * resource title bar, then destroys itself and makes that counter's icon shine. Init loads the
 * sprite, and the load callback starts the flight. Both static title views must be assigned first,
 * or the unit simply destroys itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Components;

public class HarvestAninationUnit : MonoSwitch 
{
	ImageMapping mIcon;

	ResType mResType;
	
	RectTransform mMoveElement;
	
	int mLeftOrRight;

	AorImage mImageIcon;

	/// <summary>
	/// Shared by all units: money flies to the money bar, and every other type flies to the
	/// resource bar.
	/// </summary>
	public static MoneyTitleView mMoneyTitleView;
	public static ResTitleView mResTitleView;
	
	protected override void Initialization()
	{
		base.Initialization();
	}

	public override void OnAwake()
	{
		base.OnAwake ();
		mMoveElement = transform.GetComponent<RectTransform>();
		mIcon = transform.GetComponent<ImageMapping>();
		mImageIcon = transform.GetComponent<AorImage>();
	}
	
	public void Init(ResType _ResType)
	{
		mResType = _ResType;
		gameObject.SetActive(true);
		string mStrIcon = GameUtils.GetResSpriteNameByType_2(mResType);
		mImageIcon.LoadImage("Ui/Common_New/Common_New_RGB", mStrIcon, _ReturnImag =>
		{
			ShowFlyEffect();
		});
	}

	void ShowFlyEffect()
	{
		if(mMoneyTitleView == null || mResTitleView == null)
		{
			Destroy(gameObject);
			return;
		}
		Vector2 mTitlePosition = mResType == ResType.Res_Money ? mMoneyTitleView.GetResIconScreenAnchorPosition(mResType) : mResTitleView.GetResIconScreenAnchorPosition(mResType);
		// If the title view returns an x of -10000, the unit destroys itself without flying.
		if(mTitlePosition.x == -10000)
		{
			Destroy(gameObject);
			return;
		}
		Vector2 mLocalPosition = mMoveElement.anchoredPosition;
		// The integer Random.Range excludes its upper bound, so the jitter is -30 to 29 on x and 0
		// to 9 on y.
		mLocalPosition.x += UnityEngine.Random.Range(-30,30);
		mLocalPosition.y += UnityEngine.Random.Range(0,10);
		mMoveElement.anchoredPosition = mLocalPosition;
		Sequence seqRolling = DOTween.Sequence();
		// Snaps between 0 and 180 degrees about Y every 0.25 s and loops forever, flipping the
		// icon as it moves.
		seqRolling.Append(transform.DORotateQuaternion(Quaternion.Euler(0, 0, 0), 0f));
		seqRolling.AppendInterval(0.25f);
		seqRolling.Append(transform.DORotateQuaternion(Quaternion.Euler(0,180, 0), 0f));
		seqRolling.AppendInterval(0.25f);
		seqRolling.SetLoops(-1).SetEase(Ease.Linear).Play();

		// The first waypoint lies 30% of the way toward the title icon.
		Vector2 mTarget1 = Vector3.Lerp(mMoveElement.anchoredPosition , mTitlePosition , 0.3f);
		if(mLocalPosition.x < mMoveElement.anchoredPosition.x)
			mTarget1.x += UnityEngine.Random.Range( -70 , 0);
		else
			mTarget1.x += UnityEngine.Random.Range( 70 , 0);
		
		Sequence seqMove = DOTween.Sequence();
		seqMove.Append(mMoveElement.DOAnchorPos(mTarget1 , 0.3f ).SetEase(Ease.Linear));
		seqMove.Append(mMoveElement.DOAnchorPos(mTitlePosition, 0.7f).SetEase(Ease.Linear));
		// At 0.98 s, near the end of the 1 s path, the icon turns back to face front over 0.1 s.
		seqMove.Insert(0.98f , transform.DORotateQuaternion(Quaternion.Euler(0, 0, 0), 0.1f));
		seqMove.SetEase(Ease.Linear).OnComplete(() =>
		{
			Destroy(gameObject);
			
			if(mResType == ResType.Res_Money)
				mMoneyTitleView.ShiningResIcon(mResType);
			else
				mResTitleView.ShiningResIcon(mResType);
		});
			
	}
}
