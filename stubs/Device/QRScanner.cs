// Stands in for the phone's QR camera: the host's `scan <text>` command is what the camera reads.
using System;
using UnityEngine;

public static class QRScanner
{
	static Action<string> listener;

	public static bool IsOpen { get { return listener != null; } }

	public static void Open(Action<string> onScanned)
	{
		listener = onScanned;
		Host.Print("scanner opened");
	}

	public static void Close()
	{
		if (listener == null) return;
		listener = null;
		Host.Print("scanner closed");
	}

	// A closed camera reads nothing.
	public static void Scan(string text)
	{
		if (listener != null) listener(text);
	}
}
