// Stand-in for the NativeToolkit device plug-in: the phone's gallery, camera, dialogs and GPS on the console.
using System;
using System.IO;
using UnityEngine;

public static class NativeToolkit
{
	public static event Action<Texture2D, string> OnImagePicked;
	public static event Action<Texture2D, string> OnCameraShotComplete;

	// The GPS position and the country the phone reports.
	public static double latitude { get; set; }
	public static double longitude { get; set; }
	public static string country_code { get; set; } = "IN";

	public static void PickImage()
	{
		Texture2D image = ask_image("Gallery", out string path);
		OnImagePicked?.Invoke(image, path);
	}

	public static void TakeCameraShot()
	{
		Texture2D image = ask_image("Camera", out string path);
		OnCameraShotComplete?.Invoke(image, path);
	}

	// Asks for the path of an image file; an empty answer cancels.
	static Texture2D ask_image(string source, out string path)
	{
		Console.WriteLine(source + ": path of an image file (empty to cancel)?");
		path = Console.ReadLine()?.Trim();
		if (string.IsNullOrEmpty(path))
		{
			path = "Cancelled";
			return null;
		}
		Texture2D image = new Texture2D(4, 4);
		image.load(File.ReadAllBytes(path));
		return image;
	}

	public static void ShowAlert(string title, string message, Action<bool> callback = null, string btnText = "OK")
	{
		Console.WriteLine("Alert: " + message);
	}

	public static void ShowConfirm(string title, string message, Action<bool> callback = null, string btnOkText = "Yes", string btnCancelText = "No")
	{
		Console.WriteLine("Confirm: " + title + message + " (" + btnOkText + "/" + btnCancelText + ")");
		string answer = Console.ReadLine();
		callback?.Invoke(answer != null && answer.Trim() == "Yes");
	}

	public static void StartLocation()
	{
	}

	public static string GetCountryCode()
	{
		return country_code;
	}

	public static double GetLatitude()
	{
		return latitude;
	}

	public static double GetLongitude()
	{
		return longitude;
	}
}
