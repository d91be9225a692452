/*
 * Shows a popup of equipment response tiers for one role and how far the role has reached. Show
 * walks every EquipResponseConfig entry in order, marks a tier active when the role's count at
 * that tier's strength level meets NeedCount, creates row objects from a template on demand and
 * reuses them by index. It then sizes the scroll view and background to two or three rows. Hide,
 * also bound to clicking the widget itself, deactivates it and destroys the rows, so the next Show
 * builds them again. The nested SpecResponseItem fills one row's title, colours and attribute
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Text;
using YoukiaCore;
using System;
using YoukiaUnity.Flow;

/// <summary>
/// 属性响应
/// </summary>
class HeroView_EquipResponse
{
	GameObject m_objWgt;
	AorButton m_btnHide;
	RectTransform m_rectBg;
	RectTransform m_rectSv;
	GameObject m_objAttrTemp;
	GameObject m_objGrid;

	List<SpecResponseItem> m_kAttrList = new List<SpecResponseItem>();

	/// <summary>
	/// Row height unit: the scroll view is 2 or 3 of these tall and the background 25 more.
	/// </summary>
	int m_nCellHeight = 125;
	public HeroView_EquipResponse(GameObject obj)
	{
		m_objWgt = obj;
		m_btnHide = m_objWgt.GetComponent<AorButton>();
		m_btnHide.onClick.AddListener(Hide);
		m_objGrid = GameUtils.GetChild(m_objWgt, "Sv/Grid");
		m_objAttrTemp = GameUtils.GetChild(m_objWgt, "Sv/Item");
		m_rectBg = GameUtils.GetChild(m_objWgt, "Bg").GetComponent<RectTransform>();
		m_rectSv = GameUtils.GetChild(m_objWgt, "Sv").GetComponent<RectTransform>();
	}
	public void Show(RoleData roleData)
	{
		m_objWgt.SetActive(true);

		// nLevel becomes i+1 for the latest active tier, and a row is filled while i <= nLevel;
		// e.g. tiers 0 and 1 active give nLevel 2, so rows 0, 1 and the inactive tier 2 are shown.
		int nLevel = 1;
		EquipResponseConfig[] arrConfig = ConfigManager.Instance.GetConfigDic<EquipResponseConfig>();
		for (int i = 0; i < arrConfig.Length; i++)
		{
					bool bActive = roleData.GetNumByStrength(arrConfig[i].StrengthLv) >= arrConfig[i].NeedCount;
					if (bActive)
					{
						nLevel = i + 1;
					}
					
					if (i <= nLevel)
					{
							EquipResponseConfig config = arrConfig[i];
							// A row is created only when the list has none at this index; after
							// Hide clears the list, rows are rebuilt from the template.
							if (m_kAttrList.Count <= i)
							{
								GameObject obj = GameUtils.addChild(m_objAttrTemp, m_objGrid.transform, true);
								SpecResponseItem item = new SpecResponseItem(obj);
								m_kAttrList.Add(item);
							}
							m_kAttrList[i].UpdateData(config, bActive);
					}
		}

		// nLevel 1 gives 250 for the view and 275 for the background; anything higher gives 375
		// and 400.
		if (nLevel <= 1)
		{
			m_rectSv.sizeDelta = new Vector2(m_rectSv.sizeDelta.x, m_nCellHeight * 2);
			m_rectBg.sizeDelta = new Vector2(m_rectBg.sizeDelta.x, m_nCellHeight * 2 + 25);
		}
		else
		{
			m_rectSv.sizeDelta = new Vector2(m_rectSv.sizeDelta.x, m_nCellHeight * 3);
			m_rectBg.sizeDelta = new Vector2(m_rectBg.sizeDelta.x, m_nCellHeight * 3 + 25);
		}
	}

	
	public void Hide()
	{
		m_objWgt.SetActive(false);
		if (m_kAttrList.Count > 0)
		{
			// Only Grid's children are destroyed; the template sits under Sv/Item, so it survives
			// for the next Show.
			GameUtils.ClearChildren(m_objGrid.transform);
			m_kAttrList.Clear();
		}
	}

	/// <summary>
	/// 英雄装备响应属性
	/// </summary>
	class SpecResponseItem
	{
		private GameObject m_objItem;
		private AorImage m_imgIcon;
		private Text m_txtTitle;
		private Text m_txtContent;

		private LayoutElement m_kLayoutElement;
		public SpecResponseItem(GameObject obj)
		{
			m_objItem = obj;
			m_imgIcon = GameUtils.GetChild<AorImage>(m_objItem, "Icon");
			m_txtTitle = GameUtils.GetChild<Text>(m_objItem, "Bg/Lbl_Title");
			m_txtContent = GameUtils.GetChild<Text>(m_objItem, "Lbl_Content");

			m_kLayoutElement = m_objItem.GetComponent<LayoutElement>();
		}
		public void UpdateData(EquipResponseConfig config, bool bActive)
		{
			m_objItem.SetActive(true);

			// This height uses the text left from the previous fill because UpdateAttr runs later;
			// minHeight at the end uses the new text.
			m_kLayoutElement.preferredHeight = m_txtContent.preferredHeight + 50;

			if (bActive)
			{
				// Both branches use the same title key; only the grey state and colours tell
				// active from inactive.
				m_txtTitle.text = Lang.get("HeroView_Resounance_NotGrey", config.id);
				m_imgIcon.SetGray(false);
				m_txtTitle.color = new Color32(255, 181, 105, 255);
				m_txtContent.color = new Color32(219, 219, 219, 255);
			}
			else
			{
				m_imgIcon.SetGray(true);
				m_txtTitle.color = new Color32(150, 150, 150, 255);
				m_txtContent.color = new Color32(150, 150, 150, 255);
				m_txtTitle.text = Lang.get("HeroView_Resounance_NotGrey", config.id);
			}
			UpdateAttr(config, bActive);
			m_kLayoutElement.minHeight = 50 + m_txtContent.preferredHeight;
		}

		/// <summary>
		/// The first line is the strength level, then attributes two per line: a space after an
		/// even index, a newline after an odd one, nothing after the last, e.g. three attributes
		/// give "A+1 B+2" then "C+3".
		/// </summary>
		private void UpdateAttr(EquipResponseConfig config, bool bActive)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(Lang.get("HeroView_EquipResponseLv", config.StrengthLv));
			for (int i = 0; i < config.Attribute.Length; i++)
			{
				string value = config.Attribute[i][0];
				string attrValue = GameUtils.GetShowArrAttribureValue(config.Attribute, value);

				if (bActive)
				{
					// Active tiers wrap the value in a green colour tag; inactive tiers rely on
					// the grey text colour set in UpdateData.
					sb.Append(string.Format("{0}<color=#7fb05e>+{1}</color>", Lang.get(value), attrValue));
				}
				else
				{
					sb.Append(string.Format("{0}+{1}", Lang.get(value), attrValue));
				}

				if (i != config.Attribute.Length-1)
				{
					if (i % 2 != 0)
					{
						sb.Append("\n");
					}
					else
					{
						sb.Append(" ");
					}
				}
			}
			m_txtContent.text = sb.ToString();
		}



		public void Hide()
		{
			m_objItem.SetActive(false);
		}
		
	}
}
