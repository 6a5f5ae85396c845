/*
 * Wraps the Facebook SDK for the game. One instance survives scene loads; it initialises the SDK
 * on Start, logs the player in with read or publish permissions, and rewards shares and invites by
 * adding coins to a PlayerPrefs key the caller chooses. Once publish permission is held,
 * GetObjectId posts a life object and stores its id in the static objectid, which the ask and send
 * life requests then attach. Graph responses for incoming requests and for friends are parsed into
 * FBLifeList and FBFriendList. FBGetLevel writes into FBFriendList by index, so FBGetFriends has
 * to fill that list first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using System.Linq;
using System;


public class MyFB : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; later copies destroy their own game object, so instance keeps
    /// pointing at the first component.
    /// </summary>
    public static MyFB instance;
    /// <summary>
    /// Facebook user id of the logged-in player, static so other scripts can read it without going
    /// through instance.
    /// </summary>
    public static string Uid;
    /// <summary>
    /// Filter passed to AppRequest in FBInvite, so the request dialog offers only friends who do
    /// not use the app yet.
    /// </summary>
    List<object> app_non_users = new List<object>
            {
                "app_non_users"
            };
    /// <summary>
    /// Filter for the ask and send life overloads that take no id list, so the dialog offers only
    /// friends who already use the app.
    /// </summary>
    List<object> app_users = new List<object>
            {
                "app_users"
            };
    /// <summary>
    /// Sent as the fb:app_id field of the life object in GetObjectId.
    /// </summary>
    public string FBAppID = "YOUR_FACEBOOK_APP_ID";
    /// <summary>
    /// Namespace of the life object type and of its Graph path; with this value both use
    /// farmsplashparadise:life.
    /// </summary>
    public string GameName = "farmsplashparadise";
    /// <summary>
    /// Filled by RequestResultCallback with one Life per incoming app request; each call appends
    /// and nothing in this class removes entries.
    /// </summary>
    public List<Life> FBLifeList = new List<Life>();

    /// <summary>
    /// Filled by FriendCallBack only with friends whose response carries scores; FBGetLevel updates
    /// entries by position.
    /// </summary>
    public List<Friends> FBFriendList = new List<Friends>();
    void Awake()
    {
        // Keeps the first instance; any later copy destroys its whole game object.
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            // Keeps the object alive across Application.LoadLevel calls, so the SDK callbacks and
            // the collected lists survive scene changes.
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }
    void Start()
    {
        FBInit();
    }
    void FBInit()
    {
        // The SDK calls OnHideUnity when its own UI hides or shows the game.
        FB.Init(OnInitComplete, OnHideUnity);
    }
    void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
        // A restored session that already has publish permission registers the life object here;
        // otherwise GetObjectId does nothing until FBLoginWithPublish succeeds.
        GetObjectId();
    }
    void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }
    #region Login / logout
    /// <summary>
    /// key names the PlayerPrefs integer to reward, and coin is added once, on the first successful
    /// login on this device. For example, key holding 40 with coin 100 becomes 140. If the player
    /// is already logged in, only Uid is refreshed and no coins are granted.
    /// </summary>
    public void FBLogin(string key, int coin)
    {
        if (FB.IsLoggedIn)
        {
            Uid = AccessToken.CurrentAccessToken.UserId;
            return; // Already logged in
        }
        // user_friends is the permission that lets FBGetFriends list friends.
        var permissions = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(permissions, result =>
        {
            if (result.Error != null)
            {
                Debug.Log("Something failed when connecting to Facebook" + result.Error);
                return;
            }
            if (result.Cancelled)
            {
                Debug.Log("User Cancelled when connecting to Facebook" + result.Error);
                return;
            }
            // GetInt returns 0 for a missing key, so the first login on a device passes this
            // check. The flag is set to 1 before the coins are added, so a later login adds
            // nothing.
            if (PlayerPrefs.GetInt("LoginFirstTime") == 0)
            {
                PlayerPrefs.SetInt("LoginFirstTime", 1);
                PlayerPrefs.SetInt(key, (PlayerPrefs.GetInt(key) + coin));
            }
            Debug.Log("LOgin Sucess");

            // Uid is set only once logged in, here or on a later FBLogin, and stays null until then.
            Uid = AccessToken.CurrentAccessToken.UserId;
            return;
        });
    }

    /// <summary>
    /// Requests publish_actions and, on success, registers the life object so that ask and send
    /// requests have an object id. If the token already holds the permission it returns at once and
    /// GetObjectId is not repeated.
    /// </summary>
    public void FBLoginWithPublish()
    {
        if (isPublishPermission())
        {
            return; // Already logged in
        }
        List<string> permissions = new List<string>();
        permissions.Add("publish_actions");
       
        FB.LogInWithPublishPermissions(permissions, result =>
        {
            if (result.Error != null)
            {
                Debug.Log("Something failed when connecting to Facebook for Publish " + result.Error);
                return;
            }

            if (result.Cancelled)
            {
                Debug.Log("User Cancelled when connecting to Facebook" + result.Error);
                return;
            }

            Debug.Log("LOgin Sucess");
            GetObjectId();
            return;
        });

    }

    /// <summary>
    /// Same publish login, but on success it also posts level as the score, reloads the friends
    /// list and registers the life object. These start three separate Graph requests whose
    /// callbacks may return in any order.
    /// </summary>
    public void FBLoginWithPublish(int level)
    {
        // When the permission is already held, nothing is posted or fetched, so callers must call
        // FBPostLevel and FBGetFriends themselves in that case.
        if (isPublishPermission())
        {
            return; // Already logged in
        }



        var permissions = new List<string>() { "publish_actions" };
        FB.LogInWithPublishPermissions(permissions, result =>
        {
            if (result.Error != null)
            {
                Debug.Log("Something failed when connecting to Facebook for Publish " + result.Error);
                return;
            }
            if (result.Cancelled)
            {
                Debug.Log("User Cancelled when connecting to Facebook" + result.Error);
                return;
            }

            FBPostLevel(level);
            FBGetFriends();
            GetObjectId();
            return;
        });
    }

    public void FBLogOut()
    {
        FB.LogOut();
    }
    #endregion

    /// <summary>
    /// True only for a logged-in token whose permission list contains publish_actions.
    /// </summary>
    public bool isPublishPermission()
    {
        if (isFBLoggedIn())
        {
            // ToCommaSeparateList joins the permissions, for example
            // "public_profile,email,publish_actions", and string Contains finds the name anywhere
            // in that text.
            if (AccessToken.CurrentAccessToken.Permissions.ToCommaSeparateList().Contains("publish_actions"))
            {
                return true;
            }

            return false;
        }
        return false;
    }

    public bool isFBLoggedIn()
    {
        if (FB.IsLoggedIn)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Shares LinkUrl with PictureLink as its image and adds coin to the PlayerPrefs int at key
    /// only when the dialog completes without an error or a cancel. The GameName parameter hides
    /// the field of the same name inside this method. new Uri throws on a malformed string before
    /// the dialog opens.
    /// </summary>
    public void FBShare(string LinkUrl, string PictureLink, string GameName, string Caption, string Description, string key, int coin)
    {
        Uri link = new Uri(LinkUrl);
        FB.FeedShare(string.Empty, link, GameName, Caption, Description, new Uri(PictureLink), string.Empty, result =>
        {
            if (result.Error != null)
            {
                Debug.Log("Something failed when Sharing " + result.Error);
                return;
            }
            if (result.Cancelled)
            {
                Debug.Log("User Cancelled while  sharing" + result.Error);
                return;
            }

            Debug.Log("Share SucessFul");
            PlayerPrefs.SetInt(key, (PlayerPrefs.GetInt(key) + coin));

            return;
        });


    }

    /// <summary>
    /// Same reward rule as the other overload, but id is passed as the first FeedShare argument,
    /// the share target, which the other overload leaves empty.
    /// </summary>
    public void FBShare(string url, string picturelink, string name, string Caption, string Descrption, string id, string key, int coin)
    {
        FacebookDelegate<IShareResult> callback = result =>
        {
            if (result.Error != null)
            {
                Debug.Log("Something failed when Sharing " + result.Error);
                return;
            }
            if (result.Cancelled)
            {
                Debug.Log("User Cancelled while Sharing" + result.Error);
                return;
            }

            Debug.Log("Share SucessFul");
            PlayerPrefs.SetInt(key, (PlayerPrefs.GetInt(key) + coin));
            return;
        };
        FB.FeedShare(id, new Uri(url),name,Caption,Descrption, new Uri(picturelink), string.Empty, callback);
    }

    /// <summary>
    /// Opens an app request dialog limited to non-users and adds coin at key when it completes. The
    /// nulls leave the recipients, the exclude list and the maximum count unset.
    /// </summary>
    public void FBInvite(string text, string Title, string key, int coin)
    {
        FB.AppRequest(
            text,
           null,
            app_non_users,
          null,
            null,
            String.Empty,
            Title,
            result =>
            {
                if (result.Error != null)
                {
                    Debug.Log("Something failed when Invite " + result.Error);
                    return;
                }
                if (result.Cancelled)
                {
                    Debug.Log("User Cancelled while Inviting" + result.Error);
                    return;
                }

                Debug.Log("Share SucessFul");
                PlayerPrefs.SetInt(key, (PlayerPrefs.GetInt(key) + coin));
                return;
            });

    }

    /// <summary>
    /// Id of the life object created by GetObjectId. It stays empty until that Graph call succeeds,
    /// and the ask and send requests read whatever value it has when they are made.
    /// </summary>
    static string objectid = String.Empty;

    /// <summary>
    /// Registers a game life object and keeps the id in its response as the object id used by ask
    /// and send requests.
    /// </summary>
    private void GetObjectId()
    {

        // Without publish permission no object is created and objectid keeps its previous value.
        if (isFBLoggedIn() && isPublishPermission())
        {
            Dictionary<string, string> data = new Dictionary<string, string> { };
            data["og:title"] = "Life";
            data["og:type"] = GameName + ":life";
            data["fb:app_id"] = FBAppID;

            Dictionary<string, string> ogActions = new Dictionary<string, string> { };
            // The parameters are string-only, so the object's fields are sent as one JSON string
            // under the object key.
            ogActions["object"] = Facebook.MiniJSON.Json.Serialize(data);


            FB.API("/me/objects/" + GameName + ":life", HttpMethod.POST, r =>
            {

                if (r.Error == null && !r.Cancelled)
                {
                    // The response body is parsed as a JSON object, and its id field becomes
                    // objectid.
                    objectid = (Facebook.MiniJSON.Json.Deserialize(r.RawResult) as Dictionary<string, object>)["id"] as string;

                }
                else
                {
                    Debug.Log("error in id creation");
                }
            },
            ogActions
            );
        }
    }

    /// <summary>
    /// Asks friends who use the app for a life, with up to 50 recipients picked in the dialog and
    /// objectid attached; the result is ignored. Does nothing without publish permission.
    /// </summary>
    public void FBAskLife(string text, string Title)
    {

        if (isFBLoggedIn() && isPublishPermission())
        {
            // Arguments in order: message, action type, object id, filters, exclude ids, maximum
            // recipients, data, title.
            FB.AppRequest(
                text,
                OGActionType.ASKFOR,
                objectid,
                app_users,
                null,
                50,
                string.Empty,
                Title,
                result =>
                {

                }
                );
        }
    }

    /// <summary>
    /// Sends the ask directly to the given user ids instead of offering a filtered friend picker.
    /// </summary>
    public void FBAskLife(List<string> id, string text, string Title)
    {

        if (isFBLoggedIn() && isPublishPermission())
        {
            FB.AppRequest(
                text,
                OGActionType.ASKFOR,
                objectid,
                id,
                string.Empty,
                Title,
                result =>
                {
                    return;
                }
                );
        }
    }

    /// <summary>
    /// Sends a life to up to 50 friends who use the app, using the same objectid as the asks.
    /// </summary>
    public void FBSendLife(string text, string Title)
    {
        if (isFBLoggedIn() && isPublishPermission())
        {
            FB.AppRequest(
                  text,
                  OGActionType.SEND,
                  objectid,
                  app_users,
                  null,
                  50,
                  String.Empty,
                  Title,
                  result =>
                  {
                      return;
                  }
                  );
        }
    }

    /// <summary>
    /// Sends a life directly to the listed user ids, with objectid attached.
    /// </summary>
    public void FBSendLife(List<string> id, string requestid, string text, string Title)
    {

        if (isFBLoggedIn() && isPublishPermission())
        {
            FB.AppRequest(
                 text,
                 OGActionType.SEND,
                 objectid,
                 id,
                 string.Empty,
                 Title,
                 result =>
                  {
                      return;
                  }
                 );
        }
    }

    /// <summary>
    /// Fetches the player's pending app requests with their sender and action fields;
    /// RequestResultCallback turns them into FBLifeList entries.
    /// </summary>
    public void FBCheckNotification()
    {
        FB.API("/me/apprequests?fields=id,from,object,action_type", HttpMethod.GET, RequestResultCallback);
    }
    /// <summary>
    /// Each request {id, action_type, from{id, name}} becomes new Life(from.id, from.name,
    /// action_type, id). The request id is kept so that FBDeleteResult(string) can remove the
    /// request later. An error or an empty body adds nothing.
    /// </summary>
    private void RequestResultCallback(IGraphResult result)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        List<object> objlist = new List<object>();

        if (result.Error == null && !string.IsNullOrEmpty(result.RawResult))
        {
            dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            // An error response, which has no data key, and an empty list add nothing.
            objlist = dict["data"] as List<object>;
            if (objlist != null && objlist.Count > 0)
            {
                foreach (object obj in objlist)
                {
                    Dictionary<string, object> dict2 = obj as Dictionary<string, object>;
                    String id = dict2["id"] as string;
                    string action_type = dict2["action_type"] as String;
                    Dictionary<string, object> dict3 = dict2["from"] as Dictionary<string, object>;
                    String userid = dict3["id"] as string;
                    string name = dict3["name"] as string;
                    FBLifeList.Add(new Life(userid, name, action_type, id));
                }
            }
        }

    }

    /// <summary>
    /// Lists every pending app request, and DeleteResultCallback then issues one DELETE call per
    /// request id.
    /// </summary>
    public void FBDeleteResult()
    {
        FB.API("/me/apprequests", HttpMethod.GET, DeleteResultCallback);
    }

    /// <summary>
    /// Deletes one Graph node by id, such as a request id; the result is ignored.
    /// </summary>
    public void FBDeleteResult(string id)
    {
        FB.API("/" + id, HttpMethod.DELETE, result =>
        {
            return;
        });
    }


    /// <summary>
    /// Only the data list is read; if it is missing or empty, nothing is deleted.
    /// </summary>
    private void DeleteResultCallback(IGraphResult result)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        List<object> objlist = new List<object>();

        if (result.Error == null && !string.IsNullOrEmpty(result.RawResult))
        {
            dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            objlist = dict["data"] as List<object>;
            if (objlist != null && objlist.Count > 0)
            {
                foreach (object obj in objlist)
                {
                    Dictionary<string, object> dict2 = obj as Dictionary<string, object>;
                    string id = dict2["id"] as string;
                    FBDeleteResult(id);
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that callers must run with StartCoroutine. It downloads the profile picture at
    /// 210x210. LoadImageIntoTexture replaces the initial 25x25 size with the image's own size.
    /// </summary>
    public IEnumerator FBGetPicture(string facebookId, UITexture tex)
    {

        WWW www = new WWW("http://graph.facebook.com/" + facebookId + "/picture?width=210&height=210");
        yield return www;
        Texture2D tempPic = new Texture2D(25, 25);
        www.LoadImageIntoTexture(tempPic);
        tex.mainTexture = tempPic;
    }

    /// <summary>
    /// Builds a sprite over the whole downloaded texture with its pivot at the bottom-left and 0.25
    /// pixels per unit, so a 210-pixel picture spans 840 world units.
    /// </summary>
    public IEnumerator FBGetPicture(string facebookId, SpriteRenderer tex)
    {

        WWW www = new WWW("http://graph.facebook.com/" + facebookId + "/picture?width=210&height=210");
        yield return www;
        Texture2D tempPic = new Texture2D(2, 2);
        www.LoadImageIntoTexture(tempPic);
        Rect rec = new Rect(0, 0, tempPic.width, tempPic.height);
        tex.sprite = Sprite.Create(tempPic, rec, new Vector2(0, 0), 0.25f);
    }

    /// <summary>
    /// Assigns the picture as mat's main texture, which changes every renderer that shares mat.
    /// </summary>
    public IEnumerator FBGetPicture(string facebookId, Material mat)
    {

        WWW www = new WWW("http://graph.facebook.com/" + facebookId + "/picture?width=210&height=210");
        yield return www;
        Texture2D tempPic = new Texture2D(2, 2);
        www.LoadImageIntoTexture(tempPic);
        mat.mainTexture = tempPic;
    }



    /// <summary>
    /// Requests id, name and scores for each friend; FriendCallBack appends the results to
    /// FBFriendList.
    /// </summary>
    public void FBGetFriends()
    {
        FB.API("/me/friends?fields=id,name,scores", HttpMethod.GET, FriendCallBack);
    }

    private void FriendCallBack(IGraphResult result)
    {
        Debug.Log(result.RawResult);
        if (result.Error != null)
        {
            return;
        }
        JSONObject j = new JSONObject(result.RawResult, -2, false, false);
        // GetField data returning null would make Count throw; an error response returns above.
        for (int i = 0; i < j.GetField("data").Count; i++)
        {
            string name = j["data"][i]["name"].str;
            string id = j["data"][i]["id"].str;
            // Friends without a scores field are skipped. For the others, the first score entry
            // becomes their level; for example, scores.data[0].score of 12 adds Friends(id, name,
            // 12).
            if (j["data"][i]["scores"] != null)
            {
                JSONObject level = j["data"][i]["scores"]["data"][0]["score"];
                FBFriendList.Add(new Friends(id, name, int.Parse(level.ToString())));
            }
        }
    }


    /// <summary>
    /// Posts LEVEL as the player's score to /me/scores, the same value that FriendCallBack and
    /// FBGetLevel read back as a friend's level. Needs publish permission.
    /// </summary>
    public void FBPostLevel(int LEVEL)
    {
        var scoreData = new Dictionary<string, string>();
        scoreData.Add("score", LEVEL.ToString());
        FB.API("/me/scores", HttpMethod.POST, result =>
        {
            if (result.Error == null)
            {
                Debug.Log("Score Posted ");
            }
            else
            {
                Debug.Log("Error");
            }

            return;
        }, scoreData
        );
    }

    /// <summary>
    /// Reads userid's scores into FBFriendList[i].level, so i must be a valid index into a list
    /// already filled by FBGetFriends. If there are several score entries, the last one wins.
    /// </summary>
    public void FBGetLevel(string userid, int i)
    {
        FB.API(userid + "/scores", HttpMethod.GET, result =>
        {
            Debug.Log(result.RawResult);
           
            Dictionary<string, object> dict = new Dictionary<string, object>();
            List<object> objlist = new List<object>();

            if (result.Error == null && !string.IsNullOrEmpty(result.RawResult))
            {
                dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                objlist = dict["data"] as List<object>;
                


                if (objlist != null && objlist.Count > 0)
                {
                    foreach (object obj in objlist)
                    {
                        Dictionary<string, object> dict2 = obj as Dictionary<string, object>;

                        object performance = dict2["score"];
                        Debug.Log(performance.ToString());
                        // The score is parsed from its string form; for example, a score of 7 sets
                        // level to 7.
                        FBFriendList[i].level = int.Parse(performance.ToString());
                    }
                }
            }
        }
        );
    }

}
