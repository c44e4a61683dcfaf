/*
 * Holds the player's session across scenes and talks to the game server through a requestClass on
 * the same object. At Start it reads a saved user id from a file under persistentDataPath. With no
 * id it registers a new user and appends the returned id to the file; otherwise it refreshes the
 * user's stats. It then fetches the global remaining count and loads the Title scene. Other scenes
 * start its public coroutines to upload a run, read the ranking or set a nickname. Each of these
 * sends one request and parses requestClass.getResult() as JSON, so overlapping requests would
 * share that single result field.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public class StartUp : MonoBehaviour
{
    private const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";
    private const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";
    private const string PLAYER_PREFS_TWITTER_USER_TOKEN = "TwitterUserToken";
    private const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";

    /// <summary>
    /// Set by ResultScore to the run's catch count before it starts ExterminationNumUpdate, and
    /// shown by ResultScore each frame.
    /// </summary>
    public int nowScore;
    public string restEnemy;
    private requestClass requestClassObj;

	//	APIK Key
	public string CONSUMER_KEY;
	public string CONSUMER_SECRET;

	//	user data
	public string  userId;
	public string nickname;
	public string invitationCode;
	public int extermination;
	public int maxExtermination;
	/// <summary>
	/// Global count still left, as reported by the server; ResultManager's tweet shows it.
	/// </summary>
	public long remaining;

	//ranking data
	public int myRank;
	public string myName;
	public string myMax;
	/// <summary>
	/// Set true once RankingDataRead has stored myRank, myName, myMax and ranking; nothing here
	/// sets it back to false.
	/// </summary>
	public bool rankFlg;
    public JsonData ranking;

	//FilePath
	private bool createUser= true;
	private string uDataPath = "/userData.txt";
	
    void Awake()
    {
		// Kept across scene loads so later scenes can still find this component on the Setup
		// object.
		DontDestroyOnLoad(this);
        requestClassObj = this.GetComponent< requestClass >();
    }
	
	private void Start()
	{
		StartCoroutine(StartUpControl());
	}

	private void Update()
	{

    }

	//プレイヤーデータの読み込み
	IEnumerator StartUpControl()
	{
		if (File.Exists(Application.persistentDataPath+uDataPath)){
			Debug.Log(Application.persistentDataPath);
			FileInfo fi = new FileInfo( Application.persistentDataPath+uDataPath );
			StreamReader sr = new StreamReader( fi.OpenRead() );
			string id = string.Empty;
			// Reads to the end and keeps only the last line, so the last id in the file wins; an
			// empty file leaves id empty and a new user is created.
			while ( sr.Peek () != -1 ){
				id = sr.ReadLine ();
			}
			sr.Close ();

			if ( id != string.Empty ){
				createUser = false;
				userId = id;
			}
		} //新規プレイヤー

		if ( createUser ) {
			// Each step is awaited in turn, so requests run one at a time and Title loads only
			// after all of them finish.
			yield return StartCoroutine ( CreateUser () );
		} else {
			yield return StartCoroutine ( UserDataRead () );
		}
		yield return StartCoroutine ( RemainingNumRead () );
		Application.LoadLevel("Title");
	}

	// 認証
	private IEnumerator CreateUser()
	{
		if ( requestClassObj != null ) {			// request class の取得
										// サーバにリクエストを送信
			nickname = string.Empty;
			// Registers with an empty nickname; the reply carries the new userId, nickname and
			// invitationCode.
			yield return StartCoroutine(
									requestClassObj.serverRequest(
									"Data.php?action=entry",
									"{\"nickname\":\"" + nickname + "\"}",
									string.Empty,
									string.Empty,
									true
								) ) ;
			
			// サーバの情報を受け取りパースしてゲームプレイヤー情報を作成する
			string result = requestClassObj.getResult() ;
			
			JsonData jsonData = JsonMapper.ToObject( result );

			userId = (string)jsonData["userId"];
			nickname = (string)jsonData["nickname"];
			invitationCode = (string)jsonData["invitationCode"];
			extermination = 0;
			maxExtermination = 0;
			// AppendText creates the file when it is absent, and the id is written with no
			// trailing newline.
			FileInfo fi = new FileInfo( Application.persistentDataPath+uDataPath );
			StreamWriter sw = fi.AppendText();
			sw.Write ( userId );
			sw.Flush ();
			sw.Close ();
		}
	}

	//Start直後ユーザーのデータ更新
	private IEnumerator UserDataRead()
	{
		// 既に情報が存在する場合
		// サーバからユーザー情報を取得してそれを更新する
		if ( requestClassObj != null  ) {

			// サーバから現在のユーザー情報を取得する
			yield return StartCoroutine( 
				requestClassObj.serverRequest(
					"Data.php?action=getUser",
					"{\"userId\":" + this.userId + "}",
					string.Empty,
					string.Empty,
					true
				)
			);
			
			// サーバのレスポンスをパースしてゲームプレイヤー情報を更新する
			string result = requestClassObj.getResult() ;
			JsonData jsonData = JsonMapper.ToObject ( result );

			nickname = (string)jsonData["nickname"];
			// This reply uses snake_case keys and sends the counts as strings, hence the int.Parse
			// calls.
			invitationCode = (string)jsonData["invitation_code"];
			extermination = int.Parse( (string)jsonData["extermination"] );
			maxExtermination = int.Parse( (string)jsonData["max_extermination"] );
		}
	}
	
	//ゲームの残り数
	private IEnumerator RemainingNumRead()
	{
		if ( requestClassObj != null  ) {
			
			// サーバから残り数を取得する
			yield return StartCoroutine( 
									    requestClassObj.serverRequest(
								        "Data.php?action=getRemainingNum",
									    string.Empty,
									    string.Empty,
									    string.Empty,
									    true
								        )
					    			);
			
			// サーバのレスポンスをパースしてゲームプレイヤー情報を更新する
			string result = requestClassObj.getResult() ;
			JsonData jsonData = JsonMapper.ToObject ( result );
			// The reply's remaining value comes as a numeric string and is parsed as a long.
			remaining = long.Parse( (string)jsonData["remaining"] );
		}
	}


	//Score.scoreの討伐数更新
	public IEnumerator ExterminationNumUpdate()
	{
		// A run with zero catches sends nothing, so remaining and the counts stay as they were.
		if ( requestClassObj != null  && nowScore > 0)
		{
            // The request carries only this run's count; the reply then replaces it, along with
            // the max and the global remaining.
            extermination = nowScore;
			// userId is inserted without quotes, so the JSON carries it as a number literal.
			yield return StartCoroutine(
				requestClassObj.serverRequest(
					"Data.php?action=setExterminationNum",
					"{\"userId\":" + userId + ", \"extermination\":" + extermination + "}",
					string.Empty,
					string.Empty,
					true
				)
			);

			// サーバのレスポンスをパースしてゲームプレイヤー情報を更新する
			string result = requestClassObj.getResult() ;
			JsonData jsonData = JsonMapper.ToObject ( result );

			remaining = long.Parse( (string)jsonData["remaining"] );
			extermination = int.Parse( (string)jsonData["extermination"] );
			maxExtermination = int.Parse( (string)jsonData["max_extermination"] );
		}
	}
	
	//ランキングデータの変数への格納
	public IEnumerator RankingDataRead()
	{
		if ( requestClassObj != null  ) {
			
			// サーバからランキングを取得する
			yield return StartCoroutine( 
				requestClassObj.serverRequest(
					"Data.php?action=getRankingList",
					"{\"userId\":" + this.userId + ", \"mode\":\"max\"}",
					string.Empty,
					string.Empty,
					true
				)
                                        );
			
			
			// サーバのレスポンスをパースしてランキング情報を更新する
			string result = requestClassObj.getResult() ;
			JsonData jsonData = JsonMapper.ToObject ( result );

            // myRank is read as a JSON integer, while myMax is read as a string.
            myRank = (int)jsonData["myRank"];
            myName = (string)jsonData["myName"];
            myMax = (string)jsonData["myMax"];
			// Keeps the raw list as JsonData for callers to walk.
			ranking = jsonData["list"];
			rankFlg = true;

		}
	}
	
	// ツィッターの名前の変数への格納
	public IEnumerator SetTwitterName(string name)
	{
		// The nickname goes through JsonMapper.ToJson, so quotes and special characters in it are
		// escaped inside the request JSON.
		if ( requestClassObj != null  ) {

		// サーバに推すリクエストを作成する
		yield return StartCoroutine( 
			requestClassObj.serverRequest(
				"Data.php?action=upNickname",
				"{\"userId\":" + this.userId + ", \"nickname\":" + JsonMapper.ToJson( new JsonData( name ) ) + "}",
				string.Empty,
				string.Empty,
				true
			)
                                   );

		    string result = requestClassObj.getResult() ;

		    // Any other reply, including an error message, leaves the current scene in place.
		    if ( result == "true" ) {
			    Application.LoadLevel("Ranking");
		    }
        }
	}
}
