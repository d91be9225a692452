/*
 * A single rank row. On awake it caches three Text components from fixed child paths. ShowItem
 * fills them with a title, the pair's name, and the pair's number formatted by
 * GameUtils.GetChineseNum.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using System.Collections.Generic;
public class FirstOccupyRankItem : MonoSwitch
{
    Text descTitle;
    Text nameText;
    Text valueText;
    public override void OnAwake()
    {
        base.OnAwake();
        descTitle = transform.Find("Title/Text").GetComponent<Text>();
        nameText = transform.Find("Name").GetComponent<Text>();
        valueText = transform.Find("Value").GetComponent<Text>();
    }

    public void ShowItem(string title, KeyValuePair<string, int> keyValueList)
    {
        descTitle.text = title;
        nameText.text = keyValueList.Key;
        valueText.text = GameUtils.GetChineseNum(keyValueList.Value);
    }
}
