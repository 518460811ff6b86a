using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Tests share the stand-in's static state: each starts from an empty scene and runs frames through it.
public abstract class SceneTest
{
	protected SceneTest()
	{
		Network.Disconnect();
		Engine.scenes[""] = () => { };
		Application.LoadLevel("");
		Engine.Frame(0);
	}

	protected static void Frames(int count, float step = 0.02f)
	{
		for (int i = 0; i < count; i++) Engine.Frame(step);
	}

	// Runs frames in real time until what a test waits for from another process is there.
	protected static void Until(Func<bool> done)
	{
		for (int i = 0; i < 200 && !done(); i++)
		{
			Frames(1);
			Thread.Sleep(10);
		}
		Frames(3);
	}

	protected static int FreePort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	protected static T Add<T>(string name, params Type[] others) where T : Component
	{
		var gameObject = new GameObject(name);
		foreach (var type in others) gameObject.AddComponent(type);
		return (T)gameObject.AddComponent(typeof(T));
	}
}
