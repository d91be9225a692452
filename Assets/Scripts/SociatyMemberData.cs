/*
 * Describes one member or applicant, parsed from a server array. ParseData reads the full member
 * record, while ParseApplyData reads a shorter one and leaves position, contribution and icon at
 * their current values. The properties derive a coordinate string, the icon config, the position
 * name, login-time text and online status.
 */
using System;
using UnityEngine;
using YoukiaCore;

public class SociatyMemberData
{
	public string Uid;
	public Int64 IconSid;
    public string name;
	public int Level;
	public int Contribution;
    public Vector2 Coord;
	public Int64 LastLoginTime;
	//职位
	public SociatyPositionType Position = SociatyPositionType.Normal;

    public bool ShowSetPositionRoot = false;


	public string LocationName
	{
        // For example, Coord (12, 34) gives "12,34".
        get { return this.Coord.x + "," + this.Coord.y; }
	}

	public UserIconConfig IconConfig
	{
		get
		{
			// An IconSid of 0 skips the config lookup.
			if (IconSid == 0)
			{
				return null;
			}
			return YoukiaCore.ConfigManager.Instance.GetConfigFromDic<UserIconConfig>(IconSid);
		}
	}

	/// <summary>
	/// Field order is fixed: uid, name, level, coordinate, position, contribution, last login time,
	/// icon id.
	/// </summary>
	public void ParseData(ErlArray erlArray)
	{
		int index = 0;
		this.Uid = erlArray.Value[index++].getValueString();
        this.name = erlArray.Value[index++].getValueString();
		this.Level = GameUtils.Str2Int(erlArray.Value[index++].getValueString());
		this.Coord = MapUtils.StrToUV(erlArray.Value[index++].getValueString());
		this.Position = (SociatyPositionType)GameUtils.Str2Int(erlArray.Value[index++].getValueString());
		this.Contribution = GameUtils.Str2Int(erlArray.Value[index++].getValueString());
		this.LastLoginTime = GameUtils.Str2Long(erlArray.Value[index++].getValueString());
		this.IconSid = GameUtils.Str2Long(erlArray.Value[index++].getValueString());
	}

	/// <summary>
	/// Applicant order: uid, name, level, coordinate, last login time.
	/// </summary>
	public void ParseApplyData(ErlArray erlArray)
	{
		int index = 0;
		this.Uid = erlArray.Value[index++].getValueString();
        this.name = erlArray.Value[index++].getValueString();
		this.Level = GameUtils.Str2Int(erlArray.Value[index++].getValueString());
        this.Coord = MapUtils.StrToUV(erlArray.Value[index++].getValueString());
		this.LastLoginTime = GameUtils.Str2Long(erlArray.Value[index++].getValueString());
	}

	public string GetPositionName()
	{
		// The lookup key is the position enum's hash code, widened to Int64.
		return SociatySystemModel.GetPositionName((Int64)Position.GetHashCode());
	}

	public string GetLastLoginTime()
	{
		return GameUtils.GetTimeFormat(this.LastLoginTime);
	}

	public bool onLine
	{
		// Online only when LastLoginTime is exactly 0; any other value counts as offline.
		get { return this.LastLoginTime.Equals(0); }
	}
}
