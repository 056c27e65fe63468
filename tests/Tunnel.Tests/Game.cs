using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's main scene started fresh, with its own data folder, as a test's player.</summary>
public class Game
{
	public readonly Host host = new Host();

	public Game(string scene = "main", string dataPath = null)
	{
		Application.persistentDataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "tunnel-tests", Guid.NewGuid().ToString("N"));
		Restart(scene);
	}

	/// <summary>The app closed and started again, keeping its data.</summary>
	public void Restart(string scene = "main")
	{
		host.Start(scene);
		host.Run(1f);
	}

	public void Click(string name)
	{
		Assert.Equal(string.Empty, host.Click(name));
		host.Run(Host.CommandTime);
	}

	public string Label(string name)
	{
		return ((UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel))).Single(l => l.name == name).text;
	}

	/// <summary>Taps the nearest row's black tile and lets the step finish.</summary>
	public void TapBlack()
	{
		int tile = Host.BlackTile();
		Assert.NotEqual(-1, tile);
		host.Tap(0, tile);
		host.Run(Host.CommandTime);
	}

	public bool Printed(string text) { return Engine.Lines.Any(line => line.Contains(text)); }
}
