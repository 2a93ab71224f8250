/*
 * Runs the shop screen: spending the in-game currency on a gacha draw or a full energy refill, and
 * buying that currency through the Android in-app purchase manager. Init registers the Android
 * billing callbacks and starts the store. Once billing connects, product details are fetched and
 * copied into the static infoProductItem table, which exeClickYurutama needs before it can show
 * prices. Spending goes through a confirm panel whose yes handler asks Client to update the
 * currency, and the success callbacks refresh the status and save. A completed Android purchase is
 * sent to the server and then consumed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnionAssets.FLE;
using JsonFx.Json;
using UnityEngine.UI;

/// <summary>
/// ショップコントローラーのクラス
/// </summary>
public class ShopController : MonoBehaviour
{
	/// <summary>
	/// 商品クラス
	/// </summary>
	private class ProductInfo
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;

		/// <summary>
		/// Store product id, matched against the names of the yurutama_list children.
		/// </summary>
		public string prdID;

		/// <summary>
		/// The cost.
		/// </summary>
		public string cost;
	}

	/// <summary>
	/// Init shows this list and hides yurutama_list, and exeClickYurutama swaps the two, so only
	/// one is visible at a time.
	/// </summary>
	[SerializeField]
	private GameObject content_list;						//	ショップ画面で行ゆるたま消費

	[SerializeField]
	private GameObject yurutama_list;						//	ショップ画面でゆるたま売り出す

	/// <summary>
	/// 送金クラスのデータとキーを保持.
	/// </summary>
	private static Dictionary<int, ProductInfo> infoProductItem;//google __goods読み出し

	/// <summary>
	/// Holds the last iOS product id sent to the server. A second Purchased event for the same id
	/// is ignored until CreateAppPurchaseDataSuccess clears it.
	/// </summary>
	private string purchaseID = string.Empty;

	/// <summary>
	/// ガチャボタンクリックしたとき
	/// </summary>
	public void OnClickGacha()
	{
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		this.exeClickGacha();
	}

	/// <summary>
	/// ボタン回復
	/// </summary>
	public void OnClickFullKaihuku()
	{
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		this.exeClickFullKaihuku();
	}

	/// <summary>
	/// ゆるたま購入画面を開く
	/// </summary>
	public void OnClickYurutama()
	{
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		// The 3-second loading overlay starts before the price check, so it also runs when
		// exeClickYurutama returns early.
		this.StartCoroutine(MainManager.Instance.setNowLoading(3f));
		this.exeClickYurutama();
	}

	public void OnClickBuyYurutama(int cnt)
	{
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		this.exeClickBuyYurutama(cnt);
	}

	/// <summary>
	/// ショップコントローラーの初期化
	/// </summary>
	public void Init()
	{
		this.gameObject.SetActive(true);
		MainManager.Instance.ctrlMenu().titleChange("ゆるショップ");
		this.content_list.SetActive(true);
		this.yurutama_list.SetActive(false);

		// The product table is rebuilt empty on each Init and filled only later by the store
		// callbacks, so there are no prices until retrieval finishes.
		infoProductItem = new Dictionary<int, ProductInfo>();
		this.purchaseID = string.Empty;

		// 購入完了・消費完了アクションの登録
		// Androidはじめ
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_purchased", new DataEventHandlerFunction(onProductBoughtAndroid));
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_consumed", new DataEventHandlerFunction(OnProductConsumed));
		// The setup-finished handler removes itself when it fires and then registers the
		// product-retrieval handler.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_billing_setup_finished", new DataEventHandlerFunction(OnBillingConnected));

		// The key from AndroidNativeSettings is passed to loadStore, which starts the billing
		// connection that ends in OnBillingConnected.
		string key = AndroidNativeSettings.Instance.base64EncodedPublicKey;
		stringExtensions.Log("key:" + AndroidNativeSettings.Instance.base64EncodedPublicKey);

		// googleストアのバインディングとキー
		SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore(key);



		// 初回起動

		if (MainManager.Instance.getPrefsInt("FIRST_POP_SHOP") == 0)
		{
			MessagePanelScript sc = MainManager.Instance.scrMsgP();
			sc.Init(false, false, true);
			sc.txt.text = "必殺ガチャで新しい必殺技を入手しよう！\nガチャにはゆるたまが必要です";
			MainManager.Instance.setPrefsIntOne("FIRST_POP_SHOP");
		}
	}


	/// <summary>
	/// 価格取得のクリック
	/// </summary>
	private void exeClickYurutama()
	{
		//ストアから価格が帰ってこない限りは動かない
		if (!infoProductItem.Any())
		{
			return;
		}

		this.content_list.SetActive(false);
		this.yurutama_list.SetActive(true);

		// Each child of yurutama_list is named after a product id. Children with a known id show
		// its price; the others show "----" and lose their click listeners.
		foreach (Transform t in this.yurutama_list.transform)
		{
			string str = "----";

			if (infoProductItem.Any(pair => pair.Value.prdID == t.name))
			{
				str = infoProductItem.Values.FirstOrDefault(item => item.prdID == t.name).cost;
			}
			else//リストにないものはボタン無効
			{
				t.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
			}

			t.FindChild("egg_button/egg_text_bill").GetComponent<Text>().text = str;
		}
	}


	/// <summary>
	///　ガチャ購入
	/// </summary>
	private void exeClickGacha()
	{
		var scr = MainManager.Instance.scrMsgP();
		
		// Here and in the message below, calculateRealMoney(n) is treated as the balance after
		// adding n. A negative result means too little; for example, a balance of 3 gives -2.
		if (GameData.Instance.calculateRealMoney(-5) < 0)
		{
			scr.Init(false, false, true);
			scr.txt.text = "ゆるたまが不足しています（必要数 " + 5 + "）";
			return;
		}
		else
		{
			scr.Init(true, true, false);
			scr.txt.text = 5 + "個消費します。" +
			"\n 所持：" + GameData.Instance.calculateRealMoney() + "→" + GameData.Instance.calculateRealMoney(-5);
		}
		scr.yes.onClick.AddListener(() =>
		{
			// A positive id from rtnGetHissatsuId_Player(false) is required before anything is
			// spent. Only then are the 5 units charged through the server, under a 30-second
			// loading overlay that exeGacyaSuccess stops.
			if (GameData.Instance.rtnGetHissatsuId_Player(false) > 0)
			{
				this.StartCoroutine(MainManager.Instance.setNowLoading(30f));
				Client.Instance.setRealmoneyUpdate(-5, exeGacyaSuccess, "Gacya");
			}
			else
			{
				var s = MainManager.Instance.scrMsgP();
				s.Init(false, false, true);
				s.txt.text = "排出可能なものがありません";
			}
		});

	}

	/// <summary>
	/// ガチャTOP画面へ
	/// </summary>
	/// <param name="responsse">Responsse.</param>
	private void exeGacyaSuccess(IDictionary responsse)
	{
		// On an OK status the gacha prefab is created and given the move from GetPlayerHissatsu.
		// The loading overlay is stopped after 2 seconds in either case.
		if ((string)responsse["status"] == "OK")
		{
			GameObject prefab = Instantiate(Resources.Load("Prefabs/Camera2DGacya")) as GameObject;
			prefab.GetComponent<GacyaMainScript>().Init();
			MainManager.Instance.resetUserStatus();

			prefab.GetComponent<GacyaMainScript>().keepHissatsuName(GameData.Instance.GetPlayerHissatsu());
		}
		else
		{
			Debug.Log("gacyaError");
		}

		this.StartCoroutine(MainManager.Instance.stopNowLoading(2f));
	}

	/// <summary>
	/// 体力回復クリックしたとき.
	/// </summary>
	private void exeClickFullKaihuku()
	{
		// Energy already equal to the maximum for the current level needs no refill. Otherwise the
		// cost is 1, with the same after-payment check that the gacha uses.
		var scr = MainManager.Instance.scrMsgP();

		// 疲労値がmaxならキャンセルする
		if (GameData.Instance.level[GameData.Instance.playerLevel].energy == GameData.Instance.playerEnergy)
		{
			scr.Init(false, false, true);
			scr.txt.text = "体力回復の必要はありません";
			return;
		}
		else if (GameData.Instance.calculateRealMoney(-1) < 0)
		{
			scr.Init(false, false, true);
			scr.txt.text = "ゆるたまが不足しています（必要数 " + 1 + "）";
			return;
		}
		else
		{
			scr.Init(true, true, false);
			scr.txt.text = "ゆるたま"+ 1 + "個を使用して\n体力を回復しますか？" +
			"\n 所持：" + GameData.Instance.calculateRealMoney() + "→" + GameData.Instance.calculateRealMoney(-1);
		}


		scr.yes.onClick.AddListener(() =>
		{
			// Menu updates stay off until exeFullKaihukuSuccess turns them back on, which it does
			// whatever the status.
			MainManager.Instance.ctrlMenu().switchUpdate(false);
			Client.Instance.setRealmoneyUpdate(-1, exeFullKaihukuSuccess, "Kaihuku");
		});
	}

	/// <summary>
	/// 体力を全回復
	/// </summary>
	/// <param name="responsse">Responsse.</param>
	private void exeFullKaihukuSuccess(IDictionary responsse)
	{
		if ((string)responsse["status"] == "OK")
		{
			GameData.Instance.updateEnergyFullKaihuku();
			MainManager.Instance.resetUserStatus();
			GameData.Instance.WriteSaveData();
		}
		MainManager.Instance.ctrlMenu().switchUpdate(true);
	}

	/// <summary>
	/// ゆるたま購入
	/// </summary>
	/// <param name="cnt">Count.</param>
	public void exeClickBuyYurutama(int cnt)
	{
		// The product id is built as item_yurutama_ plus the count, so cnt 10 buys
		// item_yurutama_10 and must match a SKU listed in yurutama_list.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase("item_yurutama_" + cnt);
	}

	#region Android 起動と送金機能

	/// <summary>
	/// 実行したら最初に実装されるコード、タイトルのinitとかいた感じ@Callback ストアセット
	/// </summary>
	/// <param name="e">E.</param>
	private static void OnBillingConnected(CEvent e)
	{
		// On success the product details are requested, and OnRetriveProductsFinised is registered
		// right after the request; on failure only a log line is written.
		BillingResult result = e.data as BillingResult;
		SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_billing_setup_finished", new DataEventHandlerFunction(OnBillingConnected));

		// 正常ならリストを取得する
		if (result.isSuccess)
		{
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();//googleから現在のプロダクトリストを取得する
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_retrieve_produc_finished", new DataEventHandlerFunction(OnRetriveProductsFinised));//プロダクトリスト終了後に
		}
		else
		{
			stringExtensions.Log("GoogleStoreError");
		}
	}

	/// <summary>
	/// @Callback プロダクトリスト登録（resourcesにあるプロダクトDのリスト登録）
	/// </summary>
	/// <param name="e">E.</param>
	private static void OnRetriveProductsFinised(CEvent e)
	{
		BillingResult result = e.data as BillingResult;
		SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_retrieve_produc_finished", new DataEventHandlerFunction(OnRetriveProductsFinised));
		if (result.isSuccess)
		{
			//val = 入手したリストを格納できるSKU型などのゆうたま名リスト 、 googleリストお取寄せに必要なkeyだからプロダクトからならInventory.product Resourcesにあるmanagerに格納したものを見に行く
			foreach (GoogleProductTemplate val in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products)
			{
				// Each id is the table's count plus one, so keys run 1, 2, 3 and so on in
				// inventory order; only Init clears the table.
				int id = infoProductItem.Count + 1;
				infoProductItem.Add(id, new ProductInfo()
				{
					id = id,
					prdID = val.SKU,
					cost = val.price,
				});
			}
		}
		else
		{
			stringExtensions.Log("Google_ProductList_non_Error");
		}
	}

	/// <summary>
	/// @Callback Android_購入リクエスト
	/// </summary>
	/// <param name="e">E.</param>
	public void onProductBoughtAndroid(CEvent e)
	{
		BillingResult result = (BillingResult)e.data;
		if (result.isSuccess)
		{
			/*******************************************/
			/*  購入完了                                */
			/*******************************************/
			// 購入データ付きでサーバに送って、ゆるたま付与
			Client.Instance.CreateGooglePurchaseData(result, CreateGooglePurchaseDataSuccess);

			// Consume is called right after the purchase data is sent, without waiting for
			// CreateGooglePurchaseDataSuccess.
			SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(result.purchase.SKU);
		}
	}

	/// <summary>
	/// 購入したゆるたまをクライアントに登録したとき
	/// </summary>
	/// <param name="response">Response.</param>
	private void CreateGooglePurchaseDataSuccess(IDictionary response)
	{
		if ((string)response["status"] == "OK")
		{
			// On OK the user status is refreshed and the save data written; any other status is
			// only logged.
			MainManager.Instance.resetUserStatus();
			GameData.Instance.WriteSaveData();
		}
		else
		{
			stringExtensions.Log("shop_ctrl: [CreateGooglePurchaseDataSuccess] NGNGNGNGN!!!");
		}
	}

	/// <summary>
	/// 商品消費完了
	/// </summary>
	/// <param name="e">E.</param>
	private static void OnProductConsumed(CEvent e)
	{
		BillingResult result = (BillingResult)e.data;
		if (result.isSuccess)
		{
		}
	}
	#endregion


	/// <summary>
	/// 最初に実装される処理@Callback プロダクトリスト登録
	/// </summary>
	/// <param name="result">Result.</param>
	static void OnStoreKitInitComplete(ISN_Result result)
	{
		// The handler unsubscribes itself first, then fills infoProductItem from the iOS product
		// list, numbering ids as the Android path does.
		IOSInAppPurchaseManager.instance.OnStoreKitInitComplete -= OnStoreKitInitComplete;
		if (result.IsSucceeded)
		{
			foreach (IOSProductTemplate tpl in IOSInAppPurchaseManager.instance.products)
			{
				int id = infoProductItem.Count + 1;
				infoProductItem.Add(id, new ProductInfo()
				{
					id = id,
					prdID = tpl.id,
					cost = tpl.localizedPrice,
				});
			}
		}
		else
		{
			stringExtensions.Log("**** Apple_nonList....");
		}
	}

	/// <summary>
	/// 購入したゆるたまを処理
	/// </summary>
	/// <param name="responce">Responce.</param>
	private void OnTransactionComplete(IOSStoreKitResponse responce)
	{
		stringExtensions.Log("OnTransactionComplete: " + responce.productIdentifier);
		stringExtensions.Log("OnTransactionComplete: state: " + responce.state);
		switch (responce.state)
		{
		case InAppPurchaseState.Purchased:
			if (this.purchaseID == responce.productIdentifier)
			{
				//2回ここに来ちゃうことがある。つけた
				return;
			}
			// Set before the receipt is sent, so a repeated event that arrives during the request
			// is dropped.
			this.purchaseID = responce.productIdentifier;
			Client.Instance.CreateApplePurchaseData(responce.productIdentifier, responce.receipt, CreateAppPurchaseDataSuccess);
			break;

		// Restored, deferred and failed states are only logged.
		case InAppPurchaseState.Restored:
			stringExtensions.Log("nothing-->");
			break;

		case InAppPurchaseState.Deferred:
			stringExtensions.Log("nothing-->");
			break;

		case InAppPurchaseState.Failed:
			stringExtensions.Log("nothing-->");
			break;
		}
	}

	/// <summary>
	/// 購入したゆるたまをクライアントに登録
	/// </summary>
	/// <param name="response">Response.</param>
	private void CreateAppPurchaseDataSuccess(IDictionary response)
	{
		if ((string)response["status"] == "OK")
		{
		}
		else
		{
			Debug.Log("shop_ctrl: [CreateAppPurchaseDataSuccess] NGNGNGNGN!!!");
		}
		// The status is refreshed and purchaseID cleared whatever the result, so the same product
		// can be bought again.
		MainManager.Instance.resetUserStatus();
		this.purchaseID = string.Empty;
	}

}
