// Stand-in for the Adunion4Unity ads plug-in: it shows no ad and logs what the game asked for.
using UnityEngine;

public class Adunion4Unity
{
    public static readonly Adunion4Unity Instance = new Adunion4Unity();

    public void showBannerAd(int position) { Host.Print("Adunion4Unity showBannerAd " + position); }
    public void showInterstitial(string id) { Host.Print("Adunion4Unity showInterstitial " + id); }
    public void showInterstitialAd(string place) { Host.Print("Adunion4Unity showInterstitialAd " + place); }
}
