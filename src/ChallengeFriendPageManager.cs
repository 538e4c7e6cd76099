/*
 * Shows either the challenge content or a connect prompt, depending on whether a Facebook session
 * or stored user id exists. After a Facebook login it sends the user's profile to the web service.
 * When that save returns, it reconciles the local high score with the server's, then either
 * refreshes the view or shows the error message. The login handler is attached only while the
 * component is enabled.
 */
using UnityEngine;

public class ChallengeFriendPageManager : MonoBehaviour {

	public GameObject challengeContent;
	public GameObject connectNotfier;
	
	
	
	void OnEnable(){
		// Paired with the removal in OnDisable, so a disabled page gets no login events and
		// re-enabling does not add a second handler.
		FacebookSocial.OnLoggedIn += OnFacebookLogin;
	}
	
	void Start () {
		SetupView();
	}
	
	void OnDisable(){
		FacebookSocial.OnLoggedIn -= OnFacebookLogin;
	}	
	
	private void OnFacebookConnect(){
		Game.Manager.OnTerms();
	}
	
	private void OnFacebookLogin(User fbUser){
		System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
		data.Add("id_user", fbUser.fbid);
		data.Add("fname", fbUser.fb_firstName);
		data.Add("lname", fbUser.fb_lastName);
		data.Add("gender", fbUser.fb_gender);
		data.Add("email", fbUser.fb_email);
		
		Debug.Log("Called OnFacebookLogin");
		WebServices.Instance.SaveUserInformation(data, ClosefacebookConnect);
	}
	
	private void ClosefacebookConnect(bool success, string msg){
		Debug.Log("Called ClosefacebookConnect");
		// The score fetch starts whether or not the profile save succeeded.
		WebServices.Instance.GetScore((scoreHighest, myhighest, rank)=>{
			int currHigh = PlayerPrefs.GetInt("HighestScore", 0);
			// The stored value is clamped to 0..1280 and written back before the comparison, so an
			// out-of-range stored value is corrected even when nothing is posted.
			currHigh = Mathf.Clamp(currHigh, 0, 1280);
			PlayerPrefs.SetInt("HighestScore", currHigh);
			// An empty server score counts as 0. For example, local 300 with an empty server score
			// posts 300, while local 300 with a server score of 500 replaces the local value with
			// 500.
			if(currHigh > int.Parse(string.IsNullOrEmpty(myhighest) ? "0" : myhighest)){
				WebServices.Instance.PostScore(currHigh, "solo", "0", null);	// Save first score just after FB register
			} else {
				if(!string.IsNullOrEmpty(myhighest)){ // Update Highest Score
					PlayerPrefs.SetInt("HighestScore", int.Parse(myhighest));
				}
			}
		});
		if(success){
			Debug.Log("success save info:" + success);
			SetupView();
			Debug.Log("Close FacebookConnect");
			Game.Manager.OnLoadingData(false, string.Empty);
		}else{
			Debug.Log("success save info:" + success);
			Game.Manager.OnMessage(string.Empty, msg , TypeofMessage.Close, null);
			Game.Manager.OnLoadingData(false, string.Empty);
		}
		
	}
	
	private void SetupView(){
		if(Application.internetReachability == NetworkReachability.NotReachable){
			Game.Manager.OnMessage( "Connection Error", "Internet Connection is needed before challenging a friend!", TypeofMessage.Close, null  );
			return;
		}
		
		// Either a valid session or a non-empty stored user id counts as connected.
		if(FacebookSocial.isSessionValid || FacebookSocial.Manager.currentUser.fbid != string.Empty){
			challengeContent.SetActive(true);
			connectNotfier.SetActive(false);
		} else {
			challengeContent.SetActive(false);
			connectNotfier.SetActive(true);
		}
	}
}
