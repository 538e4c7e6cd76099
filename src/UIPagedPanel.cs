using UnityEngine;

/// <summary>
/// Pages side by side, pageWidth apart; the page shown follows the panel's x position.
/// </summary>
public class UIPagedPanel : MonoBehaviour
{
	public float pageWidth = 500f;
	public int pageCount = 1;
	public GameObject eventReceiver;
	public string functionName;

	public int PageNum
	{
		get { return 1 + Mathf.RoundToInt(-transform.localPosition.x / pageWidth); }
	}

	public void NextPage () { MoveTo(PageNum + 1); }
	public void PreviousPage () { MoveTo(PageNum - 1); }

	void MoveTo (int page)
	{
		page = Mathf.Clamp(page, 1, pageCount);
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(-(page - 1) * pageWidth, p.y, p.z);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, page, SendMessageOptions.DontRequireReceiver);
	}
}
