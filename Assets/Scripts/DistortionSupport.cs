/*
 * Declares an empty subclass of MonoSwitch that adds no members.
 */
using UnityEngine;
using YoukiaUnity;
using YoukiaUnity.App;

public class DistortionSupport : MonoSwitch
{
}
