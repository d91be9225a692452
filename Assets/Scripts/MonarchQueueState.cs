/*
 * Four queue states numbered zero to three; Free is zero, so it is the default value.
 */
using UnityEngine;

public enum MonarchQueueState
{
	Free,
	Prepare,
	Valid,
	ColdDown,
}
