/*
 * Plain holder that pairs a window's parent type with its stage config and game object, all set in
 * the constructor.
 */
using System;
using Random = UnityEngine.Random;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Components;
using UnityEngine.UI;
using YoukiaUnity.Bridges;
using DG.Tweening;


public class WindowInfo
{
	public Def.eWindowType Parent;
	public StageConfig config;
	public GameObject go;

	public WindowInfo(Def.eWindowType parent, StageConfig config, GameObject go)
	{
		this.Parent = parent;
		this.config = config;
		this.go = go;
	}
}
