/*
 * Read-only monarch row: name, country, city, time and tip.
 */
using YoukiaCore;
using UnityEngine;


public class MonarchConfig : Config
{
	public readonly string name;

	public readonly int country;

	public readonly long city;

	public readonly int time;

	public readonly string tip;
}
