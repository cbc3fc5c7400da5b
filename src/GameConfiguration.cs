/*
 * Holds all the gameplay settings stores and fills them from one JSON document. LoadConfiguration
 * reads that document from a DES-encrypted, zlib-compressed file in the settings folder, and uses
 * the bundled resource's text when that file can't be read. Two paths refresh the stored file.
 * UpdateFromUnityResources copies the bundled resource when its version number beats the stored
 * one. The UpdateFromPlayerIO coroutine downloads a newer version and file from game file storage,
 * so either update should run before LoadConfiguration. Version files hold a plain integer, and
 * IsVersionSupported lets each store drop entries outside the running app's version range.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using SimpleJSON;
using System;
using Ionic.Zlib;
using System.Collections;
using PlayerIOClient;

public class GameConfiguration
{
	/// <summary>
	/// Each store starts empty in the constructor and is filled by LoadConfiguration from its own
	/// key of the configuration JSON.
	/// </summary>
	private EquipmentStore equipments;
	private MacGuffinStore macGuffins;
	private MonsterStore monsters;
	private LevelStore levels;
	private Prices prices;
	private Services services;
	private ConsumableSettings consumableSettings;
	private CombatRules combatRules;
	private DropStore drops;

	public GameConfiguration()
	{
		this.equipments = new EquipmentStore();
		this.macGuffins = new MacGuffinStore();
		this.monsters = new MonsterStore();
		this.levels = new LevelStore();
		this.prices = new Prices();
		this.services = new Services();
		this.consumableSettings = new ConsumableSettings();
		this.combatRules = new CombatRules();
		this.drops = new DropStore();
	}

	public EquipmentStore Equipments
	{
		get { return this.equipments; }
	}
	public MacGuffinStore MacGuffins
	{
		get { return this.macGuffins; }
	}
	public MonsterStore Monsters
	{
		get { return this.monsters; }
	}
	public LevelStore Levels
	{
		get { return this.levels; }
	}
	public Prices Prices
	{
		get { return this.prices; }
	}
	public Services Services
	{
		get { return this.services; }
	}
	public ConsumableSettings ConsumableSettings
	{
		get { return this.consumableSettings; }
	}
	public CombatRules CombatRules
	{
		get { return this.combatRules; }
	}
	public DropStore Drops
	{
		get { return this.drops; }
	}

	public string SettingsPath
	{
		get
		{
			// On iPhone the files live in the native application support folder rather than
			// Unity's persistent data path; both active file paths combine this folder with the
			// file names.
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return NativePathsBinding.GetApplicationSupportPath();
			}
			return Application.persistentDataPath;
		}
	}

	/// <summary>
	/// Highest configuration version known to be installed, or -1 when no version could be read;
	/// only the update methods set it, not LoadConfiguration.
	/// </summary>
	public int Version { get; protected set; }

	public static readonly string ConfigurationFilename = "configuration";
	public static readonly string ConfigurationVersionFilename = "configuration_version";

	public static readonly string CryptoKey = "CHANGEME";

	/// <summary>
	/// A null node is accepted. Otherwise each bound is enforced only when SetFromString accepts
	/// its text, so a missing or unparsable bound leaves that side open. Both bounds are inclusive:
	/// an app older than app_min_version or newer than app_max_version is rejected.
	/// </summary>
	public static bool IsVersionSupported( JSONNode dataNode )
	{
		if(dataNode == null)
		{
			return true;
		}
		string versionString = null;
		VersionNumber versionToCheck = new VersionNumber();
		versionString = dataNode["app_min_version"].Value;
		if(versionToCheck.SetFromString( versionString ) == true)
		{
			if(MainEngine.AppVersion < versionToCheck)
			{
				return false;
			}
		}
		versionString = dataNode["app_max_version"].Value;
		if(versionToCheck.SetFromString( versionString ) == true)
		{
			if(MainEngine.AppVersion > versionToCheck)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The stores are not cleared first, so an exception partway through leaves the earlier stores
	/// filled while the method returns false.
	/// </summary>
	public bool LoadConfiguration()
	{
		string settingsString = ReadEncryptedContent( ActiveConfigurationFilePath );
		if(settingsString == null)
		{
			Debug.LogWarning( "Failed to read latest game configuration" );
			TextAsset resourceAsset = Resources.Load( ConfigurationFilename ) as TextAsset;
			if(resourceAsset == null)
			{
				Debug.LogError( "Failed to read fallback configuration." );
				return false;
			}
			settingsString = resourceAsset.text;
		}

		try
		{
			JSONNode jsonNode = JSON.Parse( settingsString );
			equipments.Load( jsonNode[EquipmentStore.ConfigurationKey] );
			macGuffins.Load( jsonNode[MacGuffinStore.ConfigurationKey] );
			monsters.Load( jsonNode[MonsterStore.ConfigurationKey] );
			levels.Load( jsonNode[LevelStore.ConfigurationKey] );
			// global:: names the type, not the same-named property of this class.
			prices.Load( jsonNode[global::Prices.ConfigurationKey] );
			services.Load( jsonNode[global::Services.ConfigurationKey] );
			consumableSettings.Load( jsonNode[global::ConsumableSettings.ConfigurationKey] );
			combatRules.Load( jsonNode[global::CombatRules.ConfigurationKey] );
			drops.Load( jsonNode[DropStore.ConfigurationKey] );
		}
		catch(Exception ex)
		{
			Debug.LogError( "Parsing error while reading game configuration! " + ex.ToString() );
			return false;
		}

		return true;
	}

	/// <summary>
	/// Version becomes the larger of the two numbers even if the copy fails. Example: bundled 7
	/// with no stored file (-1) copies both resources and sets Version to 7. The version file is
	/// copied only after the content copy succeeds, so a failed write keeps the old version and the
	/// next call retries.
	/// </summary>
	public void UpdateFromUnityResources()
	{
		int resourceVersion = ReadUnityResourceConfigurationVersion();
		int activeVersion = ReadActiveConfigurationVersion();
		this.Version = Mathf.Max( resourceVersion, activeVersion );
		if(resourceVersion > activeVersion)
		{
			Debug.Log( "New bundled configuration detected" );
			if(CopyResourceToPath( ConfigurationFilename, ActiveConfigurationFilePath ))
			{
				CopyResourceToPath( ConfigurationVersionFilename, ActiveConfigurationVersionFilePath );
			}
		}
	}

	public IEnumerator UpdateFromPlayerIO( GameFS gameFS )
	{
		// The folder is the root, /android/ on Android, or /dev/ in dev mode; dev mode overrides
		// the platform choice.
		string serverVersionURL = gameFS.GetUrl( "/" + ConfigurationVersionFilename + ".bytes" );
		if(Application.platform == RuntimePlatform.Android)
		{
			serverVersionURL = gameFS.GetUrl( "/android/" + ConfigurationVersionFilename + ".bytes" );
		}
		if(MainEngine.IsDevModeEnabled == true)
		{
			serverVersionURL = gameFS.GetUrl( "/dev/" + ConfigurationVersionFilename + ".bytes" );
		}

		WWW versionDownload = new WWW( serverVersionURL );
		yield return versionDownload;

		// Failing before the version parses ends the coroutine with Version untouched.
		if(versionDownload.error != null)
		{
			Debug.LogWarning( "Failed to check for updates. " + versionDownload.error );
			yield break;
		}

		int serverVersion = -1;
		if(!int.TryParse( versionDownload.text, out serverVersion ))
		{
			Debug.LogWarning( "Failed to check for updates. Invalid version" );
			yield break;
		}

		int activeVersion = ReadActiveConfigurationVersion();
		Debug.Log( "Server version: " + serverVersion );
		Debug.Log( "Active version: " + activeVersion );
		// From here a failed content download leaves Version at the stored value.
		this.Version = activeVersion;
		if(serverVersion > activeVersion)
		{
			Debug.Log( "New server configuration detected" );
			string serverURL = gameFS.GetUrl( "/" + ConfigurationFilename + ".bytes" );
			if(Application.platform == RuntimePlatform.Android)
			{
				serverURL = gameFS.GetUrl( "/android/" + ConfigurationFilename + ".bytes" );
			}
			if(MainEngine.IsDevModeEnabled == true)
			{
				serverURL = gameFS.GetUrl( "/dev/" + ConfigurationFilename + ".bytes" );
			}

			WWW configDownload = new WWW( serverURL );
			yield return configDownload;

			if(configDownload.error != null)
			{
				Debug.LogWarning( "Unable to download new configuration. " + configDownload.error );
				yield break;
			}

			// Content is written before the version file, and the downloaded version bytes are
			// stored unchanged; Version moves to the server number only when both writes succeed.
			if(CopyContentToPath( configDownload.bytes, ActiveConfigurationFilePath )
				&& CopyContentToPath( versionDownload.bytes, ActiveConfigurationVersionFilePath ))
			{
				this.Version = serverVersion;
			}
		}
		else
		{
			Debug.Log( "No online updates detected" );
		}
		yield return null;
	}

	protected string ActiveConfigurationVersionFilePath
	{
		get
		{
			return Path.Combine( SettingsPath, ConfigurationVersionFilename );
		}
	}

	protected string ActiveConfigurationFilePath
	{
		get
		{
			return Path.Combine( SettingsPath, ConfigurationFilename );
		}
	}

	/// <summary>
	/// Decrypts with DES, using the ASCII bytes of CryptoKey as both key and IV, then inflates with
	/// zlib. It reads one length-prefixed UTF-8 string, as BinaryReader.ReadString expects. DES
	/// takes an 8-byte key, so CryptoKey must be eight ASCII characters. Any failure, including a
	/// missing file, is logged and returns null, which LoadConfiguration treats as a reason to use
	/// the bundled resource.
	/// </summary>
	protected string ReadEncryptedContent( string filename )
	{
		FileStream fileStream = null;
		try
		{
			var desCrypto = new DESCryptoServiceProvider();
			desCrypto.Key = Encoding.ASCII.GetBytes( CryptoKey );
			desCrypto.IV = Encoding.ASCII.GetBytes( CryptoKey );

			var decryptor = desCrypto.CreateDecryptor();
			fileStream = new FileStream( filename, FileMode.Open, FileAccess.Read );
			var cryptStream = new CryptoStream( fileStream, decryptor, CryptoStreamMode.Read );
			var zlibStream = new ZlibStream( cryptStream, Ionic.Zlib.CompressionMode.Decompress );
			var binaryReader = new BinaryReader( zlibStream, Encoding.UTF8 );

			var data = binaryReader.ReadString();
			// Closing the reader closes the chained streams down to the file.
			binaryReader.Close();
			return data;
		}
		catch(Exception ex)
		{
			// Only the file stream needs closing here to release the file handle.
			if(fileStream != null)
			{
				fileStream.Close();
			}
			Debug.Log( "Error decrypting configuration " + ex.ToString() );
			return null;
		}
	}

	/// <summary>
	/// Returns the whole file as UTF-8 text, or null on any error, such as the file not existing
	/// yet.
	/// </summary>
	protected string ReadFileContent( string filename )
	{
		try
		{
			var reader = new StreamReader( filename, Encoding.UTF8 );
			var data = reader.ReadToEnd();
			reader.Close();
			return data;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// -1 means no usable stored version, so any real version of 0 or more compares as newer.
	/// </summary>
	protected int ReadActiveConfigurationVersion()
	{
		string versionString = ReadFileContent( ActiveConfigurationVersionFilePath );
		if(versionString == null)
		{
			return -1;
		}

		int versionNumber;
		if(!int.TryParse( versionString, out versionNumber ))
		{
			return -1;
		}
		return versionNumber;
	}

	/// <summary>
	/// Uses the same -1 convention: a missing asset throws on .text, and non-numeric text throws in
	/// int.Parse; both exceptions are swallowed.
	/// </summary>
	protected static int ReadUnityResourceConfigurationVersion()
	{
		int result = -1;
		try
		{
			var versionAsset = Resources.Load( ConfigurationVersionFilename ) as TextAsset;
			result = int.Parse( versionAsset.text );
		}
		catch
		{

		}
		return result;
	}

	/// <summary>
	/// FileMode.Create creates or truncates the target, so the resource bytes replace the stored
	/// file completely; returns false if the resource is missing or the write throws.
	/// </summary>
	protected bool CopyResourceToPath( string resourceName, string filePath )
	{
		TextAsset resourceAsset = Resources.Load( resourceName ) as TextAsset;
		if(resourceAsset == null)
		{
			Debug.LogError( "Missing text asset " + resourceName );
			return false;
		}

		try
		{
			byte[] bytes = resourceAsset.bytes;
			using(FileStream fileStream = new FileStream( filePath, FileMode.Create, FileAccess.Write ))
			{
				fileStream.Write( bytes, 0, bytes.Length );
			}

			return true;
		}
		catch
		{
			Debug.Log( "Failed to write configuration file to " + filePath );
			return false;
		}
	}

	/// <summary>
	/// Same replace-or-create write as CopyResourceToPath, but for bytes already in memory.
	/// </summary>
	protected bool CopyContentToPath( byte[] content, string filePath )
	{
		try
		{
			using(FileStream fileStream = new FileStream( filePath, FileMode.Create, FileAccess.Write ))
			{
				fileStream.Write( content, 0, content.Length );
			}
			return true;
		}
		catch
		{
			Debug.Log( "Failed to write configuration file to " + filePath );
			return false;
		}
	}
}
