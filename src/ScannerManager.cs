using UnityEngine;

/// <summary>
/// Opens the device's QR scanner; each scanned code is sent to the server and its answer shown.
/// </summary>
public class ScannerManager : MonoBehaviour
{
	public void LaunchScanner ()
	{
		QRScanner.Open(OnScanned);
	}
	
	public void EndScanner ()
	{
		QRScanner.Close();
	}
	
	void OnScanned (string code)
	{
		WebServices.Instance.SaveQRCode(code, (ok, msg) =>
		{
			Game.Manager.OnMessage(string.Empty, msg, TypeofMessage.Close, null);
		});
	}
}
