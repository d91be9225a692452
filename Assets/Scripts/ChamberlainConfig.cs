/*
 * Read-only chamberlain row: name, country, type, description, buff ids and cooldown.
 */
using YoukiaCore;
using UnityEngine;


public class ChamberlainConfig : Config
{
	public readonly string name;

	public readonly int country;

	public readonly int type;

	public readonly string desc;

	public readonly long[] buffId;

	public readonly int cd;
}
