/*
 * Handles every request the game sends to its server. On Start it posts a freshly generated RSA
 * public key, and the reply supplies a session token and an RSA-encrypted AES key. Once that key
 * is installed, each public API method fills a dictionary of fields and hands it to Send. Send
 * adds stored login fields, serializes the dictionary to JSON, AES-encrypts it and posts it
 * together with the token. Replies are decrypted and merged into one dictionary that is passed to
 * the caller's Receiver. The token and key are static and shared by all instances, while the
 * cipher object belongs to the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;
using UniRx;

/// <summary>
/// サーバー通信クラス
/// </summary>
public class Client : SingletonMonoBehaviour<Client>
{

	/// <summary>
	/// サーバー通信用Delegate
	/// Json文字列からMiniJSONで作成した辞書をCallback(aCallback)で使用する
	/// </summary>
	/// <param name="response">array of Dictionary</param>
	public delegate void Receiver(IDictionary response);

	#region privateメソッド
	/// <summary>
	/// 非SingleTon用コンストラクタ
	/// </summary>
	public Client(){}

	/// <summary>
	/// 初期化
	/// Singleton化関連の処理をします
	/// </summary>
	void Awake()
	{
		// Any instance other than the registered singleton removes itself; Destroy(this) removes
		// only this component and leaves its GameObject in place.
		if (this != SingletonMonoBehaviour<Client>.Instance)
		{
			Destroy(this);
		}
	}

	/// <summary>
	/// Stateの初期設定をします
	/// </summary>
	void Start ()
	{
		// The state changes in only four places: here, in SuccessHandShake, in ErrorHandShake and
		// in HandShake's catch block.
		this.state = ServerState.Start;
		//作成したRSA公開鍵をサーバーに伝える
		//HandShake
		var data = new Dictionary<string, string>();
		var handShakeUrl = apiUrl+loginPath;
		// The handshake is asynchronous, so Start returns before the key exists. API methods must
		// wait until IsReady() reports ServerState.Success, because Send encrypts with rm, which
		// only SuccessHandShake creates.
		HandShake(handShakeUrl, data);
	}
	#endregion

	/// <summary>
	/// サーバーとの接続状態を取得します
	/// </summary>
	/// <returns>接続状態</returns>
	public ServerState IsReady()
	{
		return this.state;
	}

	#region privateメンバ
	/// <summary>
	/// サーバーとの接続状態
	/// </summary>
	private ServerState state;
	/// <summary>
	/// トークン
	/// サーバーとの接続を確立すると取得できます
	/// このトークンを前提にサーバーとやり取りをします
	/// </summary>
	private static string token;
	/// <summary>
	/// 暗号化に使用する共通鍵です
	/// サーバーとの接続を確立すると取得できます
	/// </summary>
	private static byte[] key;
	/// <summary>
	/// 暗号化用の構造体
	/// </summary>
	private RijndaelManaged rm;
	#endregion
	
	#region 接続情報静的メンバ
	/// <summary>
	/// API呼び出し時のアドレス
	/// </summary>
	private static string apiUrl = "http://www.game-server.example/app/";
	
	/// <summary>
	/// 接続時のパス
	/// </summary>
	private static string loginPath = "login/handshake";		
	#endregion
	
	#region API
	/// <summary>
	/// アカウント生成のパス
	/// </summary>
	static private string createAccountPath = "account/create";

	/// <summary>
	/// ゆるおみやげ情報取得のパス
	/// </summary>
	static private string checkInformationPath = "account/checkInformation";

	/// <summary>
	/// ゆるおみやげ取得のパス
	/// </summary>
	static private string checkPresentPath = "account/checkPresent";

	/// <summary>
	/// ゆるポイント残量取得提供
	/// </summary>
	static private string getUserInfoPath = "account/getUserInfo";

	/// <summary>
	/// ゆるポイント更新提供
	/// </summary>
	static private string setRealmoneyUpdatePath = "account/setRealmoneyUpdate";

	/// <summary>
	/// Apple購入データ作成のパス
	/// </summary>
	static private string createProductApplePath = "account/createAppPurchaseData";

	/// <summary>
	/// Google購入データ作成のパス
	/// </summary>
	static private string createProductGooglePath = "account/createGooglePurchaseData";

	// AES+256
	/// <summary>
	/// Initialization Vector IV
	/// </summary>
	static private string iv = "ZXNxdWFkcmFlc3F1YWRyYQ==";
	#endregion

	// DER identifier (ASN.1)
	// 2 INTEGER
	private const byte INTEGER = 0x02;

	// 48 SEQUENCE
	private const byte SEQUENCE = 0x30;

	// 3 BIT STRING
	private const byte BIT_STRING = 0x03;

	// 4 OCTET STRING
	private const byte OCTET_STRING = 0x04;

	// rsaEncryption {iso(1) member-body(2) us(840) rsadsi(113549) pkcs(1) pkcs-1(1) 1 }
	//{ 30 0d 06 09 2a 86 48 86 f7 0d 01 01 01 05 00 }
	private static byte[] RSA_OID = { SEQUENCE, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };


	#region 認証関連API
	/// <summary>
	/// アカウント情報新規生成
	/// </summary>
	/// <param name="user_name">アカウント名</param>
	/// <param name="receiver">戻り値を受け取るコールバックメソッド</param>
	/// <returns>成功：True 失敗：False</returns>
	public bool CreateAccount( string user_name, Receiver receiver)
	{
		var randomBytes = new byte[16];
		new RNGCryptoServiceProvider().GetBytes(randomBytes);
		var hashSource = System.Text.Encoding.UTF8.GetBytes(	SystemInfo.deviceUniqueIdentifier + ToHexString(randomBytes) );
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] returnValue = md5.ComputeHash(hashSource);
		string ret = string.Empty;
		// MD5 gives 16 bytes, and each byte is written as two hex digits. For example, 0x0A
		// becomes "a" from Convert.ToString and then "0a" after PadLeft, so ret is 32 characters
		// long.
		for(int i=0; i<returnValue.Length; i++)
		{
			ret += Convert.ToString(returnValue[i], 16).PadLeft(2,'0');
		}
		string login_hash = ret.PadLeft(32,'0');;
		var data = new Dictionary<string, string>();
		// Because login_hash is already present, Send will not replace it with the value stored in
		// PlayerPrefs.
		data.Add("login_hash", login_hash); 
		data.Add("user_name", user_name);
		var url = apiUrl+createAccountPath;
		Send(url, data, receiver);
		return true;
	}

	/// <summary>
	/// アカウント情報取得
	/// </summary>
	/// <param name="receiver">戻り値を受け取るコールバックメソッド</param>
	/// <returns>成功：True 失敗：False</returns>
	public bool GetUserInfo( Receiver receiver)
	{
		var data = new Dictionary<string, string>();
		data.Add("user_id", GameData.Instance.userid.ToString()); 
		var url = apiUrl+getUserInfoPath;
		Send(url, data, receiver);
		return true;
	}
	#endregion

	#region ゆるポイント
	/// <summary>
	/// ゆるおみやげ取得Info
	/// </summary>
	/// <param name="receiver">戻り値を受け取るコールバックメソッド</param>
	public void getInformation(Receiver receiver)
	{
		var data = new Dictionary<string, string>();
		// No user_id or login_hash is added here, so Send fills both from PlayerPrefs when they
		// are stored.
		data.Add("non", "nothing");
		var url = apiUrl+checkInformationPath;
		Send(url, data, receiver);
	}

	/// <summary>
	/// ゆるおみやげをもらう
	/// </summary>
	/// <param name="receiver">戻り値を受け取るコールバックメソッド</param>
	public void getPresent(Receiver receiver)
	{
		var data = new Dictionary<string, string>();
		data.Add("user_id", GameData.Instance.userid.ToString()); 


		var url = apiUrl+checkPresentPath;
		Send(url, data, receiver);
	}


	/// <summary>
	/// ゆるポイント更新処理
	/// </summary>
	/// <param name="update_count">増減量</param>
	/// <param name="receiver">戻り値を受け取るコールバックメソッド</param>
	/// <param name="memo">増減を行う理由</param>
	public void setRealmoneyUpdate(int update_count, Receiver receiver, string memo = "")
	{
		var data = new Dictionary<string, string>();
		data.Add("user_id", GameData.Instance.userid.ToString()); 
		data.Add("update_count", update_count.ToString());
		data.Add("memo", memo);
		var url = apiUrl+setRealmoneyUpdatePath;
		Send(url, data, receiver);
	}

	#endregion
	
	/// <summary>
	/// Apple購入データ作成処理
	/// </summary>
	/// <param name="prdID">商品ID</param>
	/// <param name="reciept">レシート</param>
	/// <param name="receiver">戻り値を受け取るコールバックメソッド</param>
	public void CreateApplePurchaseData(string prdID, string reciept, Receiver receiver)
	{
		var data = new Dictionary<string, string>();
		data.Add("user_id", GameData.Instance.userid.ToString()); 
		data.Add("product_id", prdID);
		data.Add("receipt", reciept);
		var url = apiUrl + createProductApplePath;
		Send(url, data, receiver);
		stringExtensions.Log("Apple_end");
		return;
	}
	
	/// <summary>
	/// Google購入データ作成処理
	/// </summary>
	/// <param name="dd">課金結果</param>
	/// <param name="receiver">戻り値を受け取るコールバックメソッド</param>
	public void CreateGooglePurchaseData(BillingResult dd, Receiver receiver)
	{
		var data = new Dictionary<string, string>();
		data.Add("user_id", GameData.Instance.userid.ToString()); 
		data.Add("product_id", dd.purchase.SKU);
		data.Add("order_id", dd.purchase.orderId);
		data.Add("signature", dd.purchase.signature);
		data.Add("signedData", dd.purchase.originalJson);
		var url = apiUrl + createProductGooglePath;

		Send(url, data, receiver);
		stringExtensions.Log("Google_end");
		return;
	}

	/// <summary>
	/// ネットワークエラーを出す
	/// </summary>
	/// <param name="s">表示するメッセージ</param>
	private void errMsg(string s = "ネットワークの接続が出来ませんでした\n通信状況を確認しアプリの再起動をしてください"){
	}

	/// <summary>
	/// サーバーとのハンドシェイク終了後の処理
	/// </summary>
	/// <param name="rsa">暗号化の為のRSAオブジェクト</param>
	/// <param name="x">サーバーから取得した文字列</param>
	private void SuccessHandShake(RSACryptoServiceProvider rsa, string x)
	{
		IDictionary pattern =MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;
		if (pattern.Contains("token"))
		{//認証後のトークンを取得
			Client.token = (string)pattern["token"];
			stringExtensions.Log("token received");
		}
		if (pattern.Contains("data"))
		{//認証後の共通鍵を取得
			// The key arrives as base64 of RSA ciphertext. false selects PKCS#1 v1.5 padding
			// instead of OAEP, and the decrypted bytes are themselves base64 text of the raw key
			// bytes.
			byte[] encryptedData = Convert.FromBase64String((string)pattern["data"]);
			//暗号化されたデータを復元
			byte[] decryptedData = rsa.Decrypt(encryptedData, false);
			Client.key = Convert.FromBase64String(Encoding.UTF8.GetString(decryptedData));

			//暗号化オブジェクト作成
			this.rm = new RijndaelManaged();
			this.rm.Padding = PaddingMode.PKCS7;
			this.rm.Mode = CipherMode.CBC;
			this.rm.KeySize = 128; 
			this.rm.BlockSize = 128; 
			// Assigning Key after KeySize makes the key's own length the effective size, so a
			// 32-byte key gives a 256-bit cipher despite the 128 set above. A length other than
			// 16, 24 or 32 bytes makes the setter throw.
			this.rm.Key = Client.key;
			// The IV comes from the constant iv, and every later Encrypt and Decrypt call reuses
			// this same IV.
			this.rm.IV= Convert.FromBase64String(Client.iv);
			
			// A reply that carries a token but no data field leaves the state at Start.
			this.state = ServerState.Success;
			stringExtensions.Log("Login Success");
		}
	}
	/// <summary>
	/// サーバーとのハンドシェイク失敗後の処理
	/// </summary>
	/// <param name="rsa">暗号化の為のRSAオブジェクト</param>
	/// <param name="ex">発生した例外</param>
	private void ErrorHandShake(RSACryptoServiceProvider rsa, Exception ex)
	{
		rsa.PersistKeyInCsp = false;
		rsa.Clear();
		errMsg("ネットワークの接続が出来ませんでした\n通信状況を確認しアプリの再起動をしてください");
		state = ServerState.Error;
		stringExtensions.Log("Login Error :"+ex.ToString());
	}
	/// <summary>
	/// サーバーへの認証メソッド
	/// </summary>
	/// <param name="url">認証先のサーバーが格納されているURL</param>
	/// <param name="data">認識先サーバーに付与する情報を格納した辞書</param>
	private void HandShake(string url, Dictionary<string, string> data)
	{
		try
		{
			//作成したRSA公開鍵をサーバーに伝える
			var rsa= new RSACryptoServiceProvider();
			// The form is marked unencrypted because no AES key exists yet;
			// ExportParameters(false) exports only the modulus and exponent.
			var wForm_ = new WWWForm();
			wForm_.AddField("encrypt", "no"); 
			wForm_.AddField("public_key", ConvertPublicKey(rsa.ExportParameters(false))); 

			stringExtensions.Log(url+"?"+Encoding.UTF8.GetString(wForm_.data));
			
			// Each attempt times out after five seconds. Failures are logged and retried up to
			// five times, three seconds apart, and only the error after the last retry reaches
			// ErrorHandShake.
			ObservableWWW.Post(url, wForm_)
				.Timeout(TimeSpan.FromSeconds(5))
				.OnErrorRetry((Exception ex) => {
					stringExtensions.Log("Login Retry :"+ex.Message);
				},5,TimeSpan.FromSeconds(3))
				.Subscribe(x => SuccessHandShake(rsa, x),ex=>ErrorHandShake(rsa,ex));
		}
		catch (ArgumentNullException)
		{
			// Only an ArgumentNullException raised while building and starting the request lands
			// here; failures during the request arrive through the subscription instead.
			state = ServerState.Error;
		}
	}
	/// <summary>
	/// サーバーとの通信成功後の処理
	/// </summary>
	/// <param name="x">サーバーから取得した文字列</param>
	/// <param name="receiver">サーバーから戻り値として返ってきたデータを格納するコールバックメソッド</param>
	private void SuccessSendServer(string x, Receiver receiver)
	{ 
		IDictionary dictionary =MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;
			
		IDictionary response = new Dictionary<string, object>();
		if (dictionary.Contains("status"))
		{
			// status is added first, so a decrypted payload that also holds a status key makes the
			// later Add throw ArgumentException.
			response.Add("status",(string)dictionary["status"]);
			if (dictionary.Contains("data"))
			{
				// The data field is base64 AES ciphertext of JSON, and its top-level keys are
				// merged beside status. For example, status OK with data decrypting to {"coin":3}
				// gives {status: OK, coin: 3}. A payload that is not a JSON object adds nothing.
				IDictionary payload = MiniJSON.Json.Deserialize(Decrypt((string)dictionary["data"])) as IDictionary;
				if (payload != null)
				{
					foreach (string key in payload.Keys)
					{
						response.Add(key, payload[key]);
					}
				}
			}
		}else{
			response.Add("status","NG");
		}
		
		Handheld.StopActivityIndicator();
		receiver(response);
	}
	
	/// <summary>
	/// Runs once Send's retries are used up. receiver is not called in this case; MainManager
	/// resets the user status instead.
	/// </summary>
	private void ErrorSendServer(Exception ex)
	{
		Handheld.StopActivityIndicator();
		errMsg("ネットワークの接続が出来ませんでした\n通信状況を確認しアプリの再起動をしてください");
		Debug.LogError("error: "+ex);
		
		MainManager.Instance.resetUserStatus();
	}
	
	/// <summary>
	/// サーバーとの通信メソッド
	/// サーバーに送信するデータを格納した辞書配列を初期化後に使用
	/// </summary>
	/// <param name="url">接続先サーバーのアドレスが格納されているURL</param>
	/// <param name="data">サーバーに上書き情報として転送するデータを格納しているオブジェクト</param>
	/// <param name="receiver">サーバーから戻り値として返ってきたデータを格納するコールバックメソッド</param>
	private void Send(string url, Dictionary<string, string> data, Receiver receiver)
	{
		
		StartCoroutine( MainManager.Instance.Load() );
		
		// Stored values fill only keys the caller left unset, so an explicit value wins, and
		// nothing is added when PlayerPrefs lacks the key.
		if (!data.ContainsKey("login_hash")) 
		{
			if (PlayerPrefs.HasKey("login_hash"))
			{
				data.Add("login_hash", PlayerPrefs.GetString("login_hash"));
			}
		}
		if (!data.ContainsKey("user_id")) 
		{
			if (PlayerPrefs.HasKey("user_id"))
			{
				data.Add("user_id", PlayerPrefs.GetString("user_id"));
			}
		}
		
		// The whole field set, including login_hash and user_id, is encrypted, so only encrypt and
		// token travel as readable form fields.
		var json = MiniJSON.Json.Serialize(data);
		
		var wForm_ = new WWWForm();
		wForm_.AddField("encrypt", "yes"); 
		wForm_.AddField("token", Client.token);
		wForm_.AddField("data", Encrypt(json));
		stringExtensions.Log("Send");
		
		stringExtensions.Log(url);
		
		// Each attempt times out after five seconds and is retried up to three times, thirty
		// seconds apart. If every attempt times out, 4×5 + 3×30 = 110 seconds pass before
		// ErrorSendServer runs.
		ObservableWWW.Post(url, wForm_)
			.Timeout(TimeSpan.FromSeconds(5))
			.OnErrorRetry((Exception ex) => {
				stringExtensions.Log("Send Retry :"+ex.Message);
			},3,TimeSpan.FromSeconds(30))
			.Subscribe(x => SuccessSendServer(x,receiver),ex=>ErrorSendServer(ex));
		
	}

	/// <summary>
	/// 送信データを暗号化する
	/// </summary>
	/// <param name="plain">暗号化する文字列</param>
	/// <return>暗号化された文字列</return>
	public string Encrypt(string plain)
	{
		// An empty string returns empty text rather than one padding block; a null input passes
		// this check and makes GetBytes throw.
		if (plain == string.Empty)
		{
			return string.Empty;
		}
		
		byte[] returnBuffer;

		using (var memoryStream = new System.IO.MemoryStream())
		{
			var encryptor = this.rm.CreateEncryptor(this.rm.Key, this.rm.IV);
			using (var cryptStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
			{
				var plainBytes = Encoding.UTF8.GetBytes(plain);
				cryptStream.Write(plainBytes, 0, plainBytes.Length);
				// FlushFinalBlock writes the PKCS7 padding, so output grows to the next full
				// 16-byte block. For example, 20 UTF-8 bytes give 32 bytes (44 base64 characters),
				// and exactly 16 bytes also give 32.
				cryptStream.FlushFinalBlock();
				returnBuffer = memoryStream.ToArray();
			}
		}
		
		return Convert.ToBase64String(returnBuffer);

	}

	/// <summary>
	/// 受信データを復号化する
	/// </summary>
	/// <param name="encrypted">暗号化された文字列</param>
	/// <return>復号化された文字列</return>
	public string Decrypt(string encrypted)
	{
		if (encrypted == string.Empty)
		{
			return string.Empty;
		}

		// The input must be base64 of whole 16-byte blocks ending in valid PKCS7 padding;
		// otherwise FromBase64String or the decryptor throws.
		using (MemoryStream memoryStream = new MemoryStream(System.Convert.FromBase64String(encrypted)))
		{
			var decryptor = this.rm.CreateDecryptor(this.rm.Key, this.rm.IV);
			using (var cryptStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
			{			
				using (StreamReader sreader = new StreamReader(cryptStream))
				{
					return sreader.ReadToEnd();
				}
			}
		}
	}

	/// <summary>
	/// バイナリデータを16進数文字列に変換する
	/// </summary>
	/// <param name="data">バイナリデータ</param>
	/// <returns>16進数文字列</returns>
	private static string ToHexString(byte[] data)
	{
		StringBuilder builder = new StringBuilder();
		foreach (byte value in data)
		{
			// Each byte becomes two lowercase hex digits; for example, {0x0A, 0xFF} gives "0aff",
			// so the output is twice the input length.
			builder.Append(value.ToString("x2"));
		}

		return builder.ToString();
	}

	
	/// <summary>
	/// 公開鍵を生成する
	/// </summary>
	/// <param name="param">公開鍵の情報を持っているパラメータ</param>
	/// <returns>公開鍵</returns>
	private static string ConvertPublicKey(RSAParameters param)
	{
		// The DER bytes are built back to front. Each value is inserted at index 0, then its
		// length and tag are inserted before it, so the final list reads tag, length, content.
		List<byte> arrBinaryData = new List<byte>();

		// The exponent length is a single short-form byte; the 3-byte exponent 01 00 01 gives 02
		// 03 01 00 01.
		arrBinaryData.InsertRange(0, param.Exponent);
		arrBinaryData.Insert(0, (byte)arrBinaryData.Count);
		arrBinaryData.Insert(0, INTEGER);

		// The modulus length goes through AppendLength; for example, a 128-byte modulus is
		// preceded by 02 81 80.
		arrBinaryData.InsertRange(0, param.Modulus);
		AppendLength(ref arrBinaryData, param.Modulus.Length);               // Modulus length
		arrBinaryData.Insert(0, INTEGER);

		AppendLength(ref arrBinaryData, arrBinaryData.Count);
		arrBinaryData.Insert(0, SEQUENCE);

		// This 0x00 is the BIT STRING's count of unused bits and is included in the BIT STRING
		// length.
		arrBinaryData.Insert(0, 0x00);

		AppendLength(ref arrBinaryData, arrBinaryData.Count);
		arrBinaryData.Insert(0, BIT_STRING);


		// The algorithm identifier goes before the BIT STRING, and the outer length covers both.
		// This gives the SubjectPublicKeyInfo layout: SEQUENCE { algorithm, BIT STRING { SEQUENCE
		// { modulus, exponent } } }.
		arrBinaryData.InsertRange(0, RSA_OID);
		AppendLength(ref arrBinaryData, arrBinaryData.Count);

		arrBinaryData.Insert(0, SEQUENCE);

		return Convert.ToBase64String(arrBinaryData.ToArray());
	}


	/// <summary>
	/// 秘密鍵を生成する
	/// </summary>
	/// <param name="param">公開鍵・秘密鍵の情報を持っているパラメータ</param>
	/// <returns>秘密鍵</returns>
	private static string ConvertPrivateKey(RSAParameters param)
	{
		// Reverse insertion yields the PKCS#1 RSAPrivateKey order: version, modulus, exponent, D,
		// P, Q, DP, DQ, InverseQ. Parameters exported without private values leave those arrays
		// null, and InsertRange then throws.
		List<byte> arrBinaryData = new List<byte>();

		arrBinaryData.InsertRange(0, param.InverseQ);
		AppendLength(ref arrBinaryData, param.InverseQ.Length);
		arrBinaryData.Insert(0, INTEGER);

		arrBinaryData.InsertRange(0, param.DQ);
		AppendLength(ref arrBinaryData, param.DQ.Length);
		arrBinaryData.Insert(0, INTEGER);

		arrBinaryData.InsertRange(0, param.DP);
		AppendLength(ref arrBinaryData, param.DP.Length);
		arrBinaryData.Insert(0, INTEGER);

		arrBinaryData.InsertRange(0, param.Q);
		AppendLength(ref arrBinaryData, param.Q.Length);
		arrBinaryData.Insert(0, INTEGER);

		arrBinaryData.InsertRange(0, param.P);
		AppendLength(ref arrBinaryData, param.P.Length);
		arrBinaryData.Insert(0, INTEGER);

		arrBinaryData.InsertRange(0, param.D);
		AppendLength(ref arrBinaryData, param.D.Length);
		arrBinaryData.Insert(0, INTEGER);

		arrBinaryData.InsertRange(0, param.Exponent);
		AppendLength(ref arrBinaryData, param.Exponent.Length);
		arrBinaryData.Insert(0, INTEGER);

		arrBinaryData.InsertRange(0, param.Modulus);
		AppendLength(ref arrBinaryData, param.Modulus.Length);
		arrBinaryData.Insert(0, INTEGER);

		arrBinaryData.Insert(0, 0x00);
		AppendLength(ref arrBinaryData, 1);
		arrBinaryData.Insert(0, INTEGER);

		AppendLength(ref arrBinaryData, arrBinaryData.Count);
		arrBinaryData.Insert(0, SEQUENCE);

		return Convert.ToBase64String(arrBinaryData.ToArray());
	}

	/// <summary>
	/// DERで符号化するため、長さを符号化して追加する
	/// </summary>
	/// <param name="arrBinaryData">調整するデータ</param>
	/// <param name="nLen">arrBinaryDataの長さ</param>
	private static void AppendLength(ref List<byte> arrBinaryData, int nLen)
	{
		// Lengths always use long form. Up to 255 gets 0x81 plus one byte (200 gives 81 C8);
		// larger values get 0x82 plus two big-endian bytes (270 gives 82 01 0E). Above 65535,
		// Convert.ToByte throws OverflowException.
		if (nLen <= 255)
		{
			arrBinaryData.Insert(0, System.Convert.ToByte(nLen));
			arrBinaryData.Insert(0, 0x81);
		}
		else
		{
			arrBinaryData.Insert(0, System.Convert.ToByte(nLen % 256));
			arrBinaryData.Insert(0, System.Convert.ToByte(nLen / 256));
			arrBinaryData.Insert(0, 0x82);
		}
	}

	
}
