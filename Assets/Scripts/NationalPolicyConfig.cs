/*
 * Read-only national policy row: name, icon, description, buff ids, ready and valid times, and
 * cooldown.
 */
using YoukiaCore;
using UnityEngine;


public class NationalPolicyConfig : Config
{
	public readonly string name;

	public readonly string icon;

	public readonly string desc;

	public readonly long[] buffId;

	public readonly int readyTime;

	public readonly int validTime;

	public readonly int cd;
}
