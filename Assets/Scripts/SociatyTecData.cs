/*
 * Tracks one technology's experience against its config. The level is the number of cumulative
 * thresholds in config.exp that Exp has reached. Setting Exp through the property recalculates
 * every hero's attributes when the level changes, and m_lastLevel remembers the last level seen.
 * ParseData with bInit writes the backing field directly, which skips that recalculation. NowExp
 * and LevelUpExp give the progress within the current level for the experience panel.
 */
using System;
using UnityEngine;
using YoukiaCore;

public class SociatyTecData
{
	public SociatySystemTecConfig config;
	private int m_lastLevel = 0;
	
	public bool IsMaxLevel
	{
		get
		{
			return (this.CurrentLevel >= config.MaxLevel);
		}
	}
	
	private int m_exp;
	public int Exp
	{
		get
		{
			return m_exp;
		}
		set
		{
			m_exp = value;
			
			// Comparing with the last level means attributes are refreshed only on a level change,
			// not on every gain of experience.
			if(m_lastLevel != CurrentLevel)
			{
				BagManager.Inst.UpdateAllHeroAttr();
				m_lastLevel = CurrentLevel;
			}
		}
	}
	
	public int CurrentLevel
	{
		get
		{
			int level = 0;
			// For example, with thresholds {100, 300, 600} and Exp 350, the loop passes 100 and
			// 300 and stops at 600, giving level 2.
			for (int i = 0; i < this.config.exp.Length; i++)
			{
				if (this.Exp < this.config.exp[i])
				{
					break;
				}
				level ++;
			}
			return level;
		}
	}

    //经验面板 当前经验值
    public int NowExp
    {
        get
        {
            int level = this.CurrentLevel;
            if (level == 0)
            {
                return this.Exp;
            }

            // With the same example, this gives 350 - 300 = 50.
            return this.Exp - this.config.exp[level - 1];
        }
    }

    //经验面板 当前经验值上限
    public int LevelUpExp
    {
        get
        {
            int level = this.CurrentLevel;
            int upexp = 0;

            if (level.Equals(this.config.MaxLevel))
            {
                // At max level it shows the size of the last step; this branch reads exp[level -
                // 2], so it needs MaxLevel of at least 2.
                upexp = this.config.exp[level - 1] - this.config.exp[level - 2];
            }
            else
            {
                if (level.Equals(0))
                {
                    upexp = this.config.exp[level];
                }
                else
                {
                    // With the same example, this gives 600 - 300 = 300.
                    upexp = this.config.exp[level] - this.config.exp[level - 1];
                }
            }

            return upexp;
        }
    }

    public void ParseData(ErlArray erlArray, bool bInit = false)
	{
		Int64 _index = GameUtils.Str2Long(erlArray.Value[0].getValueString());
		config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<SociatySystemTecConfig>(_index);

        if (!bInit)
        {
            this.Exp = GameUtils.Str2Int(erlArray.Value[1].getValueString());
        }
        else
        {
            this.m_exp = GameUtils.Str2Int(erlArray.Value[1].getValueString());
        }
		// Synced after either path, so the next Exp assignment compares against the parsed level.
		this.m_lastLevel = this.CurrentLevel;
	}
}
