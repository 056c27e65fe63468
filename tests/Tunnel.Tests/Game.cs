using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's scene started fresh, as a player's phone would run it: its own data folder, and its own rank
/// service on a free local port.
/// </summary>
public class Game
{
	public readonly Host host = new Host();
	public readonly RankServer ranks;

	public Game(string scene = "main")
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "tunnel-tests", Guid.NewGuid().ToString("N"));
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		ranks = new RankServer(((IPEndPoint)probe.LocalEndpoint).Port);
		probe.Stop();
		ranks.Start();
		Restart(scene);
	}

	/// <summary>The app closed and started again, keeping its data.</summary>
	public void Restart(string scene = "main")
	{
		host.Start(scene);
		PBProjectProperties.LeaderboardServerURL = ranks.Url;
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

	/// <summary>Taps a white tile of the nearest row.</summary>
	public void TapWhite() { host.Tap(0, (Host.BlackTile() + 1) % 8); }

	/// <summary>Plays a whole Fastest Run from the title page.</summary>
	public void PlayFastestRun()
	{
		Click("FastestRunButton");
		for (int step = 0; step < GameTunnel.TunnelLength; step++)
		{
			TapBlack();
		}
	}

	/// <summary>Ends the game with a white tile after a black one, and goes back to the title once allowed.</summary>
	public void FailAndGoBack()
	{
		TapBlack();
		TapWhite();
		host.Run(1f);
		Click("BackToTitleButton");
	}

	public bool Printed(string text) { return Engine.Lines.Any(line => line.Contains(text)); }
}
