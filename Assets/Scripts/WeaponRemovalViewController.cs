/*
 * Declares an empty GUI tree controller with no fields or behavior.
 */
using UnityEngine;
using UnityEngine.UI;

using FrameWork;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;

public class WeaponRemovalViewController : YoukiaUnity.GUI.GuiTreeController
{
}
