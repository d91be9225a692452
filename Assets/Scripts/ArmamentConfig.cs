/*
 * Read-only armament data: name, description, icon, model paths, int arrays for level limit, time
 * and combat stats, one cost, attack and skill strings, and an attack interval.
 */
using YoukiaCore;
using UnityEngine;


public class ArmamentConfig : Config
{
	public readonly string name;

	public readonly string desc;

	public readonly string icon;

	public readonly string[] model;

	public readonly int[] lvLimit;

	public readonly long cost;

	public readonly int[] time;

	public readonly int[] attack;

	public readonly int[] defence;

	public readonly int[] hp;

	public readonly int[] reduceHurtPhy;

	public readonly int[] reduceHurtMag;

	public readonly string[] addTroopAttack;

	public readonly int[] addTroopBearLoad;

	public readonly string normalAttack;

	public readonly string skill;

	public readonly int attackInternal;
}
