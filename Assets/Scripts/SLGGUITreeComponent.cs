/*
 * Ties a GUI tree node to its SGGame and passes the game's GUI manager and the node name to the
 * base class; both pass-data forwarders fail compilation if called.
 */
using UnityEngine;
using YoukiaGame;

public class SLGGUITreeComponent : GUITreeComponent 
{
	SGGame Game;
	public SLGGUITreeComponent(SGGame game,string name)
		:base(game.GuiManager,name)
	{
		Game = game;
     
	}
	[System.Obsolete("",true)]
	public object[] GetPassData()
	{
		
		return Game.GetPassData (_name);
	}
	[System.Obsolete("",true)]
	public void SavePassDate(string componentName, params object[] args)
	{
		
		Game.SavePassData (componentName, args);
	}
}
