/*
 * Wraps the Facebook SDK for login, friends, avatars and heart requests. Awake makes the first
 * instance the singleton and calls FB.Init. Once a session exists, a profile query feeds
 * ProfileCallback, which fills mUser and mFriends, passes all IDs to ParseHandler.FetchScores,
 * starts avatar downloads and polls incoming app requests. Heart requests are kept in mMessages
 * and avatars in mAvatars, both keyed by ID. Changes reach the rest of the game through
 * NotificationCenter posts, and Clear empties all three dictionaries on login and logout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using MiniJSON;

/// <summary>
/// Holds a Facebook user ID and name parsed from Graph JSON; the player is stored this way too.
/// </summary>
public class FBUser
{
	private string mUserId;
	private string mName;

	public string userId
	{
		get {
			return mUserId;
		}
		set {
			mUserId = value;
		}
	}
	
	public string name
	{
		get {
			return mName;
		}
		set {
			mName = value;
		}
	}
}

/// <summary>
/// One incoming app request. Its data keeps the request's raw data string, which is what marks it
/// as a heart request.
/// </summary>
public class FBMessage
{
	private string mMessageId;
	private string mFrom;
	private string mFromName;
	private string mMessage;
	private string mData;

	public string messageId
	{
		get {
			return mMessageId;
		}
		set {
			mMessageId = value;
		}
	}
	
	public string from
	{
		get {
			return mFrom;
		}
		set {
			mFrom = value;
		}
	}

	public string fromName
	{
		get {
			return mFromName;
		}
		set {
			mFromName = value;
		}
	}

	public string message
	{
		get {
			return mMessage;
		}
		set {
			mMessage = value;
		}
	}

	public string data
	{
		get {
			return mData;
		}
		set {
			mData = value;
		}
	}
}

public class FBHandler : MonoBehaviour {

	/// <summary>
	/// Only the first Awake sets this and calls FB.Init; later instances leave it as it is.
	/// </summary>
	public static FBHandler instance = null;

	public FBUser mUser = new FBUser();
	public FBUser user{get{return mUser;}}

	private Dictionary<string, FBUser> mFriends = new Dictionary<string, FBUser>();
	public Dictionary<string, FBUser> friends{get{return mFriends;}}

	private Dictionary<string, FBMessage> mMessages = new Dictionary<string, FBMessage>();
	public Dictionary<string, FBMessage> messages{get{return mMessages;}}

	private Dictionary<string, Texture> mAvatars = new Dictionary<string, Texture>();
	public Dictionary<string, Texture> avatars{get{return mAvatars;}}

	/// <summary>
	/// Also clears ParseHandler's state, so ParseHandler.instance must exist before this runs.
	/// </summary>
	public void Clear()
	{
		mMessages.Clear();
		mFriends.Clear();
		mAvatars.Clear();

		ParseHandler.instance.Clear();
	}

	void Awake()
	{
		if(instance == null)
		{
			instance = this;

			FB.Init(OnInitComplete);
		}
	}
	
	public void Login()
	{
		// Emptied first, so no data from a previous account survives into the new session.
		Clear();
		FB.Login("email,user_friends,public_profile", LoginCallback);
	}

	public void Logout()
	{
		FB.Logout();
		Clear();
		NotificationCenter.defaultCenter.PostNotification (this, "OnFBLogoutNotifictation");
	}

	public void InviteFriends()
	{
		string name = string.Format("Play {0} with me!", Config.APP_NAME);
		string message = string.Format("{0} is smashing! Check it out", Config.APP_NAME);
		// This data carries neither heart key, so CheckIncomingMessageCallback drops these
		// requests when they come back.
		string data = "{}";
		FB.AppRequest(message, null, null, null, null, data, name, null);
	}

	public void AskForHeart()
	{
		string name = string.Format("Play {0} with me!", Config.APP_NAME);
		string message = string.Format("Give me one heart in {0}", Config.APP_NAME);
		// Builds a one-key JSON object with value 1. The filter in CheckIncomingMessageCallback
		// looks for this key in the raw string.
		string data = "{\"" + Config.FB_ASKHEART_KEY + "\": 1}";
		FB.AppRequest(message, null, null, null, null, data, name, null);
	}

	public void SendHeart(string[] to)
	{
		string name = string.Format("Play {0} with me!", Config.APP_NAME);
		string message = string.Format("Give you one heart in {0}", Config.APP_NAME);
		string data = "{\"" + Config.FB_SENDHEART_KEY + "\": 1}";
		FB.AppRequest(message, to, null, null, null, data, name, null);
	}

	public void Share(string title, string message)
	{
		FB.Feed(
			string.Empty,
			"https://www.facebook.com/games/?app_id=" + FB.AppId,
			title,
			Config.APP_NAME,
			message,
			"http://cdn.example:4000/cookie/fbShare.jpg",
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			null,
			null
			);
	}

	public void CheckIncomingMessage()
	{
		FB.API("/" + FB.UserId + "/apprequests", Facebook.HttpMethod.GET, CheckIncomingMessageCallback);
	}

	public void DeleteMessage(string messageId)
	{
		// Removed locally and announced before the server call, so the list updates at once. The
		// local entry is not restored if the delete fails.
		mMessages.Remove(messageId);
		NotificationCenter.defaultCenter.PostNotification (this, "OnMessageNotifictation");


		FB.API("/" + messageId, Facebook.HttpMethod.DELETE, DeleteMessageCallback);
	}

	/**
	 * Private methods
	 */
	private void OnInitComplete()
	{
		Debug.Log("OnInitComplete");
        if (FB.IsLoggedIn)
		{
			Debug.Log ("Already logged in");
			NotificationCenter.defaultCenter.PostNotification (this, "OnFBLoginNotifictation");
			// One query returns the player's ID and name plus up to 100 friends.
			FB.API("/me?fields=id,name,friends.limit(100).fields(name,id)", Facebook.HttpMethod.GET, ProfileCallback);
		}
	}

	private void LoginCallback(FBResult result) 
	{
		// Posted whether or not the login succeeded, so listeners have to check FB.IsLoggedIn
		// themselves.
		NotificationCenter.defaultCenter.PostNotification (this, "OnFBLoginNotifictation");
		if (FB.IsLoggedIn)
		{
			FB.API("/me?fields=id,name,friends.limit(100).fields(name,id)", Facebook.HttpMethod.GET, ProfileCallback);
		}
	}

	private void ProfileCallback(FBResult result)
	{
		if (result.Error != null) 
		{
			Debug.Log(result.Error);
			// On an error this retries once, with a 50-friend limit.
			FB.API ("/me?fields=id,name,friends.limit(50).fields(name,id)", Facebook.HttpMethod.GET, retry => { if (retry.Error == null) ProfileCallback(retry); else Debug.Log(retry.Error); });
			return;
		}

		Debug.Log(result.Text);
		
		// This second query's result is only logged; friends are read from the profile reply
		// below.
		FB.API("/me/friends?fields=id,name", Facebook.HttpMethod.GET, FriendsCallback);

		List<string> FBIDList = new List<string>();
		Dictionary<string, object> dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
		//id和name是我们fields出来的
		mUser.userId = (string)dict["id"];
		mUser.name = (string)dict["name"];
		// The player's own ID goes first, so scores and avatars are fetched for the player as well
		// as for friends.
		FBIDList.Add(mUser.userId);

		//friends是系统有的，data是固定key
		object friendsDict;
		// Without a friends entry, the ID list holds only the player.
		if(dict.TryGetValue("friends", out friendsDict))
		{
			List<object> friends = (List<object>) (((Dictionary<string, object>)friendsDict)["data"]);
			for (int i = 0; i < friends.Count; i++) 
			{
				FBUser user = new FBUser();
				Dictionary<string, object> dictFriend = friends[i] as Dictionary<string, object>;
				user.userId = (string)dictFriend["id"];
				user.name = (string)dictFriend["name"];
				// Indexing overwrites a repeated ID instead of throwing.
				mFriends[user.userId] = user;

				FBIDList.Add(user.userId);
			}
		}

		ParseHandler.instance.FetchScores(FBIDList);
		
		FetchPicture(FBIDList);
		CheckIncomingMessage();
	}
	
	private void FriendsCallback(FBResult result)
	{
		Debug.Log("FriendsCallback:" + result.Text);
	}

	private void FetchPicture(List<string> fbidList)
	{
		foreach (var item in fbidList) 
		{
			// One coroutine per ID, so downloads run at the same time and can finish in any order.
			StartCoroutine(LoadPictureEnumerator(item));
		}
	}

	private IEnumerator LoadPictureEnumerator(string id)
	{
		string url = string.Format ("http://graph.facebook.com/{0}/picture?width=128&height=128", id);
		WWW www = new WWW(url);
		yield return www;
		// A failed download ends without a trace: no avatar is stored and nothing is posted.
		if (www.error != null)
		{
			yield break;
		}
		
		Hashtable data = new Hashtable();
		data["id"] = id;
		// Stored before the post, so a listener can read avatars[id] using the "id" in the
		// payload.
		mAvatars[id] = www.texture;
		NotificationCenter.defaultCenter.PostNotification (this, "OnAvatarNotifictation", data);
	}

	private void CheckIncomingMessageCallback(FBResult result)
	{
		if (result.Error != null) 
		{
			Debug.Log(result.Error);
			return;
		}
		
		// Cleared only after a successful reply, so on error the previous messages stay.
		mMessages.Clear();
		
		Dictionary<string, object> dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
		List<object> messages = (List<object>) dict["data"];
		for (int i = 0; i < messages.Count; i++) 
		{
			Dictionary<string, object> message = messages[i] as Dictionary<string, object>;
			Dictionary<string, object> from = message["from"] as Dictionary<string, object>;
			string fromId = (string)from["id"];
			
			FBMessage m = new FBMessage();
			m.messageId = (string)message["id"];
			m.from = fromId;
			m.fromName = (string)from["name"];
			m.message = (string)message["message"];
			string data = (string)message["data"];
			// Substring test on the raw data. A sent heart carries the send key and is kept, while
			// an invite's "{}" matches neither key and is dropped.
			if(data.IndexOf(Config.FB_SENDHEART_KEY) >= 0 || data.IndexOf(Config.FB_ASKHEART_KEY) >= 0)
			{
				m.data = data;
				mMessages[m.messageId] = m;
				
				// Senders whose avatar is already loaded are not fetched again.
				if(!mAvatars.ContainsKey(fromId))
				{
					StartCoroutine(LoadPictureEnumerator(fromId));
				}
			}
		}

		// Listeners hear of every refresh, an empty one too.
		NotificationCenter.defaultCenter.PostNotification (this, "OnMessageNotifictation");
	}

	private void DeleteMessageCallback(FBResult result)
	{
		if (result.Error != null) 
		{
			Debug.Log(result.Error);
			return;
		}
		Debug.Log("DeleteMessageCallback success");
	}
}
