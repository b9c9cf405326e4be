/*
 * Checks the settings screen's saved choices, the rating prompt rules, how the device culture
 * picks language, country and texts, and that tracked events go out over HTTPS. FrenchResources
 * copies the game's Resources into a temp folder with a one-entry French file, switches the
 * culture and clears the language manager's cached instance; AnalyticsListener takes loopback
 * connections on port 443, answers each over TLS with a certificate it makes, and keeps the
 * request lines. Both open before the GameHarness in a using chain, so the harness is disposed
 * first and the files, culture and listener are put back after it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using ObvoVan;
using SmartLocalization;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's Resources plus a French language file of the test's own, in a temp folder, and this machine's culture set
/// to the one given; SmartLocalization's stand-in reads them afresh. Dispose puts back the shipped ones and the culture.
/// </summary>
sealed class FrenchResources : IDisposable
{
	/// <summary>
	/// The only text in the French file; seeing it shows French was chosen.
	/// </summary>
	public const string FRENCH_TITLE = "Encore 5 minutes pour votre bonus du jour";
	/// <summary>
	/// Folder and culture are captured at construction so Dispose can put them back.
	/// </summary>
	readonly string m_folder = Resources.Folder;
	readonly CultureInfo m_culture = CultureInfo.CurrentCulture;

	public FrenchResources(string culture)
	{
		string temp = Directory.CreateTempSubdirectory("resources-").FullName;
		// Only the folder's top-level files are copied, so the game still finds its other
		// resources in the temp folder.
		foreach (string file in Directory.GetFiles(m_folder)) File.Copy(file, Path.Combine(temp, Path.GetFileName(file)));
		// Only en and fr are listed, so a German culture has no language of its own and falls
		// back.
		File.WriteAllText(Path.Combine(temp, "AvailableCultures.txt"), "en\nfr\n");
		File.WriteAllText(Path.Combine(temp, "Language.fr.txt"), "<root><data name=\"" + LocaliseConstants.NOTIFICATION_DAILYBONUS_TITLE + "\"><value>" + FRENCH_TITLE + "</value></data></root>");
		Resources.Folder = temp;
		CultureInfo.CurrentCulture = new CultureInfo(culture);
		// Clearing after the switch makes the next lookup read the new folder and culture.
		ReadAfresh();
	}

	public void Dispose()
	{
		// The temp folder is deleted while Resources.Folder still names it, before the shipped
		// folder is restored.
		Directory.Delete(Resources.Folder, true);
		Resources.Folder = m_folder;
		CultureInfo.CurrentCulture = m_culture;
		ReadAfresh();
	}

	static void ReadAfresh()
	{
		// Sets the manager's private static instance field to null, so it is built again on next
		// use instead of keeping texts read earlier.
		typeof(LanguageManager).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}
}

/// <summary>
/// The analytics host of the code's live API on this machine (the hosts file points its name at 127.0.0.1): HTTPS on
/// port 443 with a certificate for that name made here and trusted by the engine's WWW; it answers 200 to each request
/// and keeps each request line.
/// </summary>
sealed class AnalyticsListener : IDisposable
{
	/// <summary>
	/// Written by the accept thread and read by Find on the test thread; both lock on the list
	/// itself.
	/// </summary>
	public readonly List<string> Requests = new List<string>();
	readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 443);
	readonly X509Certificate2 m_certificate;

	public AnalyticsListener()
	{
		// The host is the part of the production SSL API URL before the first slash, the name the
		// game's requests go to.
		string host = new CatalyticsConstants(AnalyticsMode.PROD, null).APIURLSSL.Split('/')[0];
		using (ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
		{
			// A P-256 key signed with SHA-256; the subject alternative name carries the host
			// because TLS clients match names there.
			CertificateRequest request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256);
			SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
			names.AddDnsName(host);
			request.CertificateExtensions.Add(names.Build());
			// Valid from five minutes back to an hour ahead, so a small clock difference doesn't
			// make it not yet valid; exported to PFX and loaded back so the certificate holds a
			// private key SslStream can use on the server side.
			using (X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.Now.AddMinutes(-5), DateTimeOffset.Now.AddHours(1)))
				m_certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
		}
		// WWW is given only the public certificate, built from its raw bytes.
		WWW.TrustCertificate(X509CertificateLoader.LoadCertificate(m_certificate.RawData));
		m_listener.Start();
		// A background thread does not keep the process running after the tests end.
		new Thread(Accept) { IsBackground = true }.Start();
	}

	/// <summary>The request line of the user's event, or null.</summary>
	public string Find(string uid, string eventType)
	{
		// Requiring & around uid and after eventType pins both values exactly, so an event name
		// that begins another one does not match.
		lock (Requests) return Requests.FirstOrDefault(r => r.Contains("&uid=" + uid + "&eventType=" + eventType + "&"));
	}

	void Accept()
	{
		while (true)
		{
			TcpClient client;
			// AcceptTcpClient throws once Stop is called, which ends the loop.
			try { client = m_listener.AcceptTcpClient(); }
			catch (Exception) { return; }  // stopped
			try
			{
				using (client)
				using (SslStream tls = new SslStream(client.GetStream()))
				{
					tls.AuthenticateAsServer(m_certificate);
					StreamReader reader = new StreamReader(tls);
					// Only the request line is kept; header lines are read up to the blank line
					// and any body is left unread.
					string line = reader.ReadLine();
					while (!string.IsNullOrEmpty(reader.ReadLine())) { }
					// Null means the client closed before sending a line.
					if (line != null) lock (Requests) Requests.Add(line);
					// Content-Length 0 with Connection: close tells the client the reply is
					// complete; the connection closes when the using block ends.
					byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
					tls.Write(answer, 0, answer.Length);
				}
			}
			catch (Exception) { }  // a client that gave up (e.g. refused the certificate)
		}
	}

	public void Dispose()
	{
		m_listener.Stop();
	}
}

public class SettingsTests
{
	/// <summary>
	/// Each check reloads PlayerSave from disk, so it tests what was saved, not only the state in
	/// memory.
	/// </summary>
	[Fact]
	public void SettingsSaveVolumesScheduleTheBonusReminderRefuseChallengesMailSupportAndRateTheApp()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			StateSettings settings = Gem.FSM.GetState<StateSettings>();
			StateHooks.Call(settings, "_onClickMusic", false);
			StateHooks.Call(settings, "_onClickSounds", false);
			PlayerSave saved = Gem.Save.LoadObject<PlayerSave>(PlayerSave.FILE_NAME);
			Assert.Equal(new[] { 0f, 0f }, new[] { Gem.SoundManager.MusicVol, Gem.SoundManager.SFXVol });
			Assert.False(saved.MusicOn || saved.SoundOn);
			// The main menu's MUSIC_OFF button turns music back on.
			StateHooks.Call(GameHarness.Main, "_onMenuBtnClick", MenuBtnType.MUSIC_OFF);
			Assert.True(Gem.Save.LoadObject<PlayerSave>(PlayerSave.FILE_NAME).MusicOn);

			StateHooks.Call(settings, "_onClickNotifications", true);
			// Turning notifications on schedules one pending reminder 48 hours out, 172800
			// seconds, with the localised daily bonus title; turning them off empties the pending
			// list.
			AndroidNotificationBuilder reminder = SA_Singleton<AndroidNotificationManager>.instance.LoadPendingNotifications(false).Single();
			Assert.Equal(48 * 60 * 60, reminder.Time);
			Assert.Equal(Gem.Localise.Get(LocaliseConstants.NOTIFICATION_DAILYBONUS_TITLE), reminder.Title);
			Assert.True(Gem.Save.LoadObject<PlayerSave>(PlayerSave.FILE_NAME).HasAcceptedDailyBonusNotification);
			StateHooks.Call(settings, "_onClickNotifications", false);
			Assert.Empty(SA_Singleton<AndroidNotificationManager>.instance.LoadPendingNotifications(true));
			Assert.False(Gem.Save.LoadObject<PlayerSave>(PlayerSave.FILE_NAME).HasAcceptedDailyBonusNotification);

			Player player = GameHarness.Main.Player;
			StateHooks.Call(settings, "_onClickAcceptChallenge", false);
			// The refusal goes through the server, so frames run until the player's status
			// changes, then the server account is checked.
			Assert.True(game.RunUntil(() => player.InvitationStatus == (int)InvitationUserStatus.REFUSE_ALL));
			Assert.Equal((int)InvitationUserStatus.REFUSE_ALL, game.Server.FindAccount(player.Key).InvitationStatus);

			StateHooks.Call(settings, "_onClickSupport");
			Assert.StartsWith("mailto:support@helpdesk.example?subject=", Application.LastOpenedURL);
			// The player's GolfUID goes into the mail link URL-escaped.
			Assert.Contains(Uri.EscapeDataString("GolfUID: " + player.GolfUID), Application.LastOpenedURL);

			// Reaching the victory threshold makes CheckIfShouldAskForRating show the rate popup;
			// answering RATED saves that rating was asked and, some frames later, opens the
			// popup's url.
			for (int i = 0; i < PlayerSave.NUM_VICTORIES_BEFORE_ASKING_FOR_RATING; i++) PlayerSave.Get().UpdateRatingsVictory();
			GameHarness.Main.CheckIfShouldAskForRating();
			AndroidRateUsPopUp.Last.Answer(AndroidDialogResult.RATED);
			Assert.True(Gem.Save.LoadObject<PlayerSave>(PlayerSave.FILE_NAME).RatingHasBeenAsked);
			Assert.True(game.RunUntil(() => Application.LastOpenedURL == AndroidRateUsPopUp.Last.url));
		}
	}

	/// <summary>
	/// The third victory arms the prompt; a save loaded from disk has the 3 victories but does not
	/// ask, so the victory this session has to be counted in memory. REMIND stops asking until the
	/// next daily bonus; DECLINED stops it for good and victories stop counting. A new version in
	/// InitRatingsIfNecessary resets the asked flags and the count.
	/// </summary>
	[Fact]
	public void RatingIsAskedAfterThreeVictoriesWithOneThisSessionOncePerDailyBonusUntilAnsweredForGood()
	{
		using (GameHarness game = new GameHarness())
		{
			PlayerSave save = PlayerSave.Get();
			Assert.Equal(CatapultConstants.VERSION, save.RatingStartingFromVersion);
			save.UpdateRatingsVictory();
			save.UpdateRatingsVictory();
			Assert.False(save.ShouldAskForRating);
			save.UpdateRatingsVictory();
			Assert.True(save.ShouldAskForRating);
			PlayerSave nextSession = Gem.Save.LoadObject<PlayerSave>(PlayerSave.FILE_NAME);
			Assert.Equal(3, nextSession.RatingNumVictories);
			Assert.False(nextSession.ShouldAskForRating);

			save.SetHasAskedForRating(TrackReviewAppConstants.REMIND);
			Assert.False(save.RatingHasBeenAsked || save.ShouldAskForRating);
			save.SetGotDailyBonus();
			Assert.True(save.ShouldAskForRating);
			save.SetHasAskedForRating(TrackReviewAppConstants.DECLINED);
			save.SetGotDailyBonus();
			save.UpdateRatingsVictory();
			Assert.False(save.ShouldAskForRating);
			Assert.Equal(3, save.RatingNumVictories);

			save.InitRatingsIfNecessary("9.9.9");
			Assert.False(save.RatingHasBeenAsked || save.RatingHasBeenAskedToday);
			Assert.Equal(0, save.RatingNumVictories);
		}
	}

	[Fact]
	public void TheDeviceLocaleSetsLangCountryTheTextsLanguageAndThePlayersDetailsOnTheServer()
	{
		// fr-FR gives lang fr and country FR and the French text; both values reach the server
		// account over later frames, so it is polled.
		using (new FrenchResources("fr-FR"))
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			Assert.Equal("fr", GameHarness.Main.Lang);
			Assert.Equal("FR", GameHarness.Main.Country);
			Assert.Equal(FrenchResources.FRENCH_TITLE, Gem.Localise.Get(LocaliseConstants.NOTIFICATION_DAILYBONUS_TITLE));
			StandInServer.Account account = game.Server.FindAccount(GameHarness.Main.Player.Key);
			Assert.True(game.RunUntil(() => account.Language == "fr"));
			Assert.Equal("FR", account.Country);
		}
	}

	/// <summary>
	/// German is not available, so the English default shows. ChangeLang matches case: fr gives
	/// French, FR does not. An unknown xx falls back to the system culture's language, fr from
	/// fr-CA. Country and Lang are cut to two letters, the country in upper case; null gives US and
	/// en.
	/// </summary>
	[Fact]
	public void UnknownLanguagesFallBackToTheSystemOneThenTheDefaultAndCountryAndLangAreCutToTwoLetters()
	{
		using (new FrenchResources("de-DE"))
		using (GameHarness game = new GameHarness())
		{
			LocaliseManager localise = Gem.Localise;
			string key = LocaliseConstants.NOTIFICATION_DAILYBONUS_TITLE, english = "Wait 5 minutes more to get your daily bonus";
			Assert.Equal(english, localise.Get(key));
			localise.ChangeLang("fr");
			Assert.Equal(FrenchResources.FRENCH_TITLE, localise.Get(key));
			localise.ChangeLang("FR");
			Assert.Equal(english, localise.Get(key));
			CultureInfo.CurrentCulture = new CultureInfo("fr-CA");
			localise.ChangeLang("xx");
			Assert.Equal(FrenchResources.FRENCH_TITLE, localise.Get(key));

			Main main = GameHarness.Main;
			main.Country = "fra";
			Assert.Equal("FR", main.Country);
			main.Country = null;
			Assert.Equal("US", main.Country);
			main.Lang = "zh-CN";
			Assert.Equal("zh", main.Lang);
			main.Lang = null;
			Assert.Equal("en", main.Lang);
		}
	}

	[Fact]
	public void TrackedEventsReachTheAnalyticsHostOverHttpsAndTheClientLogGoesThroughTheLogger()
	{
		// Console.Error is swapped for a synchronized writer so log lines from any thread are
		// captured, and put back in finally.
		TextWriter console = Console.Error;
		StringWriter errors = new StringWriter();
		Console.SetError(TextWriter.Synchronized(errors));
		try
		{
			// On Android, whose load event names the platform before the OS string
			MoneyTests.OnAndroid(() =>
			{
				using (AnalyticsListener analytics = new AnalyticsListener())
				using (GameHarness game = new GameHarness())
				{
					game.LoginToHome();
					string uid = PlayerSave.Get().TrackingUID;
					// Frames run until both the login and the load event have reached the
					// listener.
					Assert.True(game.RunUntil(() => analytics.Find(uid, "golfchall_login") != null && analytics.Find(uid, "cp_load") != null));
					string login = analytics.Find(uid, "golfchall_login");
					Assert.StartsWith("GET /trackEvent?apiKey=PROD_ANALYTICS_API_KEY&uid=" + uid + "&eventType=golfchall_login&", login);
					Assert.Contains("&player_type=guest&cp_delta=", login);
					Assert.Contains("&cp_os_version=android-" + WWW.EscapeURL(SystemInfo.operatingSystem) + "&", analytics.Find(uid, "cp_load"));
					// The logger's error for the Login scene, carrying the player's golf UID and
					// nickname, must appear in the captured error output.
					Assert.Contains("[ERROR] - Gem - No state for scene 'Login' {golfUID: -1, golfNickname: Guest-1,", errors.ToString());
				}
			});
		}
		finally
		{
			Console.SetError(console);
		}
	}
}
