/*
 * Abstract base for gems; each subclass decides what ball contact does.
 */
using ColorTwist;
using DG.Tweening;
using UnityEngine;
using TabTale;

namespace ColorTwist
{
	public abstract class GemBase : GameView
	{
		public abstract void OnBallContact( PlayerBall ball );
	}    
}
