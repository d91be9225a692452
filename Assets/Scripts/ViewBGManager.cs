/*
 * Hides its own game object as soon as it wakes.
 */
using UnityEngine;
using YoukiaUnity.App;

public class ViewBGManager : MonoSwitch 
{
	
	public override void OnAwake ()
	{
		base.OnAwake ();
		gameObject.SetActive(false);
	}
}
