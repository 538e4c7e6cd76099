using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Direction that the tweener should animate in.
	/// </summary>
	
	public enum Direction
	{
		/// <summary>
		/// Sign gives the direction: -1 backwards, 1 forwards, 0 toggles.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
