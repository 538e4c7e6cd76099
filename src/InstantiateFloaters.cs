using UnityEngine;

/// <summary>
/// Holds the bonus seconds of the current run; HUD scales the building scroll speed by them.
/// </summary>
public class InstantiateFloaters : MonoBehaviour
{
	public int bonusSec;
}
