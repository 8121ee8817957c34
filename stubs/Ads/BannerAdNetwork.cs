// Stand-in for the banner ad network's SDK: a banner that is shown, hidden and destroyed on request.
using UnityEngine;

public static class BannerAdNetwork {
	public static BannerAd CreateBanner() {
		Debug.Log("Banner ads: banner created");
		return new BannerAd();
	}
}

public class BannerAd {
	public bool visible;
	public bool destroyed;

	public void Show() {
		visible = true;
		Debug.Log("Banner ads: banner shown");
	}

	public void Hide() {
		visible = false;
		Debug.Log("Banner ads: banner hidden");
	}

	public void Destroy() {
		visible = false;
		destroyed = true;
		Debug.Log("Banner ads: banner destroyed");
	}
}
