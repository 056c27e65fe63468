// Stand-in for the game's global rank service ("PB" backend): a small HTTP server on localhost that keeps
// each player's best score per board, in memory. Both GET /rank?board=B&player=P&asc=0|1 and
// GET /report?board=B&player=P&score=N&asc=0|1 answer "rank,highscore,total" for that player on that board,
// or "0,0,total" when the player has no score there. On an ascending board (asc=1) lower is better.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class RankServer
{
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

	public string Url { get; private set; }

	public RankServer(int port)
	{
		Url = "http://localhost:" + port;
		listener.Prefixes.Add(Url + "/");
	}

	public void Start()
	{
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop() { listener.Close(); }

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (HttpListenerException)
			{
				return;
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			string body = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
			context.Response.StatusCode = body == null ? 400 : 200;
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? "bad request");
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	string Answer(string path, System.Collections.Specialized.NameValueCollection query)
	{
		string board = query["board"], player = query["player"];
		bool ascending = query["asc"] == "1";
		long score = 0;
		if (board == null || player == null || (path == "/report" && !long.TryParse(query["score"], out score)) || (path != "/rank" && path != "/report"))
		{
			return null;
		}
		lock (boards)
		{
			Dictionary<string, long> scores;
			if (!boards.TryGetValue(board, out scores))
			{
				scores = boards[board] = new Dictionary<string, long>();
			}
			long best;
			bool known = scores.TryGetValue(player, out best);
			if (path == "/report" && (!known || (ascending ? score < best : score > best)))
			{
				scores[player] = best = score;
				known = true;
			}
			if (!known)
			{
				return "0,0," + scores.Count;
			}
			int better = scores.Values.Count(s => ascending ? s < best : s > best);
			return (better + 1) + "," + best + "," + scores.Count;
		}
	}

	static void Main(string[] args)
	{
		RankServer server = new RankServer(args.Length > 0 ? int.Parse(args[0]) : 5080);
		server.Start();
		Console.WriteLine("Rank service on " + server.Url);
		Thread.Sleep(Timeout.Infinite);
	}
}
