/*
 * Sets up one text entry in a detail list and sizes it to fit. InitItem writes the text, estimates
 * how many rendered lines it takes, then sets the item's height and moves the "Content/line" child
 * down by the same text height. The computed height is kept in SizeDeltaY for the caller to read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;


public class LookForDetailItem:MonoSwitch
{
	private Text m_Content;
	private RectTransform m_line;

	private Transform m_Transform;
	private float m_SizeDeltaY;

	public float SizeDeltaY
	{
		get
		{
			return m_SizeDeltaY;
		}
	}

	public void InitItem(System.String info)
	{
		m_Transform = transform;
		m_line = m_Transform.Find("Content/line")as RectTransform;
		m_Content = m_Transform.Find("Content").GetComponent<Text>();
		m_Content.text = info;
		System.String[] _str = info.Split('\n');
		// The line count starts at the number of explicit lines and then grows by each line's
		// estimated wraps.
		var sizecount = _str.Length;
		System.String _temp = null;
		float _textContentSize;
		var _textboxContentSize = (m_Content.transform as RectTransform).sizeDelta.x;
		
		float _num;
		List<string> _temp2 = null;
		for (int i = 0; i < _str.Length; i++)
		{			
			_temp = _str[i];
			// Every string that GameUtils.TargetStirngList returns for the '<' and '>' delimiters
			// is removed before measuring, so they add no width.
			_temp2 =  GameUtils.TargetStirngList('<', '>', _temp);
			for (int j = 0; j < _temp2.Count; j++)
			{
				_temp = _temp.Replace(_temp2[j],"");
			}
			// Each character is counted as one fontSize wide. With fontSize 20, a 400-wide box and
			// 30 characters: 600 / 400 = 1.5, truncated to 1 extra line.
			_textContentSize= _temp.Length * m_Content.fontSize;
			_num = _textContentSize / _textboxContentSize;
			sizecount += (int)(_num);
		}
		var _size = (m_Transform as RectTransform).sizeDelta;
		// Height = line child's height + lines × fontSize + half a fontSize of padding. With a
		// line height of 2, 3 lines and fontSize 20: 2 + 60 + 10 = 72.
		m_SizeDeltaY = _size.y = m_line.sizeDelta.y + sizecount * m_Content.fontSize + m_Content.fontSize * 0.5f;
		(m_Transform as RectTransform).sizeDelta = _size;

		_size = m_line.anchoredPosition3D;
		_size.y = _size.y - sizecount * m_Content.fontSize;
		m_line.anchoredPosition3D = _size;

	}

}
