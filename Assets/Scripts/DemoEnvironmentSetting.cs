/*
 * Pushes inspector bloom and post-processing values to the graphics manager's DemoDrawCard.
 * UpdateEnvData installs that card if it is missing. It then writes each public field to the card
 * only when the field differs from its private shadow copy or force is true, and finally calls the
 * base class.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.Graphics;
using YoukiaUnity.Scene;
using Demo.Graphic;

public class DemoEnvironmentSetting : EnvironmentSetting
{
	public bool Bloom;
	private bool _Bloom;

	public DemoDrawCard.Resolution resolution ;
	private DemoDrawCard.Resolution _resolution;

	public override void UpdateEnvData(bool force)
	{
		if (!YKApplication.Instance || !YKApplication.Instance.GetManager<GraphicsManager>())
		{
			return;
		}
		var card = YKApplication.Instance.GetManager<GraphicsManager>().DrawCard as DemoDrawCard;
		// A missing card, or one of another type, is replaced by a new DemoDrawCard and exposure
		// is reset to 1.
		if (card == null)
		{
			var dCard = new DemoDrawCard();
			YKApplication.Instance.GetManager<GraphicsManager>().DrawCard = dCard;
			card = dCard;
			YKApplication.Instance.GetManager<GraphicsManager>().SetExposure(1);
		}
	
		// Quality 0 clears both Bloom and its shadow, so at higher quality bloom comes back only
		// once Bloom is set again or force is passed.
		if (YKApplication.Instance.GetManager<GraphicsManager>().GraphicsQuality == 0)
		{
			//qulity low
			_Bloom = Bloom = false;
			if (card.UseBloom)
			{
				card.UseBloom = false;
			}
		}
		else
		{
			if (_Bloom != Bloom || force)
			{
				_Bloom = Bloom;
				card.UseBloom = _Bloom;
			}
		}

		if (_threshhold != threshhold || force)
		{
			_threshhold = threshhold;
			card.threshhold = _threshhold;
		}

		if (_intensity != intensity || force)
		{
			_intensity = intensity;
			card.intensity = intensity;
		}

		if (_blurSize != blurSize || force)
		{
			_blurSize = blurSize;
			card.blurSize = blurSize;
		}

		if (_blurIterations != blurIterations || force)
		{
			_blurIterations = blurIterations;
			card.blurIterations = blurIterations;
		}
		
		if (_resolution != resolution || force)
		{
			_resolution = resolution;
			card.resolution = resolution;
		}

		base.UpdateEnvData(force);
	}
	
	[Range(0f, 4f)]
	public float threshhold = 0.2f;

	/// <summary>
	/// Each shadow starts equal to its default, so an unchanged value reaches the card only on a
	/// forced call.
	/// </summary>
	private float _threshhold = 0.2f;

	[Range(0f, 2.5f)]
	public float intensity = 0.75f;

	private float _intensity = 0.75f;

	[Range(0.25f, 5.5f)]
	public float blurSize = 3f;

	private float _blurSize = 3f;

	[Range(1f, 4f)]
	public int blurIterations = 1;

	private int _blurIterations = 1;
}
