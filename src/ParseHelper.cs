/*
 * Sends HTTP requests through Unity's WWW class, each driven by a coroutine on this component that
 * waits for completion, logs the outcome and optionally hands the finished WWW to a Result
 * callback. The generic GET, POST, PUT and DELETE helpers build form-encoded bodies and return the
 * WWW so the caller can yield on it. PUT and DELETE go out as POSTs carrying an
 * X-HTTP-Method-Override header. The LoadError methods create, read and remove records on a REST
 * endpoint using JSON bodies, and the created record packs locally saved data with the cloud
 * backup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System.Text;

public class ParseHelper : MonoBehaviour
{
    public delegate void Result(WWW result);

    private static ParseHelper _instance = null;
    /// <summary>
    /// Lazily finds the scene's ParseHelper on first access and caches it; returns null if none
    /// exists, and every request needs a live instance because its coroutine runs on it.
    /// </summary>
    public static ParseHelper instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(ParseHelper)) as ParseHelper;
            }
            return _instance;
        }
    }

    public WWW GET(string url, Dictionary<string, string> header = null)
    {
        WWW www = new WWW(url, (byte[])null, header);
        StartCoroutine(WaitForRequest(www));
        return www;
    }

    /// <summary>
    /// Every entry becomes a form field; a null post dictionary throws in the foreach.
    /// </summary>
    public WWW POST(string url, Dictionary<string, string> post, Dictionary<string, string> header = null)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> entry in post)
            form.AddField(entry.Key, entry.Value);

        WWW www = new WWW(url, form.data, header);
        StartCoroutine(WaitForRequest(www));
        return www;
    }

    public WWW PUT(string url, Dictionary<string, string> post, Dictionary<string, string> header = null)
    {
        // The override header is written into the caller's dictionary when one is given, so that
        // dictionary keeps it afterwards.
        if (header == null)
            header = new Dictionary<string, string>();
        header["X-HTTP-Method-Override"] = "PUT";

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> entry in post)
            form.AddField(entry.Key, entry.Value);

        WWW www = new WWW(url, form.data, header);
        StartCoroutine(WaitForRequest(www));
        return www;
    }

    public WWW DELETE(string url, Dictionary<string, string> post, Dictionary<string, string> header = null)
    {
        if (header == null)
            header = new Dictionary<string, string>();
        header["X-HTTP-Method-Override"] = "DELETE";

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> entry in post)
            form.AddField(entry.Key, entry.Value);

        WWW www = new WWW(url, form.data, header);
        StartCoroutine(WaitForRequest(www));
        return www;
    }


    private IEnumerator WaitForRequest(WWW www, Result callback = null)
    {
        yield return www;

        // check for errors
        if (www.error == null)
        {
            Debug.Log("WWW Ok!: " + www.text);
        }
        else
        {
            Debug.Log("WWW Error: " + www.error + ", text : " + www.text);
        }

        if (callback != null)
        {
            callback(www);
        }
    }

    // 로딩 에러 DB 에 남기기
    public void SendLoadError(string msg, Result callback = null)
    {
        // The JSON body makes WWW send a POST, which creates a new LoadError record.
        var header = new Dictionary<string, string>();
        header.Add("X-Parse-Application-Id", "YOUR_PARSE_APPLICATION_ID");
        header.Add("X-Parse-REST-API-Key", "YOUR_PARSE_REST_API_KEY");
        header.Add("Content-Type", "application/json");
        Dictionary<string, object> param = new Dictionary<string, object>();
        param["message"] = msg;
        param["isSolved"] = false;
        // SavedData returns a JSON string, so it is nested as a string value and serialized a
        // second time here; this also needs CloudManager and TutorialManager instances to exist.
        param["recentData"] = SavedData();
        param["loadedData"] = CloudManager.instance.BackupData();
        var jsonParam = Json.Serialize(param);
        WWW www = new WWW("https://api.parse.com/1/classes/LoadError", System.Text.Encoding.UTF8.GetBytes(jsonParam), header);
        StartCoroutine(WaitForRequest(www, callback));
    }
    // 로딩 에러 상태 체크
    public void CheckLoadError(string objectId, Result callback = null)
    {
        var header = new Dictionary<string, string>();
        header.Add("X-Parse-Application-Id", "YOUR_PARSE_APPLICATION_ID");
        header.Add("X-Parse-REST-API-Key", "YOUR_PARSE_REST_API_KEY");

        // With no body this is a GET of the single record; objectId is appended without escaping.
        WWW www = new WWW("https://api.parse.com/1/classes/LoadError/" + objectId, (byte[])null, header);
        StartCoroutine(WaitForRequest(www, callback));
    }
    // 로딩 에러 DB 에서 삭제하기
    public void DeleteLoadError(string objectId, Result callback = null)
    {
        var header = new Dictionary<string, string>();
        header.Add("X-Parse-Application-Id", "YOUR_PARSE_APPLICATION_ID");
        header.Add("X-Parse-REST-API-Key", "YOUR_PARSE_REST_API_KEY");
        // WWW sends a GET when there is no body, so an empty JSON body makes it a POST, which the
        // override header marks as a delete.
        header.Add("X-HTTP-Method-Override", "DELETE");
        header.Add("Content-Type", "application/json");

        WWW www = new WWW("https://api.parse.com/1/classes/LoadError/" + objectId, System.Text.Encoding.UTF8.GetBytes("{}"), header);
        StartCoroutine(WaitForRequest(www, callback));
    }

    public string SavedData()
    {
        // Each key is read with a null default, so a missing preference appears as a null value in
        // the JSON.
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("seed", SecurePlayerPrefs.GetString("seed_array", null));
        param.Add("cheeze", SecurePlayerPrefs.GetStringArray("cheeze_array", null));
        param.Add("area", SecurePlayerPrefs.GetString("area_array", null));
        param.Add("adventure", SecurePlayerPrefs.GetString("adventure", null));
        param.Add("quest", SecurePlayerPrefs.GetStringArray("quest_array", null));
        param.Add("bonus", SecurePlayerPrefs.GetStringArray("bonus_array", null));
        param.Add("artifact", SecurePlayerPrefs.GetStringArray("artifact_array", null));
        param.Add("achievement", SecurePlayerPrefs.GetStringArray("achievement_array", null));
        param.Add("item", SecurePlayerPrefs.GetStringArray("item", null));
        param.Add("tutorial", TutorialManager.instance.GetBackUpData());
        return Json.Serialize(param);
    }
}
