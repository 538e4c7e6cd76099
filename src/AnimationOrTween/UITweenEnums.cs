using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Condition that must be met in order for the animation to be activated.
	/// </summary>
	
	public enum Trigger
	{
		/// <summary>
		/// The True/False forms fire only on that state of the event; the plain forms fire on both.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	/// <summary>
	/// Condition used to determine if the tweened object should be allowed to be disabled.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Signs match Direction: disable after reverse at -1 or after forward at 1, and 0 never
		/// disables.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// What to do with the tweened object when the OnEnable notification happens.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
	}
}
