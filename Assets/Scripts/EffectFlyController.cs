/*
 * Moves the attached UI element in a straight line to the given anchored position over 0.7 seconds
 * with a DOTween sequence, then destroys its own game object; calling Init starts the flight.
 */
using UnityEngine;
using YoukiaUnity.App;
using DG.Tweening;

public class EffectFlyController : MonoSwitch
{
	private RectTransform mMoveElement = null;
	private Vector2 mTargetPosition;

	public override void OnAwake()
	{
		base.OnAwake();
		mMoveElement = base.transform.GetComponent<RectTransform> ();
	}

	protected override void Initialization()
	{
		base.Initialization();
	}

	public void Init(Vector2 _ScreenPosition)
	{
		mTargetPosition = _ScreenPosition;
		ShowFlyEffect ();
	}

	private void ShowFlyEffect()
	{
		// The RectTransform is fetched again if Awake did not set it; without one, the object is
		// destroyed instead of animated.
		if (mMoveElement == null)
		{
			mMoveElement = base.transform.GetComponent<RectTransform>();
			if (mMoveElement == null)
			{
				Destroy(base.gameObject);
				return;
			}
		}

		Sequence mSequence = DOTween.Sequence ();

		mSequence.Append (mMoveElement.DOAnchorPos(mTargetPosition, 0.7f).SetEase(Ease.Linear));

		mSequence.SetEase (Ease.Linear).OnComplete(()=>{
			Destroy(base.gameObject);
		});

		mSequence.Play ();
	}
}
