/*
 * Moves an input field's caret object by a fixed offset, once, in play mode only. A coroutine
 * searches every half second for a child named "<field name> Input Caret" until that child exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.App;

/// <summary>
/// 专门调整输入框光标的位置的
/// </summary>
public class AutoInputCaretOffset  : MonoSwitch
{
	/// <summary>
	/// 输入框
	/// </summary>
    [SerializeField]public Transform m_InputField;

	/// <summary>
	/// 要调整的偏移量
	/// </summary>
    public Vector2 offset;

	Transform m_kOffset;//输入框光标

	string m_strCaretName;

	protected override void Initialization()
	{
		base.Initialization();
		if (!Application.isPlaying)
			return;

		if (m_InputField == null)
		{
			m_InputField = transform;
		}
		m_kOffset = null;
		// The name is built from m_InputField after the fallback above, so with no field assigned
		// it uses this object's own name.
		m_strCaretName = string.Format("{0} Input Caret", m_InputField.name);

		StartCoroutine(Offset());

	}

	IEnumerator Offset()
	{
		do
		{
			m_kOffset = m_InputField.transform.Find(m_strCaretName);
			if (m_kOffset != null)
			{
				RectTransform rt = m_kOffset.GetComponent<RectTransform>();
				rt.localPosition = new Vector2(rt.localPosition.x + offset.x, rt.localPosition.y + offset.y);
			}
			else
			{
				// While the caret is missing, wait and search again. Once it is found, the offset
				// is added a single time and the loop exits.
				yield return new WaitForSeconds(0.5f);
			}
		}
		while (m_kOffset == null);
		yield return null;
	}

}
