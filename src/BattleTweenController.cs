/*
 * Holds the tween controllers for the prepare, game and replay menus.
 */
using UnityEngine;

public class BattleTweenController : MonoBehaviour {
	
	public TweenController prepareMenu;
	public TweenController gameMenu;
	public TweenController replayMenu;
	
}
