// Balls, shop, store, bonus and promotions through the game's own states and connections, and
// the money and product rules they rest on.
using System.Collections.Generic;
using System.Reflection;
using ObvoVan;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MoneyTests
{
	/// <summary>
	/// Read through GameHarness.Main on every access, so once the second harness in the promotion
	/// test starts, it returns that run's player, which can still be null until it connects.
	/// </summary>
	static Player Player { get { return GameHarness.Main.Player; } }

	/// <summary>Runs the body on Android, the platform whose store the game sets up.</summary>
	internal static void OnAndroid(System.Action body)
	{
		// The real platform is saved first and put back in finally, so an assertion failing inside
		// body still leaves later tests on their own platform.
		RuntimePlatform platform = Application.platform;
		Application.platform = RuntimePlatform.Android;
		try { body(); }
		finally { Application.platform = platform; }
	}

	/// <summary>The part of the Home screen the daily gift uses: its gift button and the coins it shows, under an inactive root (nothing is drawn).</summary>
	static HomeUIController HomeScreenWithGift()
	{
		GameObject screen = new GameObject("Home screen");
		screen.SetActive(false);
		HomeUIController home = screen.AddComponent<HomeUIController>();
		home.BtnHomeDisplayers = new System.Collections.Generic.List<BtnHomeDisplayer>();
		home.BtnGift = Child(screen, "Gift").AddComponent<DailyGiftDisplayer>();
		home.BtnGift.FxGO = Child(screen, "Gift effect");
		// The coins displayer is hung on the gift button and also kept in a local so its fading
		// component, coin and diamond containers and their texts can be wired below.
		DailyCoinsDisplayer coins = home.BtnGift.DailyCoinsDisplayer = Child(screen, "Gift coins").AddComponent<DailyCoinsDisplayer>();
		coins.FadingComponent = coins.gameObject.AddComponent<FadingComponent>();
		coins.PrimaryMoneyContainer = Child(screen, "Coins");
		coins.SecondaryMoneyContainer = Child(screen, "Diamonds");
		// Each Text sits on its container's own GameObject, so an amount and its container are one
		// object.
		coins.TxtPrimaryMoney = coins.PrimaryMoneyContainer.AddComponent<Text>();
		coins.TxtSecondaryMoney = coins.SecondaryMoneyContainer.AddComponent<Text>();
		return home;
	}

	/// <summary>
	/// Creates a named GameObject under the parent; under the inactive screen root it is inactive
	/// in the hierarchy too.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	/// <summary>
	/// Prefixes the name with "InGameProduct.", the form of key that HasPurchasedInGameItem and
	/// CurrBallGraphicsKey are checked against; the skin test expects the ball's Graphics to be the
	/// very instance this lookup returns.
	/// </summary>
	static InGameProduct Product(string name) { return Gem.LocalDB.Get<InGameProduct>("InGameProduct." + name); }

	/// <summary>
	/// The account starts at 500 coins; UpgradePower105 costs 200 here, leaving 300 and raising
	/// MaxPowerPCI to 1050. UpgradePower110 is then out of reach: the shop is told PRIMARY and 400,
	/// which is not the 100 shortfall, and neither the client nor the server account loses a coin.
	/// </summary>
	[Fact]
	public void BuyingAnUpgradeTakesItsPriceThenTooLittleMoneyGoesToTheShopWithThePriceNeeded()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			StateBalls balls = Gem.FSM.GetState<StateBalls>();
			Assert.Equal(500, Player.MoneyPrimary);

			StateHooks.Call(balls, "_onTryBuyInGameProduct", Product("UpgradePower105"));
			// The buy is answered by the server, so frames run until the item shows as owned
			// before the money is checked.
			Assert.True(game.RunUntil(() => Player.HasPurchasedInGameItem("InGameProduct.UpgradePower105")));
			Assert.Equal(300, Player.MoneyPrimary);
			Assert.Equal(1050, Player.PlayerBall.MaxPowerPCI);

			StateHooks.Call(balls, "_onTryBuyInGameProduct", Product("UpgradePower110"));
			StateShop shop = Gem.FSM.GetState<StateShop>();
			Assert.Equal(MoneyType.PRIMARY, shop.MoneyTypeNeed);
			Assert.Equal(400, shop.MoneyNeed);
			// The shop state is filled in at once, while the scene change only completes over
			// later frames.
			Assert.True(game.RunUntil(() => Gem.Scene.CurrSceneName == "Shop"));
			Assert.Equal(300, Player.MoneyPrimary);
			Assert.Equal(300, game.Server.FindAccount(Player.Key).MoneyPrimary);
		}
	}

	/// <summary>
	/// Buying a skin equips it: after SkinGreen then SkinGold, the gold one is current. Selecting
	/// the owned green one changes the key, points Graphics at the database product and is stored
	/// as the server account's BallKey.
	/// </summary>
	[Fact]
	public void EquippingAnOwnedSkinMakesItTheBallsGraphics()
	{
		using (GameHarness game = new GameHarness())
		{
			game.LoginToHome();
			StateBalls balls = Gem.FSM.GetState<StateBalls>();
			StateHooks.Call(balls, "_onTryBuyInGameProduct", Product("SkinGreen"));
			Assert.True(game.RunUntil(() => Player.HasPurchasedInGameItem("InGameProduct.SkinGreen")));
			StateHooks.Call(balls, "_onTryBuyInGameProduct", Product("SkinGold"));
			Assert.True(game.RunUntil(() => Player.HasPurchasedInGameItem("InGameProduct.SkinGold")));
			Assert.Equal("InGameProduct.SkinGold", Player.PlayerBall.CurrBallGraphicsKey);

			StateHooks.Call(balls, "_onSelectBallSkin", Product("SkinGreen"));
			Assert.True(game.RunUntil(() => Player.PlayerBall.CurrBallGraphicsKey == "InGameProduct.SkinGreen"));
			Assert.Same(Product("SkinGreen"), Player.PlayerBall.Graphics);
			Assert.Equal("InGameProduct.SkinGreen", game.Server.FindAccount(Player.Key).BallKey);

			// The ball the account starts with is owned: the player can go back to it.
			StateHooks.Call(balls, "_onSelectBallSkin", Product("DefaultBallGraphics"));
			Assert.True(game.RunUntil(() => Player.PlayerBall.CurrBallGraphicsKey == "InGameProduct.DefaultBallGraphics"));
		}
	}

	/// <summary>
	/// The first buy is not paid, so the store reports one failure and leaves the purchase process;
	/// five more frames give any late verification a chance to show, and nothing is credited. Paid,
	/// coins_small is verified and adds 1000 coins, 500 to 1500, on client and server, with the
	/// failure count still 1.
	/// </summary>
	[Fact]
	public void AStorePurchaseFailsUnpaidThenPaidIsVerifiedAndCreditsTheCoinsOnce()
	{
		OnAndroid(() =>
		{
			using (GameHarness game = new GameHarness())
			{
				game.LoginToHome();
				PurchaseManager store = GameHarness.Main.Purchase;
				Assert.IsType<PurchaseManagerAndroid>(store);
				Assert.True(game.RunUntil(() => store.IsInited));
				int failures = 0;
				store.SignalTransactionFailed += () => failures++;
				StoreProduct verified = null;
				Player.SignalOnVerifiedStorePurchase += product => verified = product;
				// The store's pending-verification list is read directly so the transaction it
				// sends can be captured and replayed.
				List<VerifyPurchaseDTO> toVerify = StateHooks.Field<List<VerifyPurchaseDTO>>(store, "m_purchasesToVerify");
				VerifyPurchaseDTO sent = null;
				// On success the first pending entry is kept; it is the verified transaction put
				// back below.
				store.SignalTransactionSucceeded += () => sent = toVerify[0];

				store.BuyItem("coins_small");
				Assert.True(game.RunUntil(() => failures == 1 && !store.IsInPurchaseProcess));
				game.RunFrames(5);
				Assert.Null(verified);
				Assert.Equal(500, Player.MoneyPrimary);

				AndroidInAppPurchaseManager.PayNextPurchaseForTest();
				store.BuyItem("coins_small");
				Assert.True(game.RunUntil(() => verified != null));
				Assert.Equal("coins_small", verified.ProductID);
				Assert.Equal(1500, Player.MoneyPrimary);
				Assert.Equal(1500, game.Server.FindAccount(Player.Key).MoneyPrimary);
				Assert.Equal(1, failures);

				// The same transaction verified again (the shop blocks input until it is answered): refused, nothing credited.
				StateHooks.Call(Gem.FSM.GetState<StateShop>(), "_onTransactionSucceeded");
				Assert.False(GameHarness.Main.AreRaycastsActive);
				toVerify.Add(sent);
				Assert.True(game.RunUntil(() => GameHarness.Main.AreRaycastsActive));
				Assert.Equal(1500, Player.MoneyPrimary);
				Assert.Equal(1500, game.Server.FindAccount(Player.Key).MoneyPrimary);
			}
		});
	}

	/// <summary>
	/// The starter promotion is set up at login and saved as not yet seen. Claiming the daily gift
	/// adds 200 coins, 500 to 700, and leaves 6 diamonds; buying the promotion's store product adds
	/// 1000 coins and 5 diamonds, to 1700 and 11, plus the green skin.
	/// </summary>
	[Fact]
	public void TheDailyGiftAddsTheBonusAndThePromotionIsSavedAndItsPackBoughtOnce()
	{
		OnAndroid(() =>
		{
			using (GameHarness game = new GameHarness())
			{
				game.LoginToHome();
				PlayerSave save = PlayerSave.Get();
				NotifyNewPromotionDTO promotion = GameHarness.Main.CatapultPromotion.CommercialPromotion;
				Assert.Equal("Promotion.Starter", promotion.Key);
				Assert.Equal("Promotion.Starter", save.CurrentPromoOfferKey);
				Assert.False(save.HasSeenPromoOffer);

				StateHome home = Gem.FSM.GetState<StateHome>();
				Assert.True(StateHooks.Field<bool>(home, "m_shouldShowBonus"));
				// The gift handler works on a home controller with a gift button; this one is
				// built off screen.
				StateHooks.SetField(home, "m_homeUIController", HomeScreenWithGift());
				StateHooks.Call(home, "_onGetDailyGift");
				// The player leaves the home screen before the reply: End drops its controller.
				StateHooks.SetField(home, "m_homeUIController", null);
				// NumGetDailyBonus reaching 1 marks that the reply was handled; the show-bonus
				// flag is cleared with it.
				Assert.True(game.RunUntil(() => save.NumGetDailyBonus == 1));
				Assert.Equal(700, Player.MoneyPrimary);
				Assert.Equal(6, Player.MoneySecondary);
				Assert.False(StateHooks.Field<bool>(home, "m_shouldShowBonus"));

				Assert.True(game.RunUntil(() => GameHarness.Main.Purchase.IsInited));
				AndroidInAppPurchaseManager.PayNextPurchaseForTest();
				GameHarness.Main.Purchase.BuyItem(promotion.StoreProductID);
				Assert.True(game.RunUntil(() => Player.HasPurchasedPromoItem("Promotion.Starter")));
				Assert.Equal(1700, Player.MoneyPrimary);
				Assert.Equal(11, Player.MoneySecondary);
				Assert.True(Player.HasPurchasedInGameItem("InGameProduct.SkinGreen"));

				// Next run: the bought pack comes back in the player's pack list, so it isn't offered again.
				GameHarness next = new GameHarness(game.Server, game.DataPath);
				next.ConnectWithSavedSession();
				Assert.True(next.RunUntil(() => Player != null && Player.PurchasedPackItems.Count > 0));
				Assert.True(Player.HasPurchasedPromoItem("Promotion.Starter"));
			}
		});
	}

	/// <summary>
	/// Money clamps below zero to 0: 100 minus 150 gives 0. Only real changes signal: setting 100
	/// and dropping to 0 are the two counted, while writing 0 over 0 and -1, clamped to 0, over 0
	/// give none.
	/// </summary>
	[Fact]
	public void PlayerMoneyStopsAtZeroAndSignalsOnlyChangesAndCanAffordReadsThePricesOwnCurrency()
	{
		using (GameHarness game = new GameHarness())
		{
			Player player = new Player();
			int signals = 0;
			player.SignalOnMoneyChange += (amount, type) => signals++;
			player.MoneyPrimary = 100;
			player.MoneyPrimary -= 150;
			Assert.Equal(0, player.MoneyPrimary);
			player.MoneyPrimary = 0;
			player.MoneySecondary = -1;
			Assert.Equal(0, player.MoneySecondary);
			Assert.Equal(2, signals);

			player.MoneyPrimary = 300;
			player.MoneySecondary = 2;
			// An equal balance is enough: 300 coins buy a 300-coin item but 299 do not; 2 diamonds
			// fall short of 3, and an unknown money type 7 is refused even at price 0.
			InGameProduct coins = new InGameProduct { PriceMoneyType = (int)MoneyType.PRIMARY, PriceAmount = 300 };
			InGameProduct diamonds = new InGameProduct { PriceMoneyType = (int)MoneyType.SECONDARY, PriceAmount = 3 };
			InGameProduct unknown = new InGameProduct { PriceMoneyType = 7, PriceAmount = 0 };
			Assert.True(player.CanAffordInGameItem(coins));
			Assert.False(player.CanAffordInGameItem(diamonds));
			Assert.False(player.CanAffordInGameItem(unknown));
			player.MoneyPrimary = 299;
			Assert.False(player.CanAffordInGameItem(coins));

			// The second argument multiplies the fee: with 299 coins, 2 x 100 fits and 3 x 100
			// does not; switched to diamonds, 2 don't cover 100.
			Course course = new Course { EntryFee = 100, EntryFeeType = (int)MoneyType.PRIMARY };
			Assert.True(player.CanAffordCourse(course));
			Assert.True(player.CanAffordCourse(course, 2));
			Assert.False(player.CanAffordCourse(course, 3));
			course.EntryFeeType = (int)MoneyType.SECONDARY;
			Assert.False(player.CanAffordCourse(course));
		}
	}

	/// <summary>
	/// BallUpgradeValue is the number at the end of the key, 0 when there is none. Sort orders by
	/// type first, the power upgrade ahead of the skins, then money type, the diamond-priced gold
	/// skin last, then price, then key, where SkinA comes before skinB at equal price.
	/// </summary>
	[Fact]
	public void ProductsSortByTypeMoneyPriceThenKeyAndUpgradesByTheValueInTheirKey()
	{
		InGameProduct power105 = new InGameProduct { Key = "InGameProduct.UpgradePower105", Type = (int)InGameProductType.BALL_POWER, PriceAmount = 200 };
		InGameProduct power95 = new InGameProduct { Key = "InGameProduct.UpgradePower95", Type = (int)InGameProductType.BALL_POWER, PriceAmount = 400 };
		InGameProduct powerB = new InGameProduct { Key = "InGameProduct.UpgradePowerB", Type = (int)InGameProductType.BALL_POWER };
		InGameProduct powerA = new InGameProduct { Key = "InGameProduct.UpgradePowerA", Type = (int)InGameProductType.BALL_POWER };
		InGameProduct precision85 = new InGameProduct { Key = "InGameProduct.UpgradePrecision85", Type = (int)InGameProductType.BALL_PRECISION };
		InGameProduct skinB = new InGameProduct { Key = "InGameProduct.skinB", Type = (int)InGameProductType.BALL_SKIN, PriceAmount = 300 };
		InGameProduct skinA = new InGameProduct { Key = "InGameProduct.SkinA", Type = (int)InGameProductType.BALL_SKIN, PriceAmount = 300 };
		InGameProduct skinGold = new InGameProduct { Key = "InGameProduct.SkinGold", Type = (int)InGameProductType.BALL_SKIN, PriceMoneyType = (int)MoneyType.SECONDARY, PriceAmount = 3 };

		Assert.Equal(105, power105.BallUpgradeValue);
		Assert.Equal(85, precision85.BallUpgradeValue);
		Assert.Equal(0, skinA.BallUpgradeValue);
		Assert.Equal(0, powerA.BallUpgradeValue);

		System.Collections.Generic.List<InGameProduct> skins = new System.Collections.Generic.List<InGameProduct> { skinGold, skinB, power105, skinA };
		skins.Sort();
		Assert.Equal(new[] { power105, skinA, skinB, skinGold }, skins);
		// CompareTo against something that is not a product returns -1.
		Assert.Equal(-1, skinA.CompareTo("not a product"));

		// StateBalls sorts the upgrades it offers by their value, and by key where there is none.
		StateBalls balls = new StateBalls();
		// _sortByKey orders by upgrade value, so 95 comes before 105 though its key sorts after it
		// as text; with both values 0 it falls back to the keys, A before B.
		Assert.Equal(-1, (int)StateHooks.Call(balls, "_sortByKey", power95, power105));
		Assert.Equal(1, (int)StateHooks.Call(balls, "_sortByKey", power105, power95));
		Assert.Equal(-1, (int)StateHooks.Call(balls, "_sortByKey", powerA, powerB));
		Assert.Equal(1, (int)StateHooks.Call(balls, "_sortByKey", powerB, powerA));
	}
}
