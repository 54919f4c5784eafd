using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: its own web API stand-in on a free loopback port, which the scripts' hosts reach as their proxy,
// its own persistent folder (a phone), and the scene as the start builds it.
public abstract class app_test : IDisposable
{
	static readonly WebProxy proxy = new WebProxy();
	readonly WebApplication api = server.create(new[] { "--urls", "http://127.0.0.1:0" });
	protected readonly StringWriter output = new StringWriter();
	protected scene app;

	static app_test()
	{
		HttpClient.DefaultProxy = proxy;
	}

	protected app_test()
	{
		api.StartAsync().Wait();
		proxy.Address = new Uri(api.Urls.First());
		Console.SetOut(output);
		Input.location.isEnabledByUser = true;
		new_phone();
	}

	public void Dispose()
	{
		api.StopAsync().Wait();
		foreach (string phone in phones)
			Directory.Delete(phone, true);
	}

	readonly List<string> phones = new List<string>();

	protected void new_phone()
	{
		phones.Add(Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName);
		app = scene.build();
	}

	// Typed commands, one a line; input holds the answers that the phone's dialogs read.
	protected string run(string commands, params string[] input)
	{
		Console.SetIn(new StringReader(string.Join("\n", input) + "\n"));
		foreach (string command in commands.Split('\n'))
			app.command(command);
		return app.screen();
	}

	// Signs up and answers the code that the SMS brought.
	protected string sign_up(string name)
	{
		run("type name " + name + "\ntype email " + name + "@example.com\ntype mobile 9000000001\ntype password pw\nclick main register");
		return Regex.Matches(output.ToString(), @"SMS to 919000000001: (\d{6})").Last().Groups[1].Value;
	}

	protected void sign_up_verified(string name)
	{
		run("type otp " + sign_up(name) + "\nclick main verify_otp");
	}

	protected string report(string title, int width = 640, int height = 480)
	{
		return run("click main select_photo\ntype title " + title + "\ntype description about " + title + "\nclick main report", image(width, height, true));
	}

	protected static string image(int width, int height, bool jpeg)
	{
		string path = Path.Combine(Application.persistentDataPath, "photo_" + width + "x" + height + (jpeg ? ".jpg" : ".png"));
		byte[] pixels = Enumerable.Range(0, width * height * 3).Select(i => (byte)i).ToArray();
		using (FileStream file = File.Create(path))
		{
			if (jpeg)
				new ImageWriter().WriteJpg(pixels, width, height, ColorComponents.RedGreenBlue, file, 90);
			else
				new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, file);
		}
		return path;
	}
}
