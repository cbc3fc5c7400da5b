// Stand-in for the PlayerIO client (PlayerIOClient.PlayerIO): no server; GameFS is served from a local folder.
using System;
using System.IO;
using UnityEngine;

namespace PlayerIOClient
{
	public delegate void Callback<T>(T value);

	public static class PlayerIO
	{
		/// <summary>
		/// The folder GameFS serves files from. When null or empty, the environment variable PLAYERIO_GAMEFS is
		/// used; when neither names an existing folder, Connect fails (there is no network).
		/// </summary>
		public static string GameFSFolder;

		/// <summary>The real client runs its callbacks on this behaviour; here Connect answers at once, so none is needed.</summary>
		public static void UnityInit(MonoBehaviour behaviour) { }

		/// <summary>The GameFS folder in force: GameFSFolder, else PLAYERIO_GAMEFS, else null.</summary>
		private static string ResolveGameFSFolder()
		{
			string folder = string.IsNullOrEmpty(GameFSFolder) ? System.Environment.GetEnvironmentVariable("PLAYERIO_GAMEFS") : GameFSFolder;
			return string.IsNullOrEmpty(folder) ? null : folder;
		}

		/// <summary>
		/// Answers at once: with a Client over the GameFS folder when one is set and exists, else with an error.
		/// The ids and auth are only logged.
		/// </summary>
		public static void Connect(string gameId, string connectionId, string userId, string auth, string partnerId,
			Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			string folder = ResolveGameFSFolder();
			Debug.Log("[PlayerIO] Connect game '" + gameId + "' connection '" + connectionId + "' user '" + userId + "'");
			if (folder == null || !Directory.Exists(folder))
			{
				PlayerIOError error = new PlayerIOError(ErrorCode.GeneralError, folder == null
					? "No GameFS folder set (PlayerIO.GameFSFolder or PLAYERIO_GAMEFS); there is no server"
					: "GameFS folder not found: " + folder);
				if (errorCallback != null) errorCallback(error);
				return;
			}
			Client client = new Client(new GameFS(Path.GetFullPath(folder)));
			if (successCallback != null) successCallback(client);
		}
	}

	public class Client
	{
		public GameFS GameFS { get; private set; }

		internal Client(GameFS gameFS) { GameFS = gameFS; }
	}

	public class GameFS
	{
		private readonly string folder;

		internal GameFS(string folder) { this.folder = folder; }

		/// <summary>A file: URL for the path inside the GameFS folder (the file need not exist; WWW reports that).</summary>
		public string GetUrl(string path)
		{
			string relative = (path ?? "").TrimStart('/', '\\').Replace('/', Path.DirectorySeparatorChar);
			return new Uri(Path.GetFullPath(Path.Combine(folder, relative))).AbsoluteUri;
		}
	}

	public enum ErrorCode { GeneralError }

	public class PlayerIOError : Exception
	{
		public ErrorCode ErrorCode { get; private set; }

		public PlayerIOError(ErrorCode errorCode, string message) : base(message) { ErrorCode = errorCode; }

		public override string ToString() { return ErrorCode + ": " + Message; }
	}
}
