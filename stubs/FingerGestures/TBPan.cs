// Stand-in for the FingerGestures toolbox pan component. MapManager only holds a field of it.
using UnityEngine;

public class TBPan : MonoBehaviour
{
}
