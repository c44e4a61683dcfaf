/*
 * Sends POST requests to the game server and stores the reply text for getResult(). serverRequest
 * adds an env parameter, dev in debug builds and rel otherwise. It then posts plainly, or with
 * Basic auth when both id and pw are non-empty. When encryption is on, AppEncrypt encrypts the
 * params field after the key and IV are fetched, and decrypts the reply. On a network error,
 * result holds the error text instead of a reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using LitJson;

//	communication class for play

public class requestClass : MonoBehaviour {

    public string dataServer = "https://data.games.example/gokiburi/";

    private string result = "";

	private string env = "rel";

	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	public IEnumerator serverRequest( string url, string postJson, string id, string pw, bool encrypFlg)
	{
        
		if ( Debug.isDebugBuild ) {
			env = "dev";
		}

        // Example: in a release build, Data.php?action=getKey becomes dataServer +
        // "Data.php?action=getKey&env=rel".
        if (url.Contains("?"))
        { url = dataServer + url + "&env=" + env; }
        else
        { url = dataServer + url + "?env=" + env; }

		// Basic auth needs both credentials, and every call in StartUp passes empty strings, so
		// those calls take the plain path.
		if ( id==string.Empty || pw==string.Empty) {
			yield return StartCoroutine( request( url, postJson, encrypFlg ) );
			
		} else {
			yield return StartCoroutine( requestBasicAuth( url, postJson, id, pw, encrypFlg ) );
		}
	}
	
    //serverRequestの戻り値を一度変数に格納し直接参照できないことに対する対応
	public string getResult() { return result; }

	//	http request
	public IEnumerator request( string url, string postJson, bool encrypFlg )
	{
		string postDataStr = string.Empty;

		if ( encrypFlg ){		// encryption
			yield return StartCoroutine( getPrmKey( "Data.php?action=getKey" ) );
			postDataStr = AppEncrypt.encrypt( postJson );
		} else {
			postDataStr = postJson;
		}

		WWWForm form = new WWWForm();
		form.AddField ("params",postDataStr);
		
		WWW res = new WWW( url,  form );

		yield return res;
		// result takes the error text, so callers read it in place of a reply.
		if( !string.IsNullOrEmpty( res.error ) ) {
			result = res.error;
		} else {
		
			if ( encrypFlg ){
				result = AppEncrypt.decrypt( res.text );
			} else {
				result = res.text;
			}
                Debug.Log(url);
		}
	}

	//BasicAuth
	public IEnumerator requestBasicAuth( string url, string postJson, string id, string pw, bool encrypFlg )
	{
		//注意	 urlは暗号化対象ではありません
		
		string postDataStr = string.Empty;
		
		if ( encrypFlg ){		// encryption
			yield return StartCoroutine( getPrmKey( "Data.php?action=getKey" ) );
			postDataStr = AppEncrypt.encrypt( postJson );
		} else {
			postDataStr = postJson;
		}
		
		WWWForm form = new WWWForm();
		form.AddField ("params",postDataStr);
		
		Hashtable hashtable = form.headers;
		byte[] rawData = form.data;
		
		// The header value is "Basic " followed by the Base64 of the ASCII bytes of id:pw.
		hashtable["Authorization"] = "Basic " + System.Convert.ToBase64String(ASCIIEncoding.ASCII.GetBytes( id + ":" + pw ));
		
		WWW res = new WWW( url,  rawData, hashtable );

		yield return res;
		if( !string.IsNullOrEmpty( res.error ) ) {
			result = res.error;
		} else {
			
			if ( encrypFlg ){		// answer decryption
				result = AppEncrypt.decrypt( res.text );
			} else {
				result = res.text;
			}
		}
	}

	//encryption key start
	public IEnumerator getPrmKey( string url )
	{
		// The key is fetched only while prmKey is empty. The fetch runs unencrypted because an
		// encrypted call would come back here again, and its reply is overwritten later by the
		// outer request.
		if ( string.Empty == AppEncrypt.prmKey ) {
			yield return StartCoroutine( serverRequest( url, string.Empty, string.Empty, string.Empty, false ) );
			
			string keys = getResult();
			JsonData prmKeyjsonData = JsonMapper.ToObject( keys );
			AppEncrypt.prmKey = (string)prmKeyjsonData["key"];
			AppEncrypt.prmInitVector = (string)prmKeyjsonData["iv"];
		}
	}

}
