namespace Tetraswipe
{
    /// <summary>
    /// Start-up settings of the optional features; every feature is on.
    /// </summary>
    public class InitData
    {
        public AdsData Ads = new AdsData();
        public LeaderBoardData LeaderBoard = new LeaderBoardData();
        public RateData Rate = new RateData();
        public VKData VK = new VKData();

        public class AdsData
        {
            public bool isAdmobEnabled = true;
            public string admobIdIOS = "admob-interstitial-ios";
            public string admobIdAndroid = "admob-interstitial-android";
            // An interstitial is shown once this many games have been completed since the last one.
            public int interAdFreq = 3;
        }

        public class LeaderBoardData
        {
            public bool isLeaderBoardEnabled = true;
        }

        public class RateData
        {
            public bool isEnabled = true;
        }

        public class VKData
        {
            public bool isEnabled = true;
        }
    }
}
