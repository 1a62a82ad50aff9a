/*
 * Turns off the animator when either animation event handler is called.
 */
using UnityEngine;

public class IconSet : MonoBehaviour 
{
	[SerializeField]
	private Animator anim;


	private void AnimationScreenExitEvent()
	{
		anim.enabled = false;
	}
	
	
	private void AnimationScreenEnterEvent()
	{
		anim.enabled = false;
	}
}
