/*
 * Three queue display groups with implicit values zero, one and two, in declared order.
 */
using UnityEngine;

public enum MSGQueueShowType
{
	InternalAffairs,
	Others,
	Formation,
}
