/*
 * Offsets battle effect transforms by a counted amount and tweens them back when the count drops.
 * AddOffset and RemoveOffset raise and lower one counter shared by every configured path.
 * DisposeOffset moves a transform by its path's EffectOffsetConfig step times that counter, then
 * records the path, the transform and the resulting values in three parallel lists that share
 * indexes. RemoveOffset subtracts one step from each stored entry and tweens the transform to it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BattleEffectOffset
{
    /// <summary>
    /// One counter for all paths, not one per path; DisposeOffset uses it as the multiplier.
    /// </summary>
    private int _offsetCountDic = 0;
    private List<string> _pathList;
    private List<Transform> _effectList;
    private List<Vector3[]> _effectTransList;

    /// <summary>
    /// Creates the lists on first use by any public method; a null _effectList marks that they are
    /// not created yet.
    /// </summary>
    private void _initDic()
    {
        _offsetCountDic = 0;
        _effectList = new List<Transform>();
        _pathList = new List<string>();
        _effectTransList = new List<Vector3[]>();
    }

    public void AddOffset(string path)
    {
        if (!EffectOffsetConfig.CheckConfig(path))
            return;
        if (_effectList == null)
            _initDic();
        _offsetCountDic ++;
    }
    public void DisposeOffset(string path, Transform t)
    {
        if (_effectList == null)
            _initDic();
        EffectOffsetConfig config = EffectOffsetConfig.GetConfig(path);
        if (config == null)
            return;


        //现加入队列
        t.position += new Vector3(config.XPosOffset, config.YPosOffset, config.ZPosOffset) * _offsetCountDic;
        t.eulerAngles += new Vector3(config.XEulerAngleOffset, config.YEulerAngleOffset, config.ZEulerAngleOffset) * _offsetCountDic;
        t.localScale += new Vector3(config.XScaleOffset, config.YScaleOffset, config.ZScaleOffset) * _offsetCountDic;

        _pathList.Add(path);
        _effectList.Add(t);
        // Stored copy of the offset values; RemoveOffset works from this copy, not from the live
        // transform.
        _effectTransList.Add(new Vector3[] { t.position, t.eulerAngles, t.localScale });
    }
    public void RemoveOffset(string path)
    {
        if (!EffectOffsetConfig.CheckConfig(path))
            return;
        if (_effectList == null)
            _initDic();
        _offsetCountDic--;
        
        for (int i = 0; i < _effectList.Count; i++)
        {
            Transform t = _effectList[i];
            // Unity's overloaded null check also matches destroyed objects. Such entries are
            // dropped from all three lists, and i steps back so the next entry is not skipped.
            if(t != null)
            {
                EffectOffsetConfig config = EffectOffsetConfig.GetConfig(_pathList[i]);
                if (config == null)
                    continue;
                _effectTransList[i][0] -= new Vector3(config.XPosOffset, config.YPosOffset, config.ZPosOffset);
                _effectTransList[i][1] -= new Vector3(config.XEulerAngleOffset, config.YEulerAngleOffset, config.ZEulerAngleOffset);
                _effectTransList[i][2] -= new Vector3(config.XScaleOffset, config.YScaleOffset, config.ZScaleOffset);
                // All three tweens run over 0.2 seconds toward the stored values.
                t.DOMove(_effectTransList[i][0], 0.2f);
                t.DORotate(_effectTransList[i][1], 0.2f);
                t.DOScale(_effectTransList[i][2], 0.2f);
            }
            else
            {
                _effectList.RemoveAt(i);
                _pathList.RemoveAt(i);
                _effectTransList.RemoveAt(i);
                i--;
            }
        }
    }
}
