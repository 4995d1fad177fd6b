/*
 * Shows ads through one lazily created shared instance: an AdMob interstitial and a Unity Ads
 * rewarded video. InitAdmob picks the interstitial id and starts the first load, and must run
 * before AdmobShowinterstitial, which reads the interstitial created there. A finished rewarded
 * video doubles coins on the game-over panel.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Tetraswipe
{
	public class AdsCtrl
	{
		InterstitialAd interstitial;
		AdRequest requestInter;
		string idInter;
		string rewardedVideoZone;
		public AdsCtrl(){}
		static AdsCtrl instance;
		public static AdsCtrl GetInstance(){
			if (instance == null)
			{
				instance = new AdsCtrl ();
			}
			return instance;
		}
		public void InitAdmob(InitData initDataObj){
			// Every platform other than iPhone gets the Android id.
			this.idInter = (Application.platform == RuntimePlatform.IPhonePlayer) ? initDataObj.Ads.admobIdIOS : initDataObj.Ads.admobIdAndroid;
			InterstitialRequest ();
		}
		public void AdmobShowinterstitial(){
			// An interstitial shows once, so the next one is requested after every call. One that
			// has not loaded yet is not shown, and the new request is shown at a later call.
			if (this.interstitial.IsLoaded()) {
				this.interstitial.Show();
			}
			InterstitialRequest ();
		}
		private void InterstitialRequest(){
			// The old ad is destroyed before its field is overwritten by the new one.
			if (this.interstitial != null) this.interstitial.Destroy();
			this.interstitial = new InterstitialAd(this.idInter);
			this.requestInter = new AdRequest.Builder().Build();
			this.interstitial.LoadAd(this.requestInter);
		}
		public void RewardedVideo()
		{
			if (IsUnityAdsReady ()) {
				Advertisement.Show (rewardedVideoZone, new ShowOptions () {
					resultCallback = delegate(ShowResult result) {
						// Skipped or failed videos give no reward.
						if (result == ShowResult.Finished) {
							PanelGameOverManager.Instance.DoubleCoins();
						}
					}
				});
			}
		}
		public bool IsUnityAdsReady(){
			// Tries two zone names in turn and leaves the field holding the last one tried, which
			// RewardedVideo then shows.
			rewardedVideoZone = "rewardedVideo";
			if (Advertisement.IsReady (rewardedVideoZone)){
				return true;
			}
			rewardedVideoZone = "rewardedVideoZone";
			if (Advertisement.IsReady (rewardedVideoZone)){
				return true;
			}
			return false;
		}
		static System.Action<ShowResult> rv;
	}
}
